/*
 * Wraps a cloud picker file as a WPF list entry: it loads the underlying file and copies its size,
 * dates, sort group, display name, type name and image date taken into notifying properties. The
 * public constructor starts loading at once, and once the file reports itself loaded OnLoad
 * refreshes the properties. Name, type and date taken are filled in on background tasks, so they
 * can arrive after the other properties. Rename, delete, recycle and move go to the picker file
 * when it supports them; rename re-reads properties afterwards, even when it fails.
 */
using CloudStoragePicker;
using CloudStorageService;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry
    {
        private IPickerFile _pickerFile = null;

        private long _size = 0L;

        /// <summary>
        /// Set once a date-taken load has run to completion, so later OnLoad calls do not fetch it
        /// again.
        /// </summary>
        private bool _isDateTakenLoaded = false;

        /// <summary>
        /// Caller's choice of whether image files should have their date taken fetched at all.
        /// </summary>
        private bool _loadDateTaken = false;

        /// <summary>
        /// No picker file is attached here: the entry is flagged IsFake, put in the Creator sort
        /// group, timestamped now, and gets its icon from GenerateNewEntryIcon instead of from a
        /// loaded file.
        /// </summary>
        internal WpfCloudFile(string folderName, IconImages iconImages, ViewPropertyName viewPropertyName, string createInfo)
        {
            IsFake = true;
            Name = folderName;
            SortGroup = SortGroup.Creator;
            Time = DateTime.Now;
            CreateInfo = createInfo;
            _loadDateTaken = true;
            GenerateNewEntryIcon(iconImages, viewPropertyName, true);
        }

        /// <summary>
        /// Loading starts inside the constructor, so properties fill in asynchronously after
        /// construction; the token is kept for the date-taken load.
        /// </summary>
        public WpfCloudFile(IPickerFile pickerFile, CancellationToken cancellationToken = default(CancellationToken), bool loadDateTaken = true)
            : base(pickerFile)
        {
            IsFake = false;
            _cancellationToken = cancellationToken;
            _pickerFile = pickerFile;
            _picker = _pickerFile.Picker;
            DateTaken = null;
            _isDateTakenLoaded = false;
            _loadDateTaken = loadDateTaken;
            LoadAsync(refresh: false);
        }

        /// <summary>
        /// With refresh false and an already loaded file this calls OnLoad synchronously; otherwise
        /// it calls Load and, on success, calls itself again with refresh false, which then reaches
        /// OnLoad.
        /// </summary>
        public void LoadAsync(bool refresh)
        {
            if (refresh || !_pickerFile.Loaded)
            {
                // The continuation runs on the synchronization context current when LoadAsync was
                // called, so OnLoad and its notifications run on that context.
                _pickerFile.Load().ContinueWith(delegate (Task task)
                {
                    switch (task.Status)
                    {
                        case TaskStatus.Faulted:
                            // Reading the exception marks it observed; a failed load leaves the
                            // properties unchanged.
                            _ = task.Exception.InnerException;
                            break;
                        case TaskStatus.RanToCompletion:
                            LoadAsync(refresh: false);
                            break;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                OnLoad();
            }
        }

        /// <summary>
        /// Also runs after every Rename outcome, so the shown properties match whichever picker
        /// file is current.
        /// </summary>
        private void OnLoad()
        {
            _picker = _pickerFile.Picker;
            _entry = _pickerFile;
            Size = _pickerFile.FileSize;
            // A default DateTime means no date, shown as null; for example an unset ModifiedDate
            // leaves Time null.
            Time = ((Entry.ModifiedDate == default(DateTime)) ? ((DateTime?)null) : new DateTime?(Entry.ModifiedDate));
            DateCreated = ((Entry.CreateDate == default(DateTime)) ? ((DateTime?)null) : new DateTime?(Entry.CreateDate));
            SortGroup = _pickerFile.SortGroup;
            LoadNameAndTypeNameAction();
            LoadDateTaken();
            InvalidateIcon();
        }

        private void LoadNameAndTypeNameAction()
        {
            // The action built by the dispatcher sets the properties, and it is invoked from an
            // STA task; any exception from that task is ignored, leaving the previous Name and
            // Type.
            Action<CancellationToken> action = SynchronizationContextDispatcher.CreateAction<CancellationToken>(delegate
            {
                Name = _pickerFile.DisplayName;
                Type = _pickerFile.TypeName;
            });
            Task.Factory.StartNewTaskInSTA(delegate
            {
                action(CancellationToken.None);
            }).IgnoreExceptions();
        }

        private void LoadDateTaken()
        {
            // The check and the fetch run on a pool task, away from the caller's thread.
            Task.Factory.StartNew(delegate
            {
                if (NeedLoadDataTakenProperty())
                {
                    // The continuation runs only if the task returned by IgnoreExceptions ran to
                    // completion; otherwise _isDateTakenLoaded stays false and a later OnLoad may
                    // try again.
                    Entry.LoadDateTaken(_cancellationToken).IgnoreExceptions().ContinueWith(delegate (Task<DateTime?> task)
                    {
                        _isDateTakenLoaded = true;
                        // A null result stays null, and a result equal to default(DateTime) also
                        // becomes null; any other date is kept.
                        DateTaken = (((!task.Result.HasValue) ? null : task.Result) == default(DateTime)) ? ((DateTime?)null) : task.Result;
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);
                }
            });
        }

        private bool NeedLoadDataTakenProperty()
        {
            // Fetch only when requested, not yet done, and the path is an image; on a LocalDevice
            // picker, the entry must also implement ICloudFileImageDateTaken.
            if (_loadDateTaken && !_isDateTakenLoaded && ImageHelper.IsImageFile(Entry.FullPath) && (Entry.Picker.Type != PickerType.LocalDevice || Entry.Entry is ICloudFileImageDateTaken))
            {
                return true;
            }

            return false;
        }

        public override bool SupportMove => _pickerFile.SupportMove;

        public override bool SupportCopy => _pickerFile.SupportCopy;

        public override bool SupportOpenWith => true;

        public long Size
        {
            get
            {
                return _size;
            }

            private set
            {
                if (_size != value)
                {
                    _size = value;
                    Notify("Size");
                }
            }
        }

        /// <summary>
        /// SHGFI_USEFILEATTRIBUTES lets the shell answer from the path's extension without touching
        /// the file; the returned icon handle belongs to the caller, who must release it with
        /// DestroyIcon.
        /// </summary>
        public static void GetFileInfo(string path, out string displayName, out string typeName, out IntPtr icon)
        {
            NativeMethods.SHFILEINFO psfi;
            NativeMethods.SHGetFileInfo(path, 0, out psfi, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)), NativeMethods.SHGFI_TYPENAME | NativeMethods.SHGFI_DISPLAYNAME | NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_USEFILEATTRIBUTES);
            displayName = psfi.displayName;
            typeName = psfi.typeName;
            icon = psfi.icon;
        }

        public override Task Rename(IntPtr owner, string newFileName)
        {
            if (_pickerFile.SupportRename)
            {
                // The outer task completes only through tcs, which the continuation sets once,
                // depending on how the picker's rename ended.
                return Task.Factory.StartNewTCS<VoidTaskResult>(delegate (TaskCompletionSource<VoidTaskResult> tcs)
                {
                    _pickerFile.Rename(owner, newFileName).ContinueWithTCSTaskInContext(tcs, delegate (Task<IPickerEntry> task)
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.Faulted:
                                OnLoad();
                                // A rename the user chose to skip is reported as a cancellation,
                                // not as an error.
                                if (task.Exception.InnerException is CloudOperationIgnoredByUserException)
                                {
                                    tcs.SetCanceled();
                                }
                                else
                                {
                                    tcs.SetException(task.Exception.InnerException);
                                }

                                break;
                            case TaskStatus.Canceled:
                                OnLoad();
                                tcs.SetCanceled();
                                break;
                            case TaskStatus.RanToCompletion:
                                // The rename returns a new entry, which replaces the wrapped file
                                // before the properties are re-read.
                                _pickerFile = (task.Result as IPickerFile);
                                OnLoad();
                                tcs.SetResult();
                                break;
                        }
                    });
                });
            }

            // Without rename support this returns an already completed task and nothing is
            // renamed.
            return Task.Factory.CompletedTask();
        }

        public override Task Delete()
        {
            if (_pickerFile.SupportDelete)
            {
                return _pickerFile.Delete();
            }

            // Unsupported deletion is reported through a faulted task, not a thrown exception, so
            // callers see it when they await.
            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            if (_pickerFile.SupportDelete)
            {
                return _pickerFile.MoveToRecycleBin(owner);
            }

            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task Move(WpfCloudFolder folder)
        {
            if (_pickerFile.SupportMove)
            {
                // The target is the picker folder wrapped by the WPF folder; this entry's own
                // properties are not refreshed here.
                return _pickerFile.Move(folder.PickerFolder);
            }

            return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }
    }
}
