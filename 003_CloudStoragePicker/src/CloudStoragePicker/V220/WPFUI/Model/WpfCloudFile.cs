/*
 * Represents one picker file as a bindable item. The constructor starts LoadAsync: if the file is
 * not loaded yet, Load runs, and on success the continuation re-enters LoadAsync on the captured
 * context, which then reaches OnLoad. OnLoad assigns _entry and copies the file's metadata into
 * the notifying properties. Until then the base class sees no entry, so ID is empty and icons do
 * not load. Rename, delete, recycle and move are forwarded to the file after its capability
 * checks.
 */
using CloudStorageService;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry
    {
        private IPickerFile _pickerFile;

        private long _size;

        public WpfCloudFile(IPickerFile pickerFile, CancellationToken cancellationToken = default(CancellationToken))
        {
            _cancellationToken = cancellationToken;

            this._pickerFile = pickerFile;
            this._picker = _pickerFile.Picker;

            // Loading starts as soon as the wrapper exists; properties keep their defaults until
            // OnLoad runs.
            LoadAsync(false);
        }

        /// <summary>
        /// Passing true forces Load even when the file already reports loaded. A faulted or
        /// canceled Load leaves the item unloaded without raising an error.
        /// </summary>
        private void LoadAsync(bool refresh)
        {
            if (refresh || !_pickerFile.Loaded)
            {
                _pickerFile.Load().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        LoadAsync(false);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                OnLoad();
            }
        }

        /// <summary>
        /// Assigning _entry here enables ID, icon loading and the base capability properties.
        /// InvalidateIcon then makes a bound view fetch the icon for the new data.
        /// </summary>
        private void OnLoad()
        {
            _picker = (_pickerFile).Picker;
            _entry = _pickerFile;

            Name = _pickerFile.DisplayName;
            Type = _pickerFile.TypeName;
            Size = _pickerFile.FileSize;
            Time = _pickerFile.ModifiedDate;
            this.SortGroup = _pickerFile.SortGroup;

            this.InvalidateIcon();
        }

        /// <summary>
        /// The null-conditional makes reads before the first load return false.
        /// </summary>
        public override bool SupportMove => _entry?.SupportMove ?? false;

        public override bool SupportCopy => _entry?.SupportCopy ?? false;

        public override bool SupportOpenWith => true;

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

        /// <summary>
        /// Asks the shell for the display name, type name and icon handle. With
        /// SHGFI_USEFILEATTRIBUTES and attributes 0, the shell answers from the path as given
        /// instead of reading the file. The icon handle goes to the caller unchanged.
        /// </summary>
        public static void GetFileInfo(string path, out string displayName, out string typeName, out IntPtr icon)
        {
            NativeMethods.SHFILEINFO info;

            NativeMethods.SHGetFileInfo(path, 0, out info, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)),
                (int)(NativeMethods.SHGFI.SHGFI_DISPLAYNAME | NativeMethods.SHGFI.SHGFI_TYPENAME | NativeMethods.SHGFI.SHGFI_ICON | NativeMethods.SHGFI.SHGFI_USEFILEATTRIBUTES));

            displayName = info.displayName;
            typeName = info.typeName;
            icon = info.icon;
        }

        /// <summary>
        /// When rename is unsupported, returns a completed task with no change. On success the
        /// returned entry replaces _pickerFile and OnLoad republishes its metadata. On fault or
        /// cancellation OnLoad still runs, so the bound properties match the current file again. A
        /// CloudOperationIgnoredByUserException becomes cancellation; other faults pass on their
        /// inner exception.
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
            else
            {
                return Task.Factory.CompletedTask();
            }
        }

        public override Task Delete()
        {
            if (_pickerFile.SupportDelete)
            {
                return _pickerFile.Delete();
            }

            // Reported as a faulted task rather than thrown, so callers see it when awaiting.
            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            // Gated by the same SupportDelete check as Delete.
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
                // Passes the target's underlying picker folder, so folder must not be null.
                return _pickerFile.Move(folder.PickerFolder);
            }

            return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }
    }
}
