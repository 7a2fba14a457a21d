/*
 * Presents an IPickerFile as a file item. The constructor loads the file if needed, and once it is
 * loaded, OnLoad copies its name, type, size, date and sort group into notifying properties and
 * invalidates the icon. Rename, Delete, MoveToRecycleBin and Move check the file's capability flag
 * first. When the flag is false, they return a completed or faulted task instead of calling the
 * file. Load continuations use the constructing thread's synchronization context, so construction
 * needs one.
 */
namespace CloudStoragePicker.V215.WPFUI.Model {
    using System;
    using CloudStorageService;
    using CloudStoragePicker.V215;

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry {
        /// <summary>
        /// _entry stays null until OnLoad runs, so base members that read it return defaults or
        /// throw until loading finishes.
        /// </summary>
        public WpfCloudFile(IPickerFile pickerFile, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken)) {
            _cancellationToken = cancellationToken;
            _pickerFile = pickerFile;
            _picker = _pickerFile.Picker;
            LoadAsync(false);
        }

        /// <summary>
        /// refresh true forces a reload. After a Load that ran to completion, the method recurses
        /// with refresh false, reaching OnLoad if the file now reports Loaded or loading again if
        /// not. A faulted or cancelled load leaves the item unpopulated.
        /// </summary>
        void LoadAsync(bool refresh) {
            if (refresh || !_pickerFile.Loaded) {
                _pickerFile.Load().ContinueWith(task => {
                    if (task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion) {
                        LoadAsync(false);
                    }
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            } else {
                OnLoad();
            }
        }

        /// <summary>
        /// Assigning _entry here enables the base class members. Setters skip unchanged values, and
        /// InvalidateIcon forces a new icon load for the current file.
        /// </summary>
        void OnLoad() {
            _picker = _pickerFile.Picker;
            _entry = _pickerFile;
            this.Name = _pickerFile.DisplayName;
            this.Type = _pickerFile.TypeName;
            this.Size = _pickerFile.FileSize;
            this.Time = _pickerFile.ModifiedDate;
            this.SortGroup = _pickerFile.SortGroup;

            this.InvalidateIcon();
        }

        /// <summary>
        /// The null-conditional yields false before loading completes.
        /// </summary>
        public override bool SupportMove => _entry?.SupportMove ?? false;

        public override bool SupportCopy => _entry?.SupportCopy ?? false;

        public override bool SupportOpenWith {
            get {
                return true;
            }
        }

        public long Size {
            get => _size;
            private set {
                if (_size != value) {
                    _size = value;
                    Notify("Size");
                }
            }
        }

        /// <summary>
        /// SHGFI_USEFILEATTRIBUTES with attributes 0 makes the shell derive the name, type and icon
        /// from the path string alone, so the file need not exist. The call's return value is not
        /// checked, and the icon handle is passed to the caller as is.
        /// </summary>
        public static void GetFileInfo(string path, out string displayName, out string typeName, out IntPtr icon) {
            NativeMethods.SHFILEINFO info;
            NativeMethods.SHGetFileInfo(path, 0, out info, System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)), (uint)(NativeMethods.SHGFI.SHGFI_TYPENAME | NativeMethods.SHGFI.SHGFI_ICON | NativeMethods.SHGFI.SHGFI_DISPLAYNAME | NativeMethods.SHGFI.SHGFI_USEFILEATTRIBUTES));
            displayName = info.displayName;
            typeName = info.typeName;
            icon = info.icon;
        }

        /// <summary>
        /// On success the wrapped file is replaced by the one the rename returns, then reloaded. On
        /// fault or cancellation, OnLoad re-reads the existing file so the properties match it.
        /// CloudOperationIgnoredByUserException becomes cancellation rather than a fault. When
        /// renaming is unsupported, the returned task has already completed, so callers see success
        /// with nothing changed.
        /// </summary>
        public override System.Threading.Tasks.Task Rename(string newFileName) {
            if (_pickerFile.SupportRename) {
                return System.Threading.Tasks.Task.Factory.StartNewTCS(tcs => {
                    _pickerFile.Rename(newFileName).ContinueWithTCSTaskInContext(tcs, task => {
                        switch (task.Status) {
                            case System.Threading.Tasks.TaskStatus.RanToCompletion:
                                _pickerFile = task.Result as IPickerFile;
                                OnLoad();

                                tcs.SetResult();
                                break;
                            case System.Threading.Tasks.TaskStatus.Faulted:
                                OnLoad();

                                if (task.Exception.InnerException is CloudStorageService.CloudOperationIgnoredByUserException) {
                                    tcs.SetCanceled();
                                } else {
                                    tcs.SetException(task.Exception.InnerException);
                                }

                                break;
                            case System.Threading.Tasks.TaskStatus.Canceled:
                                OnLoad();

                                tcs.SetCanceled();
                                break;
                            default:
                                break;
                        }
                    });
                });
            } else {
                return System.Threading.Tasks.Task.Factory.CompletedTask();
            }
        }

        public override System.Threading.Tasks.Task Delete() {
            if (_pickerFile.SupportDelete) {
                return _pickerFile.Delete();
            } else {
                return System.Threading.Tasks.Task.Factory.FaultedTask(new CloudStorageService.CloudDeleteNotSupportException());
            }
        }

        public override System.Threading.Tasks.Task MoveToRecycleBin(IntPtr owner) {
            // This is gated on SupportDelete, the same flag Delete uses.
            if (_pickerFile.SupportDelete) {
                return _pickerFile.MoveToRecycleBin(owner);
            } else {
                return System.Threading.Tasks.Task.Factory.FaultedTask(new CloudStorageService.CloudDeleteNotSupportException());
            }
        }

        public override System.Threading.Tasks.Task Move(WpfCloudFolder folder) {
            // folder is dereferenced only when moving is supported, and then it must be non-null.
            if (_pickerFile.SupportMove) {
                return _pickerFile.Move(folder.PickerFolder);
            } else {
                return System.Threading.Tasks.Task.Factory.FaultedTask(new CloudStorageService.CloudMoveNotSupportException());
            }
        }

        IPickerFile _pickerFile;

        long _size;
    }
}
