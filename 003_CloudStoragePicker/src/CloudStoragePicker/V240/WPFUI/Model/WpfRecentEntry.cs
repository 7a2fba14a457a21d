/*
 * Models one recently used cloud file for the picker list. The constructor derives display name,
 * extension, folder, type name and icon from the stored item name and path. Each entry is tied to
 * a picker through a creator id and an auth id, and PickerManager supplies legacy values when the
 * auth id is missing. The underlying ICloudFile is not fetched in the constructor: LoadEntry
 * fetches it, reached through WaitLoadEntry or TransformLegacyData. Until then Delete and Rename
 * return a task already faulted with CloudFileNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStorageService;

namespace CloudStoragePicker.V240.WPFUI.Model
{
   [System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=true)]
   internal class WpfRecentEntry : ObservableObject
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
      private int    _pickerCreatorId;
      private string _pickerAuthId;
      private string _authNickName;
	  private ICloudFile _entry;
	  private string _typeName;
	  private string _filePath;
	  private string _fullName;
	  private Task _afterLoad;   
      private bool _isPinned;
      private string _fullPath;
        /// <summary>
        /// Static, so one dictionary is shared by every WpfRecentEntry instance.
        /// </summary>
        public static Dictionary<string, string> RemovedRecentItems = new Dictionary<string, string>();

      /// <summary>
      /// Joins the two ids with an @, so entry id "42" and auth id "abc" give "42@abc".
      /// </summary>
      public static string MakeKey( string entryId, string pickerAuthId)
      {
            return entryId + @"@" + pickerAuthId;
      }

      public WpfRecentEntry(string mruItemName, string name, string containFiles, long unZipedSize, long zipedSize, string fileID, int pickerCreatorId, string pickerAuthId, string authNickName,
        string fullPath)
		{
			MruItemName   = mruItemName;
            _fullName     = name;
            _fullPath = fullPath;
			// Splits the name, so report.final.docx gives Name report.final and Extension .docx;
			// the unsplit name stays in _fullName.
			Name          = System.IO.Path.GetFileNameWithoutExtension(name);
			Extension     = System.IO.Path.GetExtension(name);
			ContainFiles  = containFiles;
			UnZipedSize   = unZipedSize;
			ZipedSize     = zipedSize;
			_fileID       = fileID;
            _pickerCreatorId = pickerCreatorId;
            _pickerAuthId = pickerAuthId;
            _authNickName  = authNickName;
            _isPinned     = false;

			// Records without an auth id get both _pickerAuthId and _authNickName filled through
			// out parameters with a zero owner handle, replacing any nickname passed in.
			if( string.IsNullOrEmpty( _pickerAuthId))
			{
				PickerManager.Instance.GetPickerInfoForCompatibility( pickerCreatorId, IntPtr.Zero, true, out _pickerAuthId, out _authNickName);
			}

			// For Me pickers, Folder and FilePath both show the picker's display info in
			// parentheses instead of a path.
			if (PickerManager.Instance.GetPickerType(pickerCreatorId) == PickerType.Me )
			{
				Folder = _filePath = string.Format("({0})", PickerManager.Instance.GetPickerDisplayInfo(pickerCreatorId, _pickerAuthId, _authNickName));
			}
			else
			{
				// For C:\Docs\Work\a.txt, _filePath becomes C:\Docs\Work and Folder becomes Work.
				// With no separator both stay null; with only one, such as Work\a.txt, _filePath
				// is Work and Folder stays null.
				var pos = mruItemName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
				if (pos != -1)
				{
					_filePath = mruItemName.Substring(0, pos);

					pos = _filePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
					if (pos != -1)
					{
						Folder = _filePath.Substring(pos + 1);
					}
				}
			}

	        // Only the icon and type name are produced here, on the calling thread; the cloud
	        // entry is fetched later by LoadEntry.
	        LoadAsync(name);
		}

      public ImageSource Icon
      {
         get => _icon;
         protected set
         {
            if (!ReferenceEquals(_icon, value))
            {
               // Freezing makes the image immutable, so WPF can share and render it without
               // tracking changes and from other threads.
               if (value.CanFreeze)
               {
                  value.Freeze();
               }

               _icon = value;
               Notify("Icon");
            }
         }
      }

      public string MruItemName { get; private set; }

      public string Name 
      { 
         get => _name;
         set
         {
            if (_name != value)
            {
               _name = value;
               Notify("Name");
            }
         }
      }

      /// Extension of file name
      public string Extension 
      { 
         get => _ext;
         set
         {
            if (_ext != value)
            {
               _ext = value;
               Notify("Extension");
            }
         }
      }

      /// Folder to be displayed on UI
      public string Folder 
      { 
         get => _folder;
         set
         {
            if (_folder != value)
            {
               _folder = value;
               Notify("Folder");
            }
         }
      }

      /// Number of containing folders and files
      public string ContainFiles 
      { 
         get => _containFiles;
         set
         {
            if (_containFiles != value)
            {
               _containFiles = value;
               Notify("ContainFiles");
            }
         }
      }

      /// Unziped size of compressed file
      public long UnZipedSize 
      {
         get => _unZipedSize;
         set
         {
            if (_unZipedSize != value)
            {
               _unZipedSize = value;
               Notify("UnZipedSize");
            }
         }
      }

      /// Ziped size of compressed file
      public long ZipedSize 
      { 
         get => _zipedSize;
         set
         {
            if (_zipedSize != value)
            {
               _zipedSize = value;
               Notify("ZipedSize");
            }
         }
      }

      /// manipulations of file or folder is in progress
      public bool IsEditingNameMode 
      { 
         get => _isEditingNameMode;
         set
         {
            if (_isEditingNameMode != value)
            {
               _isEditingNameMode = value;
               Notify("IsEditingNameMode");
            }
         }
      }

      /// Pinned or Normal item. true: pinned false: normal
      public bool IsPinned 
      { 
         get => _isPinned;
         set
         {
            if (_isPinned != value)
            {
               // Raises a notification so bound views refresh when this changes.
               _isPinned = value;
               Notify("IsPinned");
            }
         }
      }

      public string TypeName
      {
			get => _typeName;
      }

      public string FilePath
      {
         get => _filePath;
      }

	  public string FullName
	  {
		  get => _fullName;
	  }

      public string FullPath
      {
         get => _fullPath;
      }
      public Picker Picker
      {
			// Looked up in PickerManager by auth id on every read and may be null, which LoadEntry
			// checks.
			get => PickerManager.Instance.GetPicker(_pickerAuthId);
      }
      public int PickerCreatorId
      {
         get => _pickerCreatorId;
      }
      public string PickerAuthId
      {
         get => _pickerAuthId;
      }
      public string AuthNickName
      {
         get => _authNickName;
      }

      public ICloudFile Entry
      {
         get => _entry;
      }

      public ICloudFile UserCloudEntry
      {
         // Builds a new UserCloudFile on each read from the stored id, full name and zipped size,
         // with an empty string and default dates for the other fields.
         get => new UserCloudFile(_fileID, _fullName, string.Empty, default(DateTime), default(DateTime), ZipedSize);
      }

      public string OldId
      {
         get => _fileOldID;
      }
      public string Id
      {
         get => _fileID;
      }

      public bool PickerAuthorize( IntPtr owner)
      {
         // After a successful login only the icon and type name are reloaded, not the cloud entry.
         if (PickerManager.Instance.Login( _pickerCreatorId, _pickerAuthId, _authNickName, owner))
         {
            LoadAsync(_fullName);
            return true;
         }

         return false;
      }

		public Task Delete( bool moveToRecycleBin, IntPtr owner)
		{
		   // Entry is set only by LoadEntry or a successful Rename; until then the returned task
		   // is already faulted.
		   if( Entry != null)
		   {
			   // false deletes through ICloudFile.Delete; true hands owner to MoveToRecycleBin
			   // instead.
			   if( false == moveToRecycleBin)
			   {
				   return Entry.Delete();
			   }
			   else
			   {
				   return Entry.MoveToRecycleBin(owner);
			   }
		   }

		   return TaskFactoryExtension.FaultedTask( Task.Factory, new CloudFileNotFoundException(FullName));
		}

		public Task Rename( string newName)
		{
			if( Entry != null)
			{
				// On success the continuation keeps the previous id in _fileOldID and takes
				// _fileID, _fullName and _entry from the renamed entry. Name and Extension are not
				// recalculated.
				return Entry.Rename( newName).ContinueWith(
                    task =>
                      {
                          switch (task.Status)
                          {
                              case TaskStatus.RanToCompletion:
                                  {
                                      var newEntry = task.Result;
                                      _entry = newEntry as ICloudFile;
                                      _fullName = newEntry.Name;
                                      _fileOldID = _fileID;
                                      _fileID = newEntry.Id;
                                  }
                                  break;

                              case TaskStatus.Faulted:
                                  // Handle marks CloudOperationIgnoredByUserException as handled,
                                  // so a rename the user declined completes the returned task
                                  // normally. Any other exception is rethrown in a new
                                  // AggregateException and faults it.
                                  task.Exception.Handle(x => x is CloudOperationIgnoredByUserException);
                                  break;
                          }
                      }
                );
			}

			return TaskFactoryExtension.FaultedTask( Task.Factory, new CloudFileNotFoundException(FullName));
		}

		private void LoadAsync( string name)
		{
			// load all cloud entries should not be done in WpfRecentEntry
			// because it takes quite long time
			LoadIcon( name);
		}

		private void LoadEntry()
		{
			// Any exception thrown here is caught and discarded, so callers learn of failure only
			// by checking Entry afterwards.
			try
			{
				if (Picker != null)
				{
					// Resolves the stored id and full name to a cloud file; if it is not yet
					// loaded, its Load task is kept in _afterLoad for WaitLoadEntry.
					_entry = Picker.ServiceInternal.GetFileById(_fileID, _fullName);
					if( false == _entry.Loaded)
					{
						// Exceptions from loading are marked as seen; waiting on _afterLoad still
						// throws them.
						_afterLoad = _entry.Load().IgnoreExceptions();
					}
				}
			}
			catch (Exception)
			{
			}
		 }

      //  This will do a sync alternative to the Async loading above for use in file open within the sync
      // enumeration.
      public void WaitLoadEntry()
      {
         LoadEntry();
         // _afterLoad is set only when a LoadEntry call started a Load; otherwise there is nothing
         // to wait for.
         if (_afterLoad != null)
         {
            _afterLoad.WaitWithMsgPump();
         }
      }
      
      private void LoadIcon( string name)
		{
			string filePath;
			IntPtr hIcon;
			// The path output is discarded; only the type name and a native icon handle are kept.
			WpfCloudFile.GetFileInfo( name, out filePath, out _typeName, out hIcon);
		    Icon = Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty,
		                                               BitmapSizeOptions.FromEmptyOptions());
		    // DestroyIcon must run only after the bitmap source has been built from the handle; in
		    // the reverse order the handle would already be destroyed.
		    NativeMethods.DestroyIcon(hIcon);
		}

		public bool TransformLegacyData( IntPtr owner)
		{
			// A stored auth id means the record needs no conversion.
			if (!string.IsNullOrEmpty(_pickerAuthId))
			{
				return true;
			}
			else
			{
				// Unlike the constructor, this passes the caller's owner handle and false. On
				// success the recovered ids are used at once to load the cloud entry.
				if (PickerManager.Instance.GetPickerInfoForCompatibility(_pickerCreatorId, owner, false, out _pickerAuthId, out _authNickName))
				{
					LoadEntry();
					return true;
				}
				else
				{
					return false;
				}
			}
		}
    }
}
