/*
 * Represents one item of a recently used list for WPF binding. The constructor splits the stored
 * name into a name and an extension, derives a folder label, fills in missing account data for
 * older records, and loads a shell icon. The cloud file object stays null until LoadEntry runs
 * through WaitLoadEntry or TransformLegacyData. Delete and Rename act on that object only once it
 * exists, and otherwise return a faulted task. Account identity is the picker creator id plus the
 * auth id, and Picker is looked up again from PickerManager on every read. Rename swaps in the
 * renamed file and keeps the previous id so that a list can find the stale item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStorageService;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    /// <summary>
    /// Bindable recent-file item; each property setter raises a change notification through Notify
    /// only when the value actually changes.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class WpfRecentEntry : ModelBase
    { 
        private ImageSource _icon;
        private string _name;
        private string _ext;
        private string _folder;
        private string _containFiles;
        private long _unZipedSize;
        private long _zipedSize;
        private bool _isEditingNameMode;
        private string _fileOldID;
        private string _fileID;
        private int _pickerCreatorId;
        private string _pickerAuthId;
        private string _authNickName;
        /// <summary>
        /// Null until LoadEntry succeeds; Delete and Rename depend on it being set.
        /// </summary>
        private CloudStorageService.ICloudFile _entry;
        private string _typeName;
        private string _filePath;
        private string _fullName;
        /// <summary>
        /// Pending load started by LoadEntry when the file was not yet loaded; WaitLoadEntry waits
        /// on it.
        /// </summary>
        private Task _afterLoad;

        /// <summary>
        /// Shared by every instance; its keys are meant to be built with MakeKey.
        /// </summary>
        public static Dictionary<string, string> RemovedRecentItems = new Dictionary<string, string>();
        /// <summary>
        /// Joins the entry id and the auth id with '@', so MakeKey("f1", "acct") gives "f1@acct";
        /// the same file under two accounts therefore gets two distinct keys.
        /// </summary>
        public static string MakeKey(string entryId, string pickerAuthId)
        {
            return entryId + "@" + pickerAuthId;
        }

        public WpfRecentEntry(string mruItemName, string name, string containFiles,
            long unZipedSize, long zipedSize, string fileID, int pickerCreatorId, string pickerAuthId, string authNickName)
        {
            this.MruItemName = mruItemName;
            _fullName = name;
            this.Name = System.IO.Path.GetFileNameWithoutExtension(name);
            this.Extension = System.IO.Path.GetExtension(name);
            this.ContainFiles = containFiles;
            this.UnZipedSize = unZipedSize;
            this.ZipedSize = zipedSize;
            _fileID = fileID;
            _pickerCreatorId = pickerCreatorId;
            _pickerAuthId = pickerAuthId;
            _authNickName = authNickName;

            // Older records carry no auth id, so it and the nickname are filled in from the
            // creator id before the display text and picker lookups below use them.
            if (string.IsNullOrEmpty(_pickerAuthId))
            {
                PickerManager.Instance.GetPickerInfoForCompatibility(pickerCreatorId, System.IntPtr.Zero, true, out _pickerAuthId, out _authNickName);
            }

            // For Local pickers, the folder label and FilePath both become the picker display text
            // wrapped in parentheses.
            if (PickerManager.Instance.GetPickerType(pickerCreatorId) == PickerType.Local)
            {
                this.Folder = _filePath = string.Format("({0})", PickerManager.Instance.GetPickerDisplayInfo(pickerCreatorId, _pickerAuthId, _authNickName));
            }
            else
            {
                // For other pickers, both values come from the MRU path. For dir\sub\report.docx,
                // FilePath becomes dir\sub and Folder becomes sub. A name with no separator leaves
                // both null, and a name with a single separator sets FilePath but leaves Folder
                // null.
                int i = mruItemName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                if (i != -1)
                {
                    // store FilePath property
                    _filePath = mruItemName.Substring(0, i);

                    // split FilePath
                    i = _filePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                    if (i != -1)
                    {
                        this.Folder = _filePath.Substring(i + 1);
                    }
                }
            }

            // Only loads the icon and type name; the cloud file itself is not fetched here.
            LoadAsync(name);
        }

        public ImageSource Icon
        {
            get { return _icon; }
            protected set
            {
                if (!object.ReferenceEquals(_icon, value))
                {
                    // A frozen freezable is read-only and can be used from threads other than the
                    // one that created it.
                    if (value.CanFreeze)
                    {
                        value.Freeze();
                    }
                 
                    _icon = value;
                    Notify("Icon");
                }
            }
        }

        public string MruItemName
        {
            get;
            private set;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        public string Extension
        {
            get { return _ext; }
            set
            {
                if (_ext != value)
                {
                    _ext = value;
                    Notify("Extension");
                }
            }
        }

        public string Folder
        {
            get { return _folder; }
            set
            {
                if (_folder != value)
                {
                    _folder = value;
                    Notify("Folder");
                }
            }
        }

        public string ContainFiles
        {
            get { return _containFiles; }
            set
            {
                if (_containFiles != value)
                {
                    _containFiles = value;
                    Notify("ContainFiles");
                }
            }
        }

        public long UnZipedSize
        {
            get { return _unZipedSize; }
            set
            {
                if (_unZipedSize != value)
                {
                    _unZipedSize = value;
                    Notify("UnZipedSize");
                }
            }
        }

        public long ZipedSize
        {
            get { return _zipedSize; }
            set
            {
                if (_zipedSize != value)
                {
                    _zipedSize = value;
                    Notify("ZipedSize");
                }
            }
        }

        public bool IsEditingNameMode
        {
            get
            {
                return _isEditingNameMode;
            }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }

        public string TypeName
        {
            get { return _typeName; }
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        public string FullName
        {
            get { return _fullName; }
        }

        /// <summary>
        /// Resolved from PickerManager on every read, so it follows login and logout of that
        /// account; LoadEntry treats a null result as having no usable account.
        /// </summary>
        public Picker Picker
        {
            get { return PickerManager.Instance.GetPicker(_pickerAuthId); }
        }

        public int PickerCreatorId
        {
            get { return _pickerCreatorId; }
        }

        public string PickerAuthId
        {
            get { return _pickerAuthId; }
        }

        public string AuthNickName
        {
            get { return _authNickName; }
        }

        public CloudStorageService.ICloudFile Entry
        {
            get { return _entry; }
        }

        public CloudStorageService.ICloudFile UserCloudEntry
        {
            // Builds a fresh file object on each read from the stored id, the full name and the
            // zipped size, with default dates and an empty third argument, so it is available even
            // when Entry has not been loaded.
            get { return new UserCloudFile(_fileID, _fullName, string.Empty, default(DateTime), default(DateTime), ZipedSize); }
        }

        /// <summary>
        /// 当有Picker账户发生变化时 用此ID定位列表中项需要更改的项
        /// </summary>
        public string OldId
        {
            get { return _fileOldID; }
        }

        /// <summary>
        /// 当有Picker账户发生变化时 用此ID定位列表中项需要更改的项
        /// </summary>
        public string Id
        {
            get { return _fileID; }
        }

        /// <summary>
        /// On a successful login the icon is reloaded from the current full name; Entry itself is
        /// not loaded here.
        /// </summary>
        public bool PickerAuthorize(IntPtr owner)
        {
            if (PickerManager.Instance.Login(_pickerCreatorId, _pickerAuthId, _authNickName, owner))
            {
                LoadAsync(_fullName);
                return true;
            }

            return false;
        }

        public Task Delete(bool moveToRecycleBin, IntPtr owner)
        {
            // With moveToRecycleBin false the file is deleted through Entry.Delete; with true it
            // is moved to the recycle bin, passing owner along.
            if (Entry != null)
            {
                if (!moveToRecycleBin)
                {
                    return Entry.Delete();
                }

                return Entry.MoveToRecycleBin(owner);
            }

            // Without a loaded Entry, the call returns a task that has already faulted instead of
            // throwing.
            return Task.Factory.FaultedTask(new CloudFileNotFoundException(FullName));
        }

        public Task Rename(string newName)
        {
            if (Entry != null)
            {
                // The continuation's task is what gets returned, so callers observe it finishing
                // rather than the raw rename task.
                return Entry.Rename(newName).ContinueWith(task =>
                {
                       switch(task.Status)
                       {
                           case TaskStatus.RanToCompletion:
                               var en = task.Result;
                               // On success, the renamed file replaces Entry and becomes the
                               // source of FullName and Id, and the previous Id moves to OldId.
                               _entry = en as CloudStorageService.ICloudFile;

                               _fullName = en.Name;

                               _fileOldID = _fileID;
                               _fileID = en.Id;
                           break;

                           case TaskStatus.Faulted:
                               // A cancellation by the user is marked as handled, so the returned
                               // task completes normally; any other exception is rethrown by
                               // Handle as an AggregateException, which faults the returned task.
                               task.Exception.Handle(x => x is CloudStorageService.CloudOperationIgnoredByUserException);
                           break;
                       }
                });
            }

            return Task.Factory.FaultedTask(new CloudFileNotFoundException(FullName));
        }

        private void LoadAsync(string name)
        {
            LoadIcon(name);
        }

        private void LoadEntry()
        {
            // Any exception from the lookup or from starting the load is swallowed, and Entry
            // keeps its previous value.
            try
            {
                if (this.Picker != null)
                {
                    _entry = this.Picker.ServiceInternal.GetFileById(_fileID, _fullName);
                    // An already loaded file needs no wait, so _afterLoad is set only when a load
                    // has to run; exceptions from that load are ignored.
                    if (!_entry.Loaded)
                    {
                        _afterLoad = _entry.Load().IgnoreExceptions();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Call this before Delete or Rename on an entry built by the constructor alone, because
        /// only LoadEntry sets Entry.
        /// </summary>
        public void WaitLoadEntry()
        {
            LoadEntry();
            if (_afterLoad != null)
            {
                _afterLoad.WaitWithMsgPump();
            }
        }

        private void LoadIcon(string name)
        {
            IntPtr hIcon;
            string pickerDisplayInfo;

            // The shell lookup fills TypeName and returns an icon handle; the display text output
            // is discarded.
            WpfCloudFile.GetFileInfo(name, out pickerDisplayInfo, out _typeName, out hIcon);
            this.Icon = Imaging.CreateBitmapSourceFromHIcon(hIcon, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The native icon handle is released once the BitmapSource has been created from it.
            NativeMethods.DestroyIcon(hIcon);
        }

        /// <summary>
        /// Returns true at once when an auth id is already known. Otherwise it asks PickerManager
        /// for the account using owner, loads Entry on success, and returns false when that lookup
        /// fails.
        /// </summary>
        public bool TransformLegacyData(IntPtr owner)
        {
            if (!string.IsNullOrEmpty(_pickerAuthId))
            {
                return true;
            }

            if (PickerManager.Instance.GetPickerInfoForCompatibility(_pickerCreatorId, owner, false, out _pickerAuthId, out _authNickName))
            {
                LoadEntry();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Observable list of recent entries, so bound views update when items are added or removed.
    /// </summary>
    internal class WpfRecentEntries : ObservableCollection<WpfRecentEntry>
    {
        public WpfRecentEntries()
        {
        }
    }
}
