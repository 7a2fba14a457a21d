/*
 * Represents one picker file as a WPF item, loading it if needed and copying its name, type, size,
 * time and sort group into bindable properties. Construction triggers LoadAsync; once the picker
 * file reports loaded, OnLoad assigns the base entry and invalidates the icon so the icons
 * rebuild. Rename, Delete, MoveToRecycleBin and Move check the file's capability flags and then
 * delegate to the picker file; a successful rename swaps in the returned picker file.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry
    {
        private IPickerFile _pickerFile;
        private long _size;

        /// <summary>
        /// The base entry is not set until OnLoad, so icon reads before the file
        /// has loaded see a null entry.
        /// </summary>
        public WpfCloudFile(IPickerFile pickerFile, CancellationToken cancellationToken = default(CancellationToken))
        {
            _cancellationToken = cancellationToken;
            _pickerFile = pickerFile;
            _picker = _pickerFile.Picker;
            LoadAsync(false);
        }

        /// <summary>
        /// With refresh false and the file already loaded, OnLoad runs at once on the calling
        /// thread. Otherwise Load runs, and only if it ran to completion is this method re-entered
        /// with refresh false, which loads again if Loaded is still false. A faulted or canceled
        /// load leaves the entry unassigned; the continuation needs a synchronization context on
        /// the constructing thread.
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
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                OnLoad();
            }
        }

        /// <summary>
        /// _entry is set before InvalidateIcon, so the Icon reread that follows finds an entry and
        /// starts the icon load.
        /// </summary>
        private void OnLoad()
        {
            _picker = _pickerFile.Picker;
            _entry = _pickerFile;
            Name = _pickerFile.DisplayName;
            Type = _pickerFile.TypeName;
            Size = _pickerFile.FileSize;
            Time = _pickerFile.ModifiedDate;
            this.SortGroup = _pickerFile.SortGroup;
            InvalidateIcon();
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
        /// With SHGFI_USEFILEATTRIBUTES and attributes 0, the shell answers from the path's name
        /// and extension without needing the file to exist; the call's return value is not checked,
        /// and the caller owns the returned icon handle and must release it with DestroyIcon.
        /// </summary>
        public static void GetFileInfo(string path, out string displayName, out string typeName, out IntPtr icon)
        {
            NativeMethods.SHFILEINFO shinfo;
            NativeMethods.SHGetFileInfo(path, 0, out shinfo, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)), NativeMethods.SHGFI_TYPENAME | NativeMethods.SHGFI_DISPLAYNAME | NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_USEFILEATTRIBUTES);
            displayName = shinfo.displayName;
            typeName = shinfo.typeName;
            icon = shinfo.icon;
        }

        /// <summary>
        /// An unsupported rename returns an already completed task rather than a fault. Every
        /// outcome calls OnLoad, so Name is reset from the picker file, replacing any edited text
        /// on failure or cancellation.
        /// </summary>
        public override Task Rename(string newFileName)
        {
            if (_pickerFile.SupportRename)
            {
                return Task.Factory.StartNewTCS(tcs =>
                {
                    _pickerFile.Rename(newFileName).ContinueWithTCSTaskInContext(tcs, (task) =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                // The rename result replaces the wrapped picker file before OnLoad
                                // copies its values.
                                _pickerFile = task.Result as IPickerFile;
                                OnLoad();
                                tcs.SetResult();
                                break;
                            case TaskStatus.Faulted:
                                OnLoad();
                                // A user-ignored operation surfaces as cancellation; any other
                                // error faults the returned task with the inner exception.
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

        /// <summary>
        /// When deletion is unsupported, this returns a faulted task with
        /// CloudDeleteNotSupportException instead of throwing.
        /// </summary>
        public override Task Delete()
        {
            if (_pickerFile.SupportDelete)
            {
                return _pickerFile.Delete();
            }
            else
            {
                return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
            }
        }

        /// <summary>
        /// Gated on SupportDelete; when that is false, the returned task faults with the same
        /// exception.
        /// </summary>
        public override Task MoveToRecycleBin(IntPtr owner)
        {
            if (_pickerFile.SupportDelete)
            {
                return _pickerFile.MoveToRecycleBin(owner);
            }
            else
            {
                return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
            }
        }

        /// <summary>
        /// Moves the file into the target's PickerFolder; an unsupported move faults with
        /// CloudMoveNotSupportException.
        /// </summary>
        public override Task Move(WpfCloudFolder folder)
        {
            if (_pickerFile.SupportMove)
            {
                return _pickerFile.Move(folder.PickerFolder);
            }
            else
            {
                return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
            }
        }
    }
}
