/*
 * Represents a picker file, or a placeholder file with no picker entry, as a bindable item. The
 * public constructor hands the file to the base for path derivation and calls LoadAsync. LoadAsync
 * runs the file's Load when needed and then OnLoad, which copies size, dates, sort group and
 * attributes, starts background name, type and date-taken reads, and invalidates the icon. File
 * operations check the picker file's support flags before passing the call on; a rename swaps in
 * the returned file and reloads.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using CloudStorageService;
using CloudStoragePicker;

using System.Runtime.InteropServices;
using System.Reflection;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry
    {
        private IPickerFile _pickerFile;
        private long _size;
        private bool _isDateTakenLoaded;
        private bool _loadDateTaken;

        /// <summary>
        /// Placeholder: marked fake and stamped with the current time. Name is assigned before
        /// GenerateNewEntryIcon, which reads it, and only the given view's icon is built.
        /// _pickerFile and _entry stay unset.
        /// </summary>
        internal WpfCloudFile(string folderName, IconImages iconImages, ViewPropertyName viewPropertyName, string createInfo)
        {
            IsFake = true;
            Name = folderName;
            SortGroup = SortGroup.Folder;
            Time = DateTime.Now;
            CreateInfo = createInfo;
            _loadDateTaken = true;
            GenerateNewEntryIcon(iconImages, viewPropertyName, true);
        }

        /// <summary>
        /// initializes a new FileEntry
        /// </summary>
        public WpfCloudFile(IPickerFile pickerFile, CancellationToken cancellationToken = new CancellationToken(), bool loadDateTaken = true) : base(pickerFile)
        {
            // _entry is only assigned in OnLoad, so until loading finishes ID is empty and the
            // icon getters start no load.
            IsFake = false;
            _cancellationToken = cancellationToken;
            _pickerFile = pickerFile;
            _picker = _pickerFile.Picker;
            DateTaken = null;

            _isDateTakenLoaded = false;
            _loadDateTaken = loadDateTaken;
            
            LoadAsync(false);
        }

        /// <summary>
        /// 异步加载图片详细信息
        /// </summary>
        /// <param name="refresh"></param>
        public void LoadAsync(bool refresh)
        {
            // A refresh always reloads; otherwise Load runs only if the file is not yet loaded.
            // After a successful load the method calls itself with refresh false, finds the file
            // loaded and runs OnLoad on the captured context. A canceled load does nothing.
            if (refresh || !_pickerFile.Loaded)
            {
                _pickerFile.Load().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        LoadAsync(false);
                    }
                    else if (task.Status == TaskStatus.Faulted)
                    {
                        // Reading Exception marks the fault observed; the item keeps its unloaded
                        // values.
                        _ = task.Exception.InnerException;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());                
            }
            else
            {
                OnLoad();
            }
        }

        /// <summary>
        /// _entry must be assigned before the Entry reads below. A default DateTime means unknown
        /// and becomes null. InvalidateIcon comes last so the icon reload sees the loaded entry.
        /// </summary>
        private void OnLoad()
        {
            _picker = _pickerFile.Picker;
            _entry = _pickerFile;
            Size = _pickerFile.FileSize;
            Time = Entry.ModifiedDate != default(DateTime) ? (DateTime?)Entry.ModifiedDate : null;
            DateCreated = Entry.CreateDate != default(DateTime) ? (DateTime?)Entry.CreateDate : null;
            SortGroup = _pickerFile.SortGroup;
            FileAttributes = _entry.GetFileAttributes();
            Attributes = FileAttributes.HasValue ? FileAttributes.Value.ToAbbreviations() : string.Empty;

            LoadNameAndTypeNameAction();
            LoadDateTaken();
            InvalidateIcon();
        }

        /// <summary>
        /// Name and Type are filled by a task started through StartNewTaskInSTA with failures
        /// ignored, so they can arrive after OnLoad returns.
        /// </summary>
        private void LoadNameAndTypeNameAction()
        {
            Action<CancellationToken> loadNameAndTypeNameAction = SynchronizationContextDispatcher.CreateAction<CancellationToken>(
            (CancellationToken cancellationToken) =>
            {
                Name = _pickerFile.DisplayName;
                Type = _pickerFile.TypeName;
            });

            TaskExtension.IgnoreExceptions(Task.Factory.StartNewTaskInSTA(() =>
            {
                loadNameAndTypeNameAction(CancellationToken.None);
            }));
        }

        /// <summary>
        /// Runs on a thread pool task. A successful result sets _isDateTakenLoaded so later loads
        /// skip the request, and a default date becomes null.
        /// </summary>
        private void LoadDateTaken()
        {
            Task.Factory.StartNew(() =>
            {
                if (NeedLoadDataTakenProperty())
                {
                    Entry.LoadDateTaken(_cancellationToken).IgnoreExceptions().ContinueWith(
                        task =>
                        {
                            _isDateTakenLoaded = true;
                            DateTaken = task.Result == default(DateTime) ? (DateTime?)null : task.Result;
                        }, TaskContinuationOptions.OnlyOnRanToCompletion);

                }
            });
        }

        /// <summary>
        /// An image in a non-cloud picker qualifies. The same image in a cloud picker qualifies
        /// only if its inner entry implements ICloudFileImageDateTaken.
        /// </summary>
        private bool NeedLoadDataTakenProperty()
        {
            return _loadDateTaken && !_isDateTakenLoaded && ImageHelper.IsImageFile(Entry.FullPath) &&
                   (Entry.Picker.Type != PickerType.Picker || Entry.Entry is ICloudFileImageDateTaken);
        }

        public override bool SupportMove
        {
            get { return _pickerFile.SupportMove; }
        }

        public override bool SupportCopy
        {
            get { return _pickerFile.SupportCopy; }
        }

        public override bool SupportOpenWith
        {
            get { return true; }
        }

        public long Size
        {
            get { return _size; }
            private set
            {
                if (_size != value)
                {
                    _size = value;
                    Notify("Size");
                }
            }
        }

        public static void GetFileInfo(string path, out string displayName, out string typeName, out IntPtr icon)
        {
            NativeMethods.SHFILEINFO shfi;
            // With SHGFI_USEFILEATTRIBUTES and zero attributes the file need not exist, and name,
            // type and large icon follow from the path's name and extension. The returned icon
            // handle belongs to the caller.
            NativeMethods.SHGetFileInfo(path, 0, out shfi, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)), NativeMethods.SHGFI_LARGEICON | NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_DISPLAYNAME | NativeMethods.SHGFI_TYPENAME | NativeMethods.SHGFI_USEFILEATTRIBUTES);
            displayName = shfi.displayName;
            typeName = shfi.typeName;
            icon = shfi.icon;
        }

        /// <summary>
        /// rename specify new file name
        /// </summary>
        public override Task Rename(IntPtr owner, string newFileName)
        {
            // An unsupported rename returns an already completed task, not a failure. Every
            // outcome reloads the item so it shows the actual state. A user-skipped operation
            // surfaces as cancellation rather than an error.
            if (_pickerFile.SupportRename)
            {
                return Task.Factory.StartNewTCS<VoidTaskResult>(tcs =>
                {
                    _pickerFile.Rename(owner, newFileName).ContinueWithTCSTaskInContext(tcs, task =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                // The rename's result replaces the wrapped file before OnLoad
                                // copies its values.
                                _pickerFile = task.Result as IPickerFile;
                                OnLoad();
                                tcs.SetResult();
                                break;
                            case TaskStatus.Faulted:
                                OnLoad();
                                if (task.Exception.InnerException is CloudOperationIgnoredByUserException)
                                {
                                    tcs.SetCanceled();
                                    break;
                                }
                                tcs.SetException(task.Exception.InnerException);
                                break;
                            case TaskStatus.Canceled:
                                OnLoad();
                                tcs.SetCanceled();
                                break;
                        }
                    });
                });
            }

            return Task.Factory.CompletedTask();
        }

        public override Task Delete()
        {
            // Unsupported deletes return a faulted task instead of throwing, so the exception
            // appears when the task is awaited.
            return _pickerFile.SupportDelete ? _pickerFile.Delete() : Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            // Gated on the same SupportDelete flag as Delete.
            return _pickerFile.SupportDelete ? _pickerFile.MoveToRecycleBin(owner) : Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task Move(WpfCloudFolder folder)
        {
            return _pickerFile.SupportMove ? _pickerFile.Move(folder.PickerFolder) : Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }
    }
}
