/*
 * Wraps a picker file, or a placeholder for a new file, as a pane entry. The public constructor
 * stores the file and calls LoadAsync, which waits for the file's Load if needed and then, on the
 * captured context, runs OnLoad. OnLoad sets _entry, copies size, dates and sort group, starts
 * loading the name and type on an STA task and the date taken in the background, and invalidates
 * the icon. Rename, delete, recycle and move first check the file's capability flags and then
 * forward to it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static CloudStoragePicker.PickerEntryExtension;


using CloudStoragePicker;
using CloudStorageService;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    /// <summary>
    /// An entry that encapsulates a file, local or in the cloud
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry
    {
        /// <summary>
        /// Prevents a second date-taken load once one has completed successfully.
        /// </summary>
        private IPickerFile _pickerFile;
        private long _size;
        private bool _isDateTakenLoaded = false;

        /// <summary>
        /// Builds a placeholder: _pickerFile and _entry stay null, so members that read _pickerFile
        /// need a real file. Name is set before GenerateNewEntryIcon because the type and icon are
        /// derived from it.
        /// </summary>
        internal WpfCloudFile(string folderName, IconImages iconImages, ViewPropertyName viewPropertyName, string createInfo)
        {
            IsFake = true;
            Name = folderName;
            SortGroup = SortGroup.Files;
            Time = DateTime.Now;
            CreateInfo = createInfo;
            GenerateNewEntryIcon(iconImages, viewPropertyName, true);
        }

        /// <summary>
        /// The base constructor computes the paths, but _entry is set only in OnLoad, so until
        /// loading finishes ID is empty and Entry is null.
        /// </summary>
        public WpfCloudFile(IPickerFile pickerFile, CancellationToken cancellationToken = new CancellationToken()) : base(pickerFile)
        {
            IsFake = false;
            _cancellationToken = cancellationToken;
            _pickerFile = pickerFile;
            _picker = _pickerFile.Picker;
            // _dateTaken is already null here, so this setter call changes nothing and does not
            // reach the pane notifier.
            DateTaken = null;
            _isDateTakenLoaded = false;
            LoadAsync(false);
        }

        /// <summary>
        /// After a successful Load it calls itself with refresh false, re-checking Loaded so that
        /// OnLoad runs once the file reports itself loaded. A faulted or cancelled load leaves the
        /// entry unloaded. The continuation uses the current synchronization context, so
        /// construction must happen on such a thread.
        /// </summary>
        private void LoadAsync(bool refresh)
        {
            if (refresh || !_pickerFile.Loaded)
            {
                _pickerFile.Load().ContinueWith((task) =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        LoadAsync(false);
                    }
                    else if (task.Status == TaskStatus.Faulted)
                    {
                        var ex = task.Exception.InnerException;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());

                return;
            }

            OnLoad();
        }

        private void OnLoad()
        {
            _picker = _pickerFile.Picker;
            _entry = _pickerFile;
            Size = _pickerFile.FileSize;
            // A default DateTime is treated as unknown and shown as null.
            Time = (Entry.ModifiedDate != default(DateTime)) ? Entry.ModifiedDate : (DateTime?)null;
            DateCreated = (Entry.CreateDate != default(DateTime)) ? Entry.CreateDate : (DateTime?)null;

            SortGroup = _pickerFile.SortGroup;
            LoadNameAndTypeNameAction();
            LoadDateTaken();
            InvalidateIcon();
        }

        private void LoadNameAndTypeNameAction()
        {
            Action<CancellationToken> loadNameAndTypeNameAction = SynchronizationContextDispatcher.CreateAction<CancellationToken>((cancellationToken) =>
            {
                Name = _pickerFile.DisplayName;
                Type = _pickerFile.TypeName;
            });
            // DisplayName and TypeName are read from an STA-thread task. The wrapped action sets
            // Name and Type, each of which notifies only when its value changes.
            Task.Factory.StartNewTaskInSTA(() => loadNameAndTypeNameAction(CancellationToken.None)).IgnoreExceptions();
        }

        private void LoadDateTaken()
        {
            // The check runs on the thread pool. The continuation runs only on success, marks the
            // date as loaded, and maps a default result to null. No UI scheduler is given, so the
            // setter and pane notifier run off the UI thread.
            Task.Factory.StartNew(() =>
            {
                if (NeedLoadDataTakenProperty())
                {
                    Entry.LoadDateTaken(_cancellationToken).IgnoreExceptions().ContinueWith((task) =>
                    {
                        _isDateTakenLoaded = true;
                        DateTaken = task.Result == default(DateTime) ? (DateTime?)null : task.Result;
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);
                }
            });
        }

        private bool NeedLoadDataTakenProperty()
        {
            // Loads only once, only for image files, and for DriveApi only when the cloud item
            // implements ICloudFileImageDateTaken.
            return !_isDateTakenLoaded && ImageHelper.IsImageFile(Entry.FullPath) && (Entry.Picker.Type != PickerType.DriveApi || Entry.Entry is ICloudFileImageDateTaken);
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
        /// SHGFI_USEFILEATTRIBUTES makes the shell answer from the name and extension alone, so the
        /// path need not exist. The returned icon handle comes straight from SHFILEINFO, and per
        /// Win32 it is the caller's to destroy.
        /// </summary>
        public static void GetFileInfo(string path, out string displayName, out string typeName, out IntPtr icon)
        {
            NativeMethods.SHFILEINFO info;
            //The pszPath parameter may be an empty string, in which case the function adds USEPIDL to uFlags, and pszPath is interpreted as the address of an ITEMIDLIST structure. This enables SHGetFileInfo to retrieve information about a Shell item even if no path is available. 
            //Although pszPath is declared as constant, the contents of the buffer it points to may be modified when this parameter is an empty string and USEPIDL is specified. 
            //Note that if your application is linked with the Unicode version of Shell32.dll, and is running under Windows XP with a manifest specifying version 6.0 of the Shell32.dll, then passing an empty string for the pszPath parameter always returns a failure code.
            NativeMethods.SHGetFileInfo(path, 0, out info, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)), NativeMethods.SHGFI_DISPLAYNAME | NativeMethods.SHGFI_ICON |
                                                                NativeMethods.SHGFI_LARGEICON |
                                                                NativeMethods.SHGFI_TYPENAME |
                                                                NativeMethods.SHGFI_USEFILEATTRIBUTES
                                                                );

            displayName = info.displayName;
            typeName = info.typeName;
            icon = info.icon;
        }

        /// <summary>
        /// On success the renamed file returned by the task replaces _pickerFile. OnLoad runs on
        /// every outcome so the displayed name and type match the file's actual state. A
        /// user-ignored operation maps to cancellation rather than an error. When renaming is
        /// unsupported, a completed task is returned, unlike Delete, which faults.
        /// </summary>
        public override Task Rename(string newFileName)
        {
            if (_pickerFile.SupportRename)
            {
                return Task.Factory.StartNewTCS(tcs =>
                {
                    _pickerFile.Rename(newFileName).ContinueWithTCSTaskInContext(tcs, task =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                _pickerFile = task.Result as IPickerFile;
                                OnLoad();
                                tcs.SetResult();
                                break;
                            case TaskStatus.Faulted:
                                OnLoad();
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
                        }
                    });
                });
            }

            return Task.Factory.CompletedTask();
        }

        public override Task Delete()
        {
            if (_pickerFile.SupportDelete)
            {
                return _pickerFile.Delete();
            }

            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            // Recycling is gated on the delete capability and reports the same
            // delete-not-supported fault.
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
                // Moves into the picker folder wrapped by the target pane folder.
                return _pickerFile.Move(folder.PickerFolder);
            }

            return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }
    }
}
