/*
 * Wraps a picker file for binding. Construction starts loading it. Once it is loaded, its display
 * name, type, size, modified time and sort group are copied into the bindable properties, and the
 * icon is refreshed. Size raises a notification only when its value actually changes. GetFileInfo
 * is a separate static shell query that needs no instance.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    /// <summary>
    /// A file shown in the panes: its picker file (loaded on creation), with its size.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFile : WpfCloudEntry
    {
        private readonly IPickerFile _pickerFile;
        private long _size;

        public WpfCloudFile(IPickerFile pickerFile, CancellationToken cancellationToken = default(CancellationToken))
        {
            _cancellationToken = cancellationToken;
            _pickerFile = pickerFile;
            _picker = pickerFile.Picker;
            // Loading starts here, so the properties keep their defaults until the picker file has
            // loaded.
            LoadAsync(false);
        }

        /// <summary>
        /// FromCurrentSynchronizationContext needs a current synchronization context, so this must
        /// be called from a thread that has one, such as the UI thread. The continuation then sets
        /// the properties on that thread. A faulted or canceled load leaves every property as it
        /// was.
        /// </summary>
        private void LoadAsync(bool refresh)
        {
            if (refresh || !_pickerFile.Loaded)
            {
                _pickerFile.Load().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                        LoadAsync(false);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                _entry = _pickerFile;
                Name = _pickerFile.DisplayName;
                Type = _pickerFile.TypeName;
                Size = _pickerFile.FileSize;
                Time = _pickerFile.ModifiedDate;
                SortGroup = _pickerFile.SortGroup;
                InvalidateIcon();
            }
        }

        public long Size
        {
            get { return _size; }
            private set
            {
                // Skipping equal values means a reload with an unchanged size raises no "Size"
                // notification.
                if (_size != value)
                {
                    _size = value;
                    Notify("Size");
                }
            }
        }

        /// <summary>
        /// The shell's display name, type name and icon for a path (the caller destroys the icon).
        /// </summary>
        public static void GetFileInfo(string path, out string displayName, out string typeName, out IntPtr icon)
        {
            NativeMethods.SHFILEINFO shinfo;
            // With SHGFI_USEFILEATTRIBUTES and zero attributes, the shell answers from the path's
            // name and extension without opening the file, so the path need not exist.
            NativeMethods.SHGetFileInfo(path, 0, out shinfo, Marshal.SizeOf(typeof(NativeMethods.SHFILEINFO)), NativeMethods.SHGFI_TYPENAME | NativeMethods.SHGFI_DISPLAYNAME | NativeMethods.SHGFI_ICON | NativeMethods.SHGFI_USEFILEATTRIBUTES);
            displayName = shinfo.displayName;
            typeName = shinfo.typeName;
            icon = shinfo.icon;
        }
    }
}
