/*
 * Wraps a picker folder as a bindable WPF node whose properties raise Notify so bound views
 * refresh when they change. LoadAsync waits for the picker folder's own Load and then runs OnLoad,
 * which copies the name, dates, attributes, quota and service name. ListAsync and SearchAsync call
 * the picker folder's List or SearchFiles. They can take streamed batches through a callback, and
 * a final continuation turns the results into WpfCloudFile and WpfCloudFolder children. Entries is
 * what the view shows, while ListEntries keeps the last full listing so SearchCurrentFolder can
 * filter it locally. Rename, delete, move and create-folder check the picker folder's Support
 * flags and then forward to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;
using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFolder : WpfCloudEntry, ICloudPageFolder<WpfCloudFolder>
    {
        /// <summary>
        /// The wrapped picker folder. OnLoad reads every displayed property from it, and a
        /// successful Rename replaces it with the renamed instance.
        /// </summary>
        IPickerFolder _pickerFolder;
        /// <summary>
        /// _entries is the collection the view shows and is replaced or refilled by listing,
        /// searching and filtering; _listEntries keeps the last full listing so that a local filter
        /// can start over from it.
        /// </summary>
        UIObjects _entries = new UIObjects();
        UIObjects _listEntries = new UIObjects();
        bool _hasDriveQuota;
        long _freeDriveQuota;
        long _totalDriveQuota;
        int _freeDriveQuotaPercent;
        bool _isListed;
        bool _isNotModifiedFile;
        bool _IsShowLocation;
        string _serviceName;
        string _location;
        bool _isSearchFolder;
        string _searchName;
        string _beforeParseSearchText;
        SearchOptions _searchOptions;

        /// <summary>
        /// Builds a folder with no backing picker folder and no load. Its icon is the shell folder
        /// icon, converted to a BitmapSource.
        /// </summary>
        internal WpfCloudFolder(string folderName)
        {
            IsListed = false;

            //Sets the display name and the id
            Name = folderName;
            
            SortGroup = SortGroup.Folder;

            //This is a folder type entry
            var iconFolder = FileIcon.GetFolderIcon();
            this.Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(iconFolder, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The icon comes from the shell as a native handle, so it is released here once the
            // BitmapSource has been made from it.
            NativeMethods.DestroyIcon(iconFolder);
        }

        /// <summary>
        /// Builds a placeholder folder marked IsFake, with the given create info, null dates and an
        /// icon generated from the supplied icon images, without any backing picker folder.
        /// </summary>
        internal WpfCloudFolder(string folderName, CloudStoragePicker.IconImages iconImages, ViewPropertyName viewPropertyName, string createInfo)
        {
            IsFake = true;
            CreateInfo = createInfo;
            IsListed = false;
            Name = folderName;
            SortGroup = SortGroup.Folder;

            Time = null;
            DateCreated = null;
            DateTaken = null;

            GenerateNewEntryIcon(iconImages, viewPropertyName, false);
        }

        /// <summary>
        /// Starts LoadAsync without awaiting it, so the constructor returns before OnLoad has
        /// filled in the display properties.
        /// </summary>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken = default(CancellationToken))
            : base(pickerFolder)
        {
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _entry = _pickerFolder;
            _picker = pickerFolder.Picker;
            Name = pickerFolder.Name;
            LoadAsync(false);
        }

        /// <summary>
        /// Copies Location from the frequent picker folder right away. It loads only when
        /// needToLoad is true, so without a load, properties such as dates and icon stay unset
        /// until LoadAsync is called.
        /// </summary>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken, bool needToLoad)
        {
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _entry = _pickerFolder;
            _picker = pickerFolder.Picker;
            Name = pickerFolder.Name;
            Location = (_pickerFolder as FrequentPickerFolder).Location;
            if (needToLoad)
            {
                LoadAsync(false);
            }
        }
       
        /// <summary>
        /// Compares the IDs after GetPureFolderId strips any prefix up to '&lt;'. Any exception,
        /// for example from a null argument or ID, is caught and reported as not the same folder.
        /// </summary>
        public bool IsSameFolder(WpfCloudFolder folder)
        {
            try
            {
                string sourceUniqueDirID = GetPureFolderId();
                string targetUniqueDirID = folder.GetPureFolderId();

                return sourceUniqueDirID.Equals(targetUniqueDirID);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the part of ID after its first '&lt;', or the whole ID when there is none. For
        /// example, "abc&lt;def" gives index 3 and Substring(4, 7 - 1 - 3 = 3), which is "def".
        /// </summary>
        private string GetPureFolderId()
        {
            int iLastLeftAngleIndex = this.ID.IndexOf('<');
            if (iLastLeftAngleIndex != -1)
            {
                return this.ID.Substring(iLastLeftAngleIndex + 1, this.ID.Length - 1 - iLastLeftAngleIndex);
            }
            else
            {
                return this.ID;
            }
        }

        /// <summary>
        /// When a refresh is asked for or the picker folder is not yet loaded, it starts Load and
        /// returns at once. On success the continuation calls LoadAsync(false) again, which runs
        /// OnLoad once Loaded is true. A faulted load leaves the properties unchanged.
        /// </summary>
        public void LoadAsync(bool refresh)
        {
            if (refresh || !_pickerFolder.Loaded)
            {
                _pickerFolder.Load().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                        LoadAsync(false);
                    else if (task.Status == TaskStatus.Faulted)
                    {
                        Exception exception = task.Exception.InnerException;
                    }
                });
                return;
            }
            OnLoad();
        }

        /// <summary>
        /// whether support create folder
        /// </summary>
        public bool SupportNewFolder
        {
            get
            {
                // A picker with this creator id never offers folder creation. Otherwise creation
                // needs both the folder's support flag and that this is not a search folder.
                if (this.Picker.PickerCreatorId == 21)
                {
                    return false;
                }
                return (this._entry as IPickerFolder).SupportCreateFolder && !this.IsSearchFolder;
            }
        }

        public override bool SupportMove
        {
            get
            {
                return _entry.SupportMove;
            }
        }

        public override bool SupportCopy
        {
            get
            {
                return _entry.SupportCopy;
            }
        }

        /// <summary>
        /// Lists the folder's children into Entries and ListEntries. The returned task completes
        /// after the final continuation, is cancelled when the token is cancelled, and otherwise
        /// takes on the outcome of the failed List call.
        /// </summary>
        public Task ListAsync(IntPtr owner, CancellationToken cancellationToken, bool loadDateTaken = true)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                bool isEnumVirtualization = false;
                Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken> enumFolderCallback = null;
                // Streamed listing is used only with the Win7 feature on a SkyDrive picker. In
                // every other case the callback stays null and the results arrive only in the
                // final continuation.
                if (UIFeature.Win7Feature && this.Picker.Type == PickerType.SkyDrive)
                {
                    enumFolderCallback = SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken>((pickerEntries, tcs1, cancellationTokenInternal) =>
                    {
                        // The first streamed batch clears both collections, and the flag tells the
                        // final continuation to keep the streamed items instead of replacing them.
                        if (!isEnumVirtualization)
                        {
                            Entries.Clear();
                            ListEntries.Clear();
                            isEnumVirtualization = true;
                        }

                        // Batches are added only while the picker folder reports its children as
                        // not fully loaded. Entries and ListEntries each get their own instance of
                        // every child.
                        if (!(_pickerFolder as BasePickerFolder).IsChildEntriesFullLoaded())
                        {
                            foreach (IPickerEntry entry in pickerEntries)
                            {
                                if (entry is IPickerFile)
                                {
                                    Entries.Add(new WpfCloudFile(entry as IPickerFile, cancellationToken, loadDateTaken));
                                    ListEntries.Add(new WpfCloudFile(entry as IPickerFile, cancellationToken, loadDateTaken));
                                }
                                else if (entry is IPickerFolder)
                                {
                                    Entries.Add(new WpfCloudFolder(entry as IPickerFolder, cancellationToken));
                                    ListEntries.Add(new WpfCloudFolder(entry as IPickerFolder, cancellationToken));
                                }
                            }
                        }
                        // Each batch completes the callback's own completion source with the
                        // entries it received.
                        tcs1.TrySetResult(pickerEntries);
                    });
                }
                _pickerFolder.List(owner, enumFolderCallback, cancellationToken).ContinueWith(new Func<Task<IPickerEntry[]>, UIObjects>(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        var entries = new UIObjects();
                        foreach (IPickerEntry entry in task.Result)
                        {
                            if (entry is IPickerFile)
                                entries.Add(new WpfCloudFile(entry as IPickerFile, cancellationToken, loadDateTaken));
                            else if (entry is IPickerFolder)
                            {
                                // On Vista every child folder starts loading at once. Otherwise,
                                // children of a virtual frequent folder load only when their
                                // underlying entry is not null.
                                if (UIFeature.VistaOSVersion)
                                    entries.Add(new WpfCloudFolder(entry as IPickerFolder, cancellationToken));
                                else
                                {
                                    if (_pickerFolder is VirtualFrequentPickerFolder)
                                    {
                                        entries.Add(new WpfCloudFolder(entry as IPickerFolder, cancellationToken, entry.Entry != null));
                                    }
                                    else
                                    {
                                        entries.Add(new WpfCloudFolder(entry as IPickerFolder, cancellationToken));
                                    }
                                    
                                }
                            }
                        }
                        return entries;
                    }
                    // A faulted or cancelled List passes its outcome to tcs, and the null result
                    // stops the next continuation from touching Entries.
                    task.TransferToTCS(tcs);
                    return null;
                }), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, new Action<Task<UIObjects>>(cloudEntries =>
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                        return;
                    }

                    // IsListed becomes true even when the listing failed, as long as it was not
                    // cancelled.
                    this.IsListed = true;

                    if (cloudEntries.Result != null)
                    {
                        // Without streaming, Entries is replaced by the new collection and
                        // ListEntries is refilled with the same objects. After streaming, the
                        // items already shown are kept and the final list is dropped.
                        if (!isEnumVirtualization)
                        {
                            Entries.Clear();
                            Entries = cloudEntries.Result;

                            ListEntries.Clear();
                            foreach (var entry in cloudEntries.Result)
                            {
                                ListEntries.Add(entry);
                            }
                        }

                        tcs.SetResult();
                    }
                    // Runs after every listing that was not cancelled, including failed ones.
                    WpfDataManager.Instance.UpdateEntry(this);

                }));
            });
        }

        /// <summary>
        /// Runs SearchFiles from this folder and fills Entries with the matches, each with its
        /// ParentPath made relative by SearchEntryPath. ListEntries is left alone, and IsListed is
        /// not changed.
        /// </summary>
        public Task SearchAsync(string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                bool isEnumVirtualization = false;
                Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken> enumFolderCallback = null;
                // Entries is cleared before the search starts, so the view empties at once instead
                // of showing the old listing.
                Entries.Clear();
                if (UIFeature.Win7Feature)
                {
                    enumFolderCallback = SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken>((pickerEntries, tcs1, isSearchDone, cancellationTokenInternal) =>
                    {
                        if (!isEnumVirtualization)
                        {
                            Entries.Clear();
                            isEnumVirtualization = true;
                        }

                        // Batches are added only while the search is still running and no
                        // cancellation is requested on a cancellable token. A batch that arrives
                        // after cancellation is dropped without being shown.
                        if (!isSearchDone)
                        {
                            //if searched item is alot, stop the insert operation once user request cancel
                            if (!cancellationTokenInternal.CanBeCanceled || !cancellationTokenInternal.IsCancellationRequested)
                            {                               
                                foreach (IPickerEntry entry in pickerEntries)
                                {
                                    if (entry is IPickerFile)
                                    {
                                        WpfCloudFile file = null;

                                        // A file whose path is too long to build is skipped
                                        // instead of failing the whole search.
                                        try
                                        {
                                            file = new WpfCloudFile(entry as IPickerFile, cancellationToken, true);
                                        }
                                        catch (PathTooLongException)
                                        {
                                        }
                                        if (file != null)
                                        {
                                            SearchEntryPath(file);
                                            Entries.Add(file);
                                        }

                                    }
                                    else if (entry is IPickerFolder)
                                    {
                                        var folder = new WpfCloudFolder(entry as IPickerFolder, cancellationToken);
                                        SearchEntryPath(folder);
                                        Entries.Add(folder);
                                    }
                                }
                            }
                        }

                        tcs1.TrySetResult(pickerEntries);
                    });
                }
        #pragma warning disable 612
                _pickerFolder.SearchFiles(searchName, searchOptions, enumFolderCallback, cancellationToken).ContinueWith(new Func<Task<IPickerEntry[]>, UIObjects>(task =>
        #pragma warning restore 612
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        var entries = new UIObjects();
                        foreach (IPickerEntry entry in task.Result)
                        {
                            IPickerFile pickerFile = entry as IPickerFile;
                            if (pickerFile != null)
                            {
                                WpfCloudFile file = null;

                                try
                                {
                                    // A file already added from a streamed batch with the same ID
                                    // is reused, so the final list keeps those instances. Folders
                                    // are always built anew.
                                    UIObject uiObject = Entries.ToList().Find(item => { return item.ID == pickerFile.Id; });
                                    file = (uiObject != null) ? uiObject as WpfCloudFile : new WpfCloudFile(pickerFile, cancellationToken, true);
                                }
                                catch (PathTooLongException)
                                {
                                }

                                if (file != null)
                                {
                                    SearchEntryPath(file);
                                    entries.Add(file);
                                }
                            }
                            else
                            {
                                IPickerFolder pickerFolder = entry as IPickerFolder;
                                if (pickerFolder != null)
                                {
                                    var folder = new WpfCloudFolder(pickerFolder, cancellationToken);
                                    SearchEntryPath(folder);
                                    entries.Add(folder);
                                }
                            }
                        }
                        return entries;
                    }
                    // As in ListAsync, a failed or cancelled search passes its outcome to tcs and
                    // returns null so Entries is left as it is.
                    task.TransferToTCS(tcs);
                    return null;
                }), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, new Action<Task<UIObjects>>(cloudEntries =>
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                        return;
                    }

                    if (cloudEntries.Result != null)
                    {
                        Entries.Clear();
                        // The finished results replace any streamed entries, and the old
                        // collection is cleared first.
                        Entries = cloudEntries.Result;
                        tcs.SetResult();
                    }
                }));
            });
        }

        /// <summary>
        /// search the current folder
        /// </summary>
        /// <param name="filterName"></param>
        public void SearchCurrentFolder(string filterName)
        {
            // Filters from ListEntries rather than Entries, so each new filter starts from the
            // full listing. The match is a case-insensitive substring test: an empty filter
            // matches every entry, and a null filter throws.
            List<UIObject> entries = ListEntries.ToList().FindAll(entry => entry.Name.IndexOf(filterName, StringComparison.CurrentCultureIgnoreCase) != -1);
            Entries.Clear();
            foreach (var entry in entries)
            {
                var item = entry as WpfCloudEntry;
                SearchEntryPath(item);
                Entries.Add(item);
            }
        }

        /// <summary>
        /// Rewrites an entry's ParentPath so search results show where they sit relative to this
        /// folder.
        /// </summary>
        private void SearchEntryPath(WpfCloudEntry cloudEntry)
        {
            if (PickerFolder.Picker.Type == PickerType.LocalData)
            {
                // For local data it drops everything up to and including the first separator, so
                // "C:\Docs\a" becomes "Docs\a". A path without a separator gives start index 0 and
                // stays unchanged.
                int startIndex = cloudEntry.ParentPath.IndexOf(Path.DirectorySeparatorChar) + 1;
                cloudEntry.ParentPath = cloudEntry.ParentPath.Substring(startIndex);
            }
            else if (Entry.Entry.Id != Utils.CLSID_MY_COMPUTER)
            {
                if (!string.IsNullOrEmpty(cloudEntry.ParentPath) && Picker.Type != PickerType.Box && cloudEntry.Entry.Parent.Entry != null)
                {
                    // Removes this folder's full path from the parent's path and adds a trailing
                    // separator, then trims leading ones. With this folder at "\Root" and a parent
                    // at "\Root\Sub", the result is "\Sub\", which becomes "Sub\". A parent equal
                    // to this folder gives an empty path.
                    cloudEntry.ParentPath = (cloudEntry.Entry.Parent.FullPath == PickerFolder.FullPath) ? string.Empty : cloudEntry.Entry.Parent.FullPath.Remove(0, PickerFolder.FullPath.Length) + Path.DirectorySeparatorChar;
                    cloudEntry.ParentPath = cloudEntry.ParentPath.TrimStart(Path.DirectorySeparatorChar);
                }
            }
        }

        public IPickerFolder PickerFolder
        {
            get
            {
                return _pickerFolder;
            }
        }

        /// <summary>
        /// Assigning a different collection raises "Entries" so views rebind to it. Assigning the
        /// same instance raises nothing.
        /// </summary>
        public override UIObjects Entries
        {
            get { return _entries; }
            set
            {
                if (_entries != value)
                {
                    _entries = value;
                    Notify("Entries");
                }
            }
        }

        public bool IsListed
        {
            get { return _isListed; }
            private set
            {
                if (_isListed != value)
                {
                    _isListed = value;
                    Notify("IsListed");
                }
            }
        }

        public override Task Rename(IntPtr owner, string newFileName)
        {
            if (_pickerFolder.SupportRename)
            {
                return Task.Factory.StartNewTCS(tcs =>
                {
                    // On success the renamed picker folder replaces the wrapped one and OnLoad
                    // refreshes every display property from it. On failure or cancellation OnLoad
                    // restores the display from the unchanged folder. A rename the user chose to
                    // ignore counts as cancelled, not failed.
                    _pickerFolder.Rename(owner, newFileName).ContinueWithTCSTaskInContext(tcs, new Action<Task<IPickerEntry>>((task) =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                _pickerFolder = task.Result as IPickerFolder;
                                OnLoad();
                                tcs.SetResult();
                                break;
                            case TaskStatus.Faulted:
                                OnLoad();
                                if (task.Exception.InnerException is CloudOperationIgnoredByUserException)
                                    tcs.SetCanceled();
                                else
                                    tcs.SetException(task.Exception.InnerException);
                                break;
                            case TaskStatus.Canceled:
                                OnLoad();
                                tcs.SetCanceled();
                                break;
                        }
                    }));
                });
            }
            // When renaming is not supported, a completed task is returned and nothing is renamed.
            return Task.Factory.CompletedTask();
        }

        public override Task Delete()
        {
            if (_pickerFolder.SupportDelete)
                return _pickerFolder.Delete();
            // Unsupported operations come back as faulted tasks rather than thrown exceptions, so
            // callers see them only by awaiting or checking the task.
            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            if (_pickerFolder.SupportDelete)
                return _pickerFolder.MoveToRecycleBin(owner);
            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task Move(WpfCloudFolder folder)
        {
            if (_pickerFolder.SupportMove)
                return _pickerFolder.Move(folder.PickerFolder);
            return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }

        public Task<WpfCloudFolder> CreateFolder(string folderName)
        {
            if (_pickerFolder.SupportCreateFolder)
            {
                // The new folder is built with the loading constructor, added to Entries, and
                // returned through the task.
                return Task<WpfCloudFolder>.Factory.StartNewTCS(tcs => _pickerFolder.CreateFolder(folderName).ContinueWithTCSTaskInContext(tcs, new Action<Task<IPickerFolder>>(task =>
                {
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            var folder = new WpfCloudFolder(task.Result);
                            // If the last entry already has the new folder's name, it is removed
                            // first, so the folder does not appear twice.
                            if (_entries.Count > 0 && _entries[_entries.Count - 1].Name == folder.Entry.Name)
                            {
                                _entries.RemoveAt(_entries.Count - 1);
                            }
                            _entries.Add(folder);
                            Entries = _entries;
                            WpfDataManager.Instance.UpdateEntry(this);
                            tcs.TrySetResult(folder);
                            break;
                        case TaskStatus.Faulted:
                            try
                            {
                                // Handle throws again only when some inner exception is not
                                // CloudOperationIgnoredByUserException. Those exceptions fault the
                                // task, and if every inner exception was ignored by the user, the
                                // task is cancelled instead.
                                task.Exception.Handle(x => x is CloudOperationIgnoredByUserException);
                            }
                            catch (AggregateException e)
                            {
                                tcs.TrySetException(e.InnerExceptions);
                                break;
                            }
                            tcs.TrySetCanceled();
                            break;
                        case TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                    }
                })));
            }
            return Task<WpfCloudFolder>.Factory.FaultedTask(new CloudCreateFolderNotSupportException());
        }

        /// <summary>
        /// Copies the wrapped folder's state into the bindable properties and ends by refreshing
        /// the icon. It runs from LoadAsync and after each Rename outcome.
        /// </summary>
        void OnLoad()
        {
            //Initialize from cloud contents
            _picker = _pickerFolder.Picker;
            _entry = _pickerFolder;

            //Sets the display name and the id
            Name = _pickerFolder.DisplayName;

            Type = _pickerFolder.TypeName;
            // A default DateTime stands for no date and is shown as null.
            Time = (_pickerFolder.ModifiedDate == default(DateTime)) ? default(DateTime?) : _pickerFolder.ModifiedDate;
            DateCreated = (_pickerFolder.CreateDate == default(DateTime)) ? default(DateTime?) : _pickerFolder.CreateDate;
            DateTaken = null;
            SortGroup = _pickerFolder.SortGroup;
            
            FileAttributes = CloudStoragePicker.PickerEntryExtension.GetFileAttributes(_entry);
            Attributes = FileAttributes.HasValue ? FileAttributesExtension.ToAbbreviations(FileAttributes.Value) : string.Empty;

            HasDriveQuota = _pickerFolder.HasQuota;
            // The quota refresh starts here but finishes later, so the quota values may still be
            // stale when OnLoad returns.
            if (HasDriveQuota)
            {
                RefreshDriveQuota();
            }

            // Virtual frequent and shared-files folders are flagged as not modified, and only
            // virtual frequent folders show their location.
            IsNotModifiedFile = _pickerFolder is VirtualFrequentPickerFolder || _pickerFolder is VirtualSharedFilesFolder;
            IsShowLocation = _pickerFolder is VirtualFrequentPickerFolder;
            Location = _pickerFolder is FrequentPickerFolder ? (_pickerFolder as FrequentPickerFolder).Location : string.Empty;

            if (_pickerFolder.Picker == null)
                this.ServiceName = _pickerFolder.Name;
            else
            {
                if (string.IsNullOrEmpty(_pickerFolder.Picker.ShortDesc))
                {
                    // When the picker has no short description, the service name comes from the
                    // root known folder. Reading Result blocks until that lookup finishes, and if
                    // it returns null the previous ServiceName stays.
                    ICloudFolder cloudFolder = _pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Root).Result;
                    if (cloudFolder != null)
                    {
                        this.ServiceName = cloudFolder.Name;
                    }
                }
                else
                {
                    this.ServiceName = _pickerFolder.Picker.ShortDesc;
                }
            }
            InvalidateIcon();
        }

        public bool HasDriveQuota
        {
            get { return _hasDriveQuota; }
            set
            {
                if (_hasDriveQuota != value)
                {
                    _hasDriveQuota = value;
                    Notify("HasDriveQuota");
                }
            }
        }

        public long FreeDriveQuota
        {
            get { return _freeDriveQuota; }
            set
            {
                if (_freeDriveQuota != value)
                {
                    _freeDriveQuota = value;
                    Notify("FreeDriveQuota");
                }
            }
        }

        public long TotalDriveQuota
        {
            get { return _totalDriveQuota; }
            set
            {
                if (_totalDriveQuota != value)
                {
                    _totalDriveQuota = value;
                    Notify("TotalDriveQuota");
                }
            }
        }

        public int FreeDriveQuotaPercent
        {
            get { return _freeDriveQuotaPercent; }
            set
            {
                if (_freeDriveQuotaPercent != value)
                {
                    _freeDriveQuotaPercent = value;
                    Notify("FreeDriveQuotaPercent");
                }
            }
        }

        public bool IsNotModifiedFile
        {
            get { return _isNotModifiedFile; }
            set
            {
                if (_isNotModifiedFile != value)
                {
                    _isNotModifiedFile = value;
                    Notify("IsNotModifiedFile");
                }
            }
        }

        public bool IsShowLocation
        {
            get { return _IsShowLocation; }
            set
            {
                if (_IsShowLocation != value)
                {
                    _IsShowLocation = value;
                    Notify("IsShowLocation");
                }
            }
        }

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
            set
            {
                if (_serviceName != value)
                {
                    _serviceName = value;
                    Notify("ServiceName");
                }
            }
        }

        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (_location != value)
                {
                    _location = value;
                    Notify("Location");
                }
            }
        }

        public bool IsSearchFolder
        {
            get { return _isSearchFolder; }
            set
            {
                if (_isSearchFolder != value)
                {
                    _isSearchFolder = value;
                    Notify("IsSearchFolder");
                }
            }
        }

        /// <summary>
        /// SearchName, BeforeParseSearchText, SearchOptions and ListEntries store their values
        /// without raising Notify, so bound views do not see changes to them.
        /// </summary>
        public string SearchName
        {
            get
            {
                return _searchName;
            }
            set
            {
                if (_searchName != value)
                {
                    _searchName = value;
                }
            }
        }

        public string BeforeParseSearchText
        {
            get
            {
                return _beforeParseSearchText;
            }
            set
            {
                if (_beforeParseSearchText != value)
                {
                    _beforeParseSearchText = value;
                }
            }
        }

        public SearchOptions SearchOptions
        {
            get
            {
                return _searchOptions;
            }
            set
            {
                _searchOptions = value;
            }
        }

        public UIObjects ListEntries
        {
            get
            {
                return _listEntries;
            }
            set
            {
                if (_listEntries != value)
                {
                    _listEntries = value;
                }
            }
        }

        /// <summary>
        /// Folders always show in the tree view.
        /// </summary>
        public override bool IsShowOnTreeView
        {
            get
            {
                return true;
            }
        }



        /// <summary>
        /// Removes from Entries every entry whose underlying ID matches an item in the download
        /// list. Duplicates with the same ID are all removed, and an empty list only triggers the
        /// data manager update.
        /// </summary>
        public void ClearDeletedEntry(DownloadList downloadList)
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                var item = downloadList[i];
                // The matches are copied with ToList before any removal, so Entries is not changed
                // while it is being enumerated.
                var items = _entries.Where(entry =>
                {
                    var wpfEntry = entry as WpfCloudEntry;
                    return wpfEntry != null && wpfEntry.Entry.Entry.Id == item.entry.Id;
                }).ToList();
                foreach (var wpfEntry in items)
                {
                    this.Entries.Remove(wpfEntry);
                }
            }
            WpfDataManager.Instance.UpdateEntry(this);
        }

        /// <summary>
        /// Refills the existing Entries instance instead of replacing it, so bindings to that
        /// collection stay attached and no "Entries" notification is raised.
        /// </summary>
        public void UpdateEntries(UIObjects uIObjects)
        {
            Entries.Clear();
            foreach (var entry in uIObjects)
            {
                Entries.Add(entry);
            }
        }

        /// <summary>
        /// Fetches quota in the background. Failures are ignored and leave the previous quota
        /// values in place.
        /// </summary>
        void RefreshDriveQuota()
        {
            _pickerFolder.GetQuota().IgnoreExceptions().ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    FreeDriveQuota = _pickerFolder.QuotaFree;
                    // A missing total is treated as long.MaxValue, so the computed percentage
                    // rounds toward 0 and is then raised to 1 by the rounding guard.
                    TotalDriveQuota = _pickerFolder.QuotaTotal.HasValue ? _pickerFolder.QuotaTotal.Value : long.MaxValue;
                    // Computes the share of the total that is not free. Free 25 of total 100 gives
                    // (1 - 0.25) * 100 = 75. Free 999 of 1000 rounds to 0, but because free
                    // differs from total it is raised to 1. Only free equal to total stays at 0.
                    FreeDriveQuotaPercent = (int)Math.Round((1 - (double)FreeDriveQuota / (double)TotalDriveQuota) * 100, 0);

                    //to avoid rounding
                    if (FreeDriveQuotaPercent == 0 && FreeDriveQuota != TotalDriveQuota)
                        FreeDriveQuotaPercent++;
                }
            });
        }
    }
}
