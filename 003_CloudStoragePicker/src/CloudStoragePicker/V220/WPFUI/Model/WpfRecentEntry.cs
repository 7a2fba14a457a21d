using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;


namespace CloudStoragePicker.V220.WPFUI.Model
{
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using CloudStorageService;

    /// <summary>
    /// Row for a recent file; it keeps the cloud identity needed to reopen, rename or delete the
    /// file.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class WpfRecentEntry : ModelBase
    {

        #region Properties

        private ImageSource _icon;
        public ImageSource Icon
        {
            get
            {
                return _icon;
            }
            protected set
            {
                if (_icon != value)
                {
                    _icon = value;
                    Notify("Icon");
                }
            }
        }

        public string MruItemName { get; private set; }

        private string _name;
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

        private string _ext;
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

        private string _folder;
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

        private string _containFiles;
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

        private long _unZipedSize;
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


        private long _zipedSize;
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

        private bool _isEditingNameMode;
        public bool IsEditingNameMode
        {
            get { return _isEditingNameMode; }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }

        private string _fileOldID;
        
        private string _fileID;

        private int _pickerCreatorId;

        private string _pickerAuthId;

        private string _authNickName;

        private ICloudFile _entry;

        private string _typeName;
        public string TypeName
        {
            get { return _typeName; }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
        }

        private string _fullName;
        public string FullName
        {
            get { return _fullName; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Joins entry and account ids with '@', e.g. "f1" and "a2" give "f1@a2".
        /// </summary>
        public static string MakeKey(string entryId, string pickerAuthId)
        {
            return entryId + "@" + pickerAuthId;
        }

        public WpfRecentEntry(string mruItemName, string name, string containFiles, long unZipedSize, long zipedSize, string fileID,
                              int pickerCreatorId, string pickerAuthId, string authNickName)
        {

            MruItemName = mruItemName;
            _fullName = name;
            // Name drops the extension for display; the full name is kept in _fullName.
            Name = Path.GetFileNameWithoutExtension(name);
            Extension = Path.GetExtension(name);
            ContainFiles = containFiles;
            UnZipedSize = unZipedSize;
            ZipedSize = zipedSize;

            _fileID = fileID;
            _pickerCreatorId = pickerCreatorId;
            _pickerAuthId = pickerAuthId;
            _authNickName = authNickName;
            // Older records lack an account id, so one is looked up without a window and without
            // prompting.
            if (string.IsNullOrEmpty(_pickerAuthId))
            {
                PickerManager.Instance.GetPickerInfoForCompatibility(pickerCreatorId, IntPtr.Zero, true, out _pickerAuthId, out _authNickName);
            }

            // Custom pickers show the bracketed account text in place of a folder.
            if(PickerManager.Instance.GetPickerType(pickerCreatorId) == PickerType.Custom)
            {
                Folder = _filePath = string.Format("({0})", PickerManager.Instance.GetPickerDisplayInfo(pickerCreatorId, _pickerAuthId, _authNickName));
            }
            else
            {
                // For "C:\a\b\f.txt", FilePath becomes "C:\a\b" and Folder becomes "b"; with no
                // separator both stay null.
                int index = mruItemName.LastIndexOf(Path.DirectorySeparatorChar);
                if (index != -1)
                {
                    _filePath = mruItemName.Substring(0, index);
                    index = _filePath.LastIndexOf(Path.DirectorySeparatorChar);
                    if (index != -1)
                    {
                        Folder = _filePath.Substring(index + 1);
                    }
                }
            }
            LoadAsync(name);
        }


        #endregion

        /// <summary>
        /// Shared by every instance, so it is static across all recent rows.
        /// </summary>
        public static Dictionary<string, string> RemovedRecentItems = new Dictionary<string, string>();

        /// <summary>
        /// Looked up on each read, so it is null while the account has no picker.
        /// </summary>
        public Picker Picker
        {
            get
            {
                return PickerManager.Instance.GetPicker(_pickerAuthId);
            }
        }

        public int PickerCreatorId
        {
            get
            {
                return _pickerCreatorId;
            }
        }

        public string PickerAuthId
        {
            get
            {
                return _pickerAuthId;
            }
        }

        public string AuthNickName
        {
            get
            {
                return _authNickName;
            }
        }

        public ICloudFile Entry
        {
            get
            {
                return _entry;
            }
        }


        /// <summary>
        /// Builds a new file object on each read from the stored id, name and compressed size, with
        /// default dates.
        /// </summary>
        public ICloudFile UserCloudEntry
        {
            get
            {
                return new UserCloudFile(_fileID, _fullName, string.Empty, default(DateTime),
                                            default(DateTime), ZipedSize);
            }
        }

        public string OldId
        {
            get
            {
                return _fileOldID;
            }
        }
        public string Id
        {
            get
            {
                return _fileID;
            }
        }

        /// <summary>
        /// After a successful login the icon is loaded again; the entry itself is not fetched here.
        /// </summary>
        public bool PickerAuthorize(IntPtr owner)
        {
            if(PickerManager.Instance.Login(_pickerCreatorId, _pickerAuthId, _authNickName, owner))
            {
                LoadAsync(_fullName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no loaded Entry the task fails with CloudFileNotFoundException instead of throwing.
        /// </summary>
        public Task Delete(bool moveToRecycleBin, IntPtr owner)
        {
            if (Entry != null)
            {
                if (!moveToRecycleBin)
                {
                    return Entry.Delete();
                }
                else
                {
                    return Entry.MoveToRecycleBin(owner);
                }
            }
            else
            {
                return Task.Factory.FaultedTask(new CloudFileNotFoundException(FullName));
            }
        }
        public Task Rename(string newName)
        {
            if (Entry != null)
            {
                // The continuation runs on the caller's context so the row's fields change on the
                // UI thread.
                return Entry.Rename(newName).ContinueWith(task =>
                {
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            ICloudEntry newEntry = task.Result;
                            _entry = newEntry as ICloudFile;
                            _fullName = newEntry.Name;
                            // Keeps the previous id so callers can match the old record after the
                            // id changes.
                            _fileOldID = _fileID;
                            _fileID = newEntry.Id;
                            break;
                        case TaskStatus.Faulted:
                            // A user-cancelled rename is marked handled; other faults stay on the
                            // task.
                            task.Exception.Handle(x => x is CloudOperationIgnoredByUserException);
                            break;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                return Task.Factory.FaultedTask(new CloudFileNotFoundException(FullName));
            }
        }

        private void LoadAsync(string name)
        {
            LoadIcon(name);
        }

        /// <summary>
        /// Errors are swallowed, so Entry may stay null; an unloaded entry starts loading with its
        /// errors ignored.
        /// </summary>
        private void LoadEntry()
        {
            try
            {
                if (Picker != null)
                {
                    _entry = Picker.ServiceInternal.GetFileById(_fileID, _fullName) as ICloudFile;
                    if (!_entry.Loaded)
                    {
                        _afterLoad =  _entry.Load().IgnoreExceptions();
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        private Task _afterLoad;
        /// <summary>
        /// Blocks while pumping messages until loading ends, which keeps the UI responsive.
        /// </summary>
        public void WaitLoadEntry()
        {
            LoadEntry();
            if (_afterLoad != null)
            {
                TaskExtension.WaitWithMsgPump(_afterLoad);
            }
        }


        private void LoadIcon(string name)
        {
            string pathRoot;
            string typeName;
            IntPtr iconHandle;

            WpfCloudFile.GetFileInfo(name, out pathRoot, out typeName, out iconHandle);

            // The bitmap is built before the native icon is destroyed; reversing the order would
            // read a freed handle.
            Icon = Imaging.CreateBitmapSourceFromHIcon(
                   iconHandle,
                   Int32Rect.Empty,
                   BitmapSizeOptions.FromEmptyOptions());
            _typeName = typeName;
            NativeMethods.DestroyIcon(iconHandle);
        }

        

        /// <summary>
        /// Returns true at once when an account id exists; otherwise it may ask the user via owner
        /// and then loads the entry.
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
}
