/*
 * Wraps a folder from the cloud storage picker layer as a bindable WPF item for the tree view and
 * file list, and turns its child picker entries into WpfCloudFile and WpfCloudFolder wrappers. The
 * public constructors start loading at once, and OnLoad then copies the folder's display fields,
 * service name and drive quota into notifying properties. ListAsync and SearchAsync get the
 * children from the picker folder, convert them on the default scheduler, and merge them into the
 * shared Entries and ListEntries collections inside the captured context. The shared-with-me root
 * with all services selected instead starts one task per logged-in service and merges each result
 * as it finishes. Rename, delete, move and folder creation go to the picker folder only when it
 * reports support; rename otherwise does nothing and the others return faulted tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CloudStoragePicker;
using PickerEntry = CloudStoragePicker.PickerEntry;
using CloudStorageService;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace CloudStoragePickerPaneUI.WPFUI.Model
{
    /// <summary>
    /// This element is the entry element for cloud storage, its child element can be WpfCloudFolder
    /// or WpfCloudFile. Normally it can be a display at the tree view or folder list view
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFolder : WpfCloudEntry, ICloudPageFolder<WpfCloudFolder>
    {
        #region Private/Internal
        
        /// <summary>
        /// The underlying picker folder that every operation forwards to; Rename replaces it with
        /// the folder object the rename returns, and OnLoad re-reads all display fields from it.
        /// </summary>
        private IPickerFolder _pickerFolder;
        /// <summary>
        /// Children shown for this folder in the tree and in search results; searches and
        /// SearchCurrentFolder rewrite it, while the list-view collection keeps the plain directory
        /// listing that filtering reads from.
        /// </summary>
        private UIObjects _entries = new UIObjects();
        /// <summary>
        /// Drive quota state, filled in by RefreshDriveQuota from a background task that OnLoad
        /// starts, so it can arrive after the other display fields.
        /// </summary>
        private bool _hasDriveQuota;
        private long _freeDriveQuota;
        private long _totalDriveQuota;
        private int _freeDriveQuotaPercent;
        /// <summary>
        /// Becomes true once a listing of this folder has been merged, and goes back to false only
        /// through Shared2MeRootSelectChange.
        /// </summary>
        private bool _isListed;
        private bool _isNotModifiedFile;
        private bool _IsShowLocation;
        private string _serviceName;
        private string _location;
        private bool _isSearchFolder;
        private bool _isShared2MeRootFolder;
        /// <summary>
        /// Raw loading flag of the shared-with-me root; the public property reports it only while
        /// the folder really is that root.
        /// </summary>
        private bool _isShared2MeRootFolderLoading;
        /// <summary>
        /// Set by Shared2MeRootSelectChange; together with the select-all flag below it decides
        /// whether a listing that finishes may clear the loading flag, and that listing resets it
        /// to false.
        /// </summary>
        private bool _shared2MeRootFolderSelectChange;
        private bool _shared2MeRootFolderSelectAll;
        // search Text
        private string _searchName;
        // backup for search Text
        private string _beforeParseSearchText;
        // backup for search options
        private SearchOptions _searchOptions;

        //file list view current directory entries
        private UIObjects _listEntries = new UIObjects();

        #endregion

        #region constructor

        /// <summary>
        /// Constructor used to add "create new folder" item
        /// </summary>
        /// <param name="folderName"></param>
        internal WpfCloudFolder(string folderName)
        {
            // Placeholder item: it has no picker folder and no loaded state, so it only carries a
            // name, a folder sort group and the system folder icon.
            IsListed = false;
            Name = folderName;
            SortGroup = SortGroup.Folder;
            // The native icon handle is released as soon as the bitmap source has been built from
            // it, so each placeholder does not keep a shell icon handle open.
            IntPtr tempIcon = FileIcon.GetFolderIcon();
            Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(tempIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DestroyIcon(tempIcon);
        }

        /// <summary>
        /// Constructor used to add "recently generated files & shortcut files" item
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="iconImages">Icon</param>
        internal WpfCloudFolder(string folderName, IconImages iconImages, ViewPropertyName viewPropertyName, string createInfo)
        {
            // Fake entries carry their creation info instead of a picker folder, and all three
            // dates are cleared so that date columns stay empty for them.
            IsFake = true;
            CreateInfo = createInfo;
            IsListed = false;
            Name = folderName;
            SortGroup = SortGroup.Folder;
            this.Time = null;
            this.DateCreated = null;
            this.DateTaken = null;
            GenerateNewEntryIcon(iconImages, viewPropertyName, false);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pickerFolder">e:IPickerFolder </param>
        /// <param name="cancellationToken">cancellationToken</param>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken = default(CancellationToken)) : base(pickerFolder)
        {
            // The fields have to be set before LoadAsync runs, because OnLoad reads _pickerFolder.
            // Loading starts during construction, so every child folder that ListAsync or
            // SearchAsync wraps through this constructor begins its own load at once.
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _entry = _pickerFolder;
            _picker = _pickerFolder.Picker;
            this.Name = _pickerFolder.Name;
            LoadAsync(false);
        }

        /// <summary>
        /// Constructor used to generate "frequently used" folders.
        /// Normally the load is not necessary executed.
        /// </summary>
        /// <param name="pickerFolder">e:IPickerFolder </param>
        /// <param name="cancellationToken">cancellationToken</param>
        /// <param name="needToLoad">flag to load folder</param>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken, bool needToLoad)
        {
            // Unlike the other public constructor, this one does not pass the picker folder to the
            // base constructor; it only sets the fields it needs.
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _entry = _pickerFolder;
            _picker = _pickerFolder.Picker;
            this.Name = _pickerFolder.Name;
            // Precondition: pickerFolder must be a FrequentPickerFolder. Otherwise the as-cast
            // yields null and reading Location throws a NullReferenceException.
            this.Location = (_pickerFolder as CloudStoragePicker.PickerEntry.FrequentPickerFolder).Location;
            // ListAsync passes needToLoad as "the entry has an underlying entry", so
            // frequent-folder items without one are shown without being loaded.
            if (needToLoad)
            {
                LoadAsync(false);
            }
        }

        #endregion


        /// <summary>
        /// Query IPickerFolder is same with local WpfCloudFolder
        /// </summary>
        /// <param name="folder">WpfCloudFolder</param>
        /// <returns>ture if ids are same.</returns>
        public bool IsSameFolder(WpfCloudFolder folder)
        {
            // Any exception from either side, for example a null folder or a null ID, is turned
            // into false rather than passed to the caller.
            try
            {
                string a = GetPureFolderId();
                string b = folder.GetPureFolderId();
                // string.Equals without options compares ordinally and case-sensitively, so IDs
                // that differ only in case count as different folders.
                return a.Equals(b);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the text after the first '&lt;' in ID when there is one. For example "abc&lt;def"
        /// gives "def". If that suffix is Utils.CLDID_SHAREDITEM or Utils.CLDID_SHARED2MEFOLDER,
        /// the whole ID including the prefix is kept, and an ID without '&lt;' is returned
        /// unchanged. A null ID throws here, which IsSameFolder turns into false.
        /// </summary>
        private string GetPureFolderId()
        {
            int nIndex = this.ID.IndexOf('<');
            if (-1 != nIndex)
            {
                string flag = this.ID.Substring(nIndex + 1);
                if (!flag.Equals(Utils.CLDID_SHAREDITEM) && !flag.Equals(Utils.CLDID_SHARED2MEFOLDER))
                {
                    return flag;
                }
            }
            return this.ID;
        }

        /// <summary>
        /// With refresh set, or while the picker folder is not yet loaded, it calls Load and, after
        /// a successful load, calls itself again with refresh false. That second call runs OnLoad
        /// once Loaded reports true. A faulted or canceled load leaves the display fields as they
        /// were and reports nothing to the caller.
        /// </summary>
        public void LoadAsync(bool refresh)
        {
            if (refresh || (!_pickerFolder.Loaded))
            {
                _pickerFolder.Load().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        LoadAsync(false);
                    }
                    if (task.Status == TaskStatus.Faulted)
                    {
                        Exception e = task.Exception.InnerException;
                    }
                });
            }
            else
            {
                OnLoad();
            }
        }

        public bool SupportNewFolder
        {
            // Folder creation is offered only when the picker allows it, the picker folder
            // supports creating folders, and this folder is not a search-result folder.
            get
            {
                // Creating folders is not supported for this service.
                if (this.Picker.PickerCreatorId == 21)
                {
                    return false;
                }
                // A search-result folder never offers "new folder", even when its picker folder
                // supports creating folders.
                if ((this._entry as IPickerFolder).SupportCreateFolder && !this.IsSearchFolder)
                {
                    return true;
                }
                return false;
            }
        }

        #region Feature Override

        //
        // Summary:
        //     Supports Move
        public override bool SupportMove
        {
            get
            {
                // _entry points at the picker folder once a public constructor or OnLoad has run,
                // so this reflects the picker folder's own move support.
                return _entry.SupportMove;
            }
        }

        //
        // Summary:
        //     Supports Copy
        public override bool SupportCopy
        {
            get
            {
                return _entry.SupportCopy;
            }
        }

        #endregion
        
        /// <summary>
        /// Shared2Me help function to set virtual node information
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pickerEntry"></param>
        private void SetShared2MeItemProperties(WpfCloudEntry item, IPickerEntry pickerEntry)
        {
            // When only one picker exists for this creator ID, its short description names the
            // service. When there are several, for example two accounts of the same service, the
            // account nickname is shown instead so the items can be told apart.
            var pickers = PickerManager.Instance.GetPickers(pickerEntry.Picker.PickerCreatorId);
            item.CloudServiceName = (pickers.Length == 1 ? pickerEntry.Picker.ShortDesc : pickerEntry.Picker.AuthNickName);
            // Precondition: this folder's picker folder must be the shared-with-me virtual root.
            // Every call site in this class checks that first, or sits inside a branch that has
            // already checked it.
            item.CloudServiceSmallIcon = (_pickerFolder as PickerEntry.VirtualShared2MeRootFolder).GetCloudServiceSmallIcon((PickerId)pickerEntry.Picker.PickerCreatorId);
        }

        /// <summary>
        /// Pickers are lazy loaded.
        /// This funtion is called by both UI(when displaying extensions)
        /// and backgroup loading panel(this is used for to imporve performance) 
        /// </summary>
        public Task ListAsync(IntPtr owner, CancellationToken cancellationToken, bool loadDateTaken = true, bool refresh = false)
        {
            // The returned task completes through tcs. That happens either when the first merge
            // sets a result, or when a failed or canceled listing is handed over to it;
            // cancellation requested on cancellationToken ends it as canceled.
            return TaskFactoryExtension.StartNewTCS(
                Task.Factory, tcs =>
                {
                    bool isEnumVirtualization = false;
                    Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken> asyncListDelegate = null;

                    // Code inside the task body may run without a synchronization context; a plain
                    // one is installed so that SynchronizationContextDispatcher and the in-context
                    // continuations have a context to capture.
                    if (SynchronizationContext.Current == null)
                    {
                        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                    }

                    // Only under UIFeature.Win7Feature, and only for cloud pickers, is an
                    // incremental callback built; in every other case asyncListDelegate stays null
                    // and results arrive only through the final listing.
                    if (UIFeature.Win7Feature)
                    {
                        if (this.Picker.Type == CloudStoragePicker.PickerType.CloudPicker)
                        {
                            // Callback that the picker folder invokes with batches of child
                            // entries while listing; it is dispatched through the captured
                            // context, and each call resolves the local completion source with its
                            // batch.
                            asyncListDelegate = SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken>((pickerEntries, tcsLocal, cancellationTokeLocal) =>
                            {
                                // The first batch clears both collections once and sets
                                // isEnumVirtualization. That flag later stops the final listing
                                // result from being added a second time.
                                if (!isEnumVirtualization)
                                {
                                    this.Entries.Clear();
                                    this.ListEntries.Clear();
                                    isEnumVirtualization = true;
                                }
                                // Once the picker folder reports that all child entries are fully
                                // loaded, further batches are not converted; the local completion
                                // source is still resolved so that the listing can go on.
                                if (!(this._pickerFolder as PickerEntry.BasePickerFolder).IsChildEntriesFullLoaded())
                                {
                                    foreach (var pic in pickerEntries)
                                    {
                                        if (pic is IPickerFile)
                                        {
                                            // Entries and ListEntries each get their own wrapper
                                            // for the same picker entry, so each folder wrapper
                                            // built here starts its own load.
                                            this.Entries.Add(new WpfCloudFile(pic as IPickerFile, cancellationToken, loadDateTaken));
                                            this.ListEntries.Add(new WpfCloudFile(pic as IPickerFile, cancellationToken, loadDateTaken));
                                        }
                                        else if (pic is IPickerFolder)
                                        {
                                            this.Entries.Add(new WpfCloudFolder(pic as IPickerFolder, cancellationToken));
                                            this.ListEntries.Add(new WpfCloudFolder(pic as IPickerFolder, cancellationToken));
                                        }
                                    }
                                }
                                tcsLocal.TrySetResult(pickerEntries);
                            });
                        }
                    }

                    //Specific processing when the current node is under the shared virtual root node.
                    if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder &&
                        !string.IsNullOrEmpty((this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).SelectedCloudServiceId) &&
                        (this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).SelectedCloudServiceId.Equals(Utils.ID_ALLCLOUDSERVICES))
                    {
                        // Shared-with-me root with all services selected: each logged-in service
                        // is listed separately and merged as it finishes, instead of one listing
                        // of the root.
                        IsShared2MeRootFolderLoading = true;
                        // The number of logged-in services sets how many per-service tasks are
                        // started; the index runs from 0 to nLogin - 1.
                        int nLogin = (this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).GetLoginCloudServiceCount();
                        List<Task<IPickerEntry[]>> tasks = new List<Task<IPickerEntry[]>>();
                        // firstTask, guarded by its lock, lets only the first merged result clear
                        // Entries and ListEntries, so results from services that finish later are
                        // appended rather than wiping earlier ones.
                        bool firstTask = true;
                        object _firstTaskLock = new object();
                        //All clud service nodes asynchronous loading.
                        for (int index = 0; index < nLogin; ++index)
                        {
                            // Each service is listed by its index; refresh and the caller's token
                            // are passed through, but the incremental callback is not.
                            var task = (this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).ListCloudSharedFolderByIndex(owner, index, refresh, cancellationToken);
                            tasks.Add(task);
                            task.ContinueWith((task2) =>
                                {
                                    // Conversion to WPF wrappers runs on the default scheduler,
                                    // away from the captured context; only the merge below touches
                                    // the shared collections.
                                    if (task2.Status == TaskStatus.RanToCompletion)
                                    {
                                        UIObjects cloudEntriesLocal = new UIObjects();
                                        foreach (var t in task2.Result)
                                        {
                                            if (t is IPickerFile)
                                            {
                                                var wpfCloudFile = new WpfCloudFile(t as IPickerFile, cancellationToken, loadDateTaken);
                                                SetShared2MeItemProperties(wpfCloudFile, t);
                                                cloudEntriesLocal.Add(wpfCloudFile);
                                            }
                                            else if (t is IPickerFolder)
                                            {
                                                var wpfCloudFolder = new WpfCloudFolder(t as IPickerFolder, cancellationToken);
                                                SetShared2MeItemProperties(wpfCloudFolder, t);
                                                cloudEntriesLocal.Add(wpfCloudFolder);
                                            }
                                        }
                                        return cloudEntriesLocal;
                                    }
                                    // A faulted or canceled service listing is handed to tcs, and
                                    // null is returned so that the merge step adds nothing for
                                    // that service.
                                    task2.TransferToTCS(tcs);
                                    return null;


                                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, (cloudEntries) =>
                                {
                                    // Once cancellation has been requested, each per-service merge
                                    // marks tcs canceled and adds nothing, even when its service
                                    // returned results.
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        tcs.TrySetCanceled();
                                        return;
                                    }
                                    // IsListed is set even when this service's result is null,
                                    // that is, when its listing failed.
                                    this.IsListed = true;
                                    if (cloudEntries.Result != null)
                                    {
                                        // In this branch the flag stays false, because
                                        // asyncListDelegate is not handed to the per-service
                                        // listings.
                                        if (!isEnumVirtualization)
                                        {
                                            lock (_firstTaskLock)
                                            {
                                                if (firstTask)
                                                {
                                                    this.Entries.Clear();
                                                    this.ListEntries.Clear();
                                                    firstTask = false;
                                                }
                                            }
                                            foreach (var item in cloudEntries.Result)
                                            {
                                                this.Entries.Add(item);
                                                this.ListEntries.Add(item);
                                            }
                                        }
                                        // The first service to merge completes tcs. Later
                                        // TrySetResult calls do nothing, but those services'
                                        // entries are still appended, so the view keeps filling
                                        // after the caller's await has returned.
                                        tcs.TrySetResult();
                                    }

                                    // The data manager is notified after every service's merge,
                                    // not only after the last one.
                                    WpfDataManager.Instance.UpdateEntry(this);

                                });

                        }

                        // Runs once all per-service tasks have finished, whatever their outcome.
                        Task.Factory.ContinueWhenAllTCSTask(tasks.ToArray(), tcs, _ =>
                        {

                            // Loading is cleared when no selection change is pending, or when the
                            // pending change selected all services again. Example: after
                            // Shared2MeRootSelectChange(false), this listing leaves the flag as
                            // Shared2MeRootSelectChange set it.
                            if (!_shared2MeRootFolderSelectChange || _shared2MeRootFolderSelectAll)
                            {
                                IsShared2MeRootFolderLoading = false;
                                _shared2MeRootFolderSelectChange = false;
                            }
                        });
                        // Ends the body here, so the single listing below is not also started for
                        // the all-services root.
                        return;
                    }

                    //Specific processing when opened file dialog or saved file dialog
                    if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder)
                    {
                        // Shared-with-me root with a single service, or none, selected: the flag
                        // marks loading for the single listing below.
                        IsShared2MeRootFolderLoading = true;
                    }

                    // asyncListDelegate may be null here, in which case the picker folder returns
                    // all entries only through the completed task.
                    _pickerFolder.List(owner, asyncListDelegate, cancellationToken, refresh)
                                 .ContinueWith(task =>
                                 {
                                     if (task.Status == TaskStatus.RanToCompletion)
                                     {
                                         UIObjects cloudEntriesLocal = new UIObjects();
                                         foreach (var t in task.Result)
                                         {
                                             if (t is IPickerFile)
                                             {
                                                 var wpfCloudFile = new WpfCloudFile(t as IPickerFile, cancellationToken, loadDateTaken);
                                                 //Shared2Me root processing
                                                 if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder)
                                                 {
                                                     SetShared2MeItemProperties(wpfCloudFile, t);
                                                 }
                                                 cloudEntriesLocal.Add(wpfCloudFile);
                                             }
                                             else if (t is IPickerFolder)
                                             {
                                                 WpfCloudFolder pickleFolder;
                                                 // Children of the frequent-folders root are loaded
                                                 // only when their picker entry has an underlying
                                                 // entry.
                                                 if (this._pickerFolder is PickerEntry.VirtualFrequentPickerFolder)
                                                 {
                                                     pickleFolder = new WpfCloudFolder(t as IPickerFolder, cancellationToken, t.Entry != null);
                                                 }
                                                 else
                                                 {
                                                     pickleFolder = new WpfCloudFolder(t as IPickerFolder, cancellationToken);
                                                 }
                                                 //Shared2Me root processing
                                                 if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder)
                                                 {
                                                     SetShared2MeItemProperties(pickleFolder, t);
                                                 }
                                                 cloudEntriesLocal.Add(pickleFolder);
                                             }
                                         }
                                         return cloudEntriesLocal;
                                     }
                                     // Any other outcome is handed to tcs, and null tells the
                                     // merge step to leave the collections alone.
                                     task.TransferToTCS(tcs);
                                     return null;

                                 }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, (cloudEntries) =>
                                     {
                                         // With cancellation requested, tcs is canceled and the
                                         // collections, IsListed and the data manager are left
                                         // unchanged.
                                         if (cancellationToken.IsCancellationRequested)
                                         {
                                             tcs.TrySetCanceled();
                                         }
                                         else
                                         {
                                             this.IsListed = true;
                                             if (cloudEntries.Result != null)
                                             {
                                                 // When the incremental callback has already filled
                                                 // the collections, the final array is not added
                                                 // again; tcs is still completed.
                                                 if (!isEnumVirtualization)
                                                 {
                                                     this.Entries.Clear();
                                                     // Assigning a new collection makes the Entries
                                                     // setter raise its notification. ListEntries is
                                                     // refilled with the same item instances, so both
                                                     // views share the wrappers.
                                                     this.Entries = cloudEntries.Result;
                                                     this.ListEntries.Clear();
                                                     //Copy this.Entires to this.ListEntries
                                                     foreach (var item in cloudEntries.Result)
                                                     {
                                                         this.ListEntries.Add(item);
                                                     }
                                                 }
                                                 tcs.SetResult();
                                             }
                                             WpfDataManager.Instance.UpdateEntry(this);
                                         }

                                         // Only the shared-with-me root clears its loading flag
                                         // here, and only when no selection change is pending or
                                         // the pending change was not select-all.
                                         if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder)
                                         {
                                             if (!_shared2MeRootFolderSelectChange || !_shared2MeRootFolderSelectAll)
                                             {
                                                 IsShared2MeRootFolderLoading = false;
                                                 _shared2MeRootFolderSelectChange = false;
                                             }
                                         }
                                     });
                });
        }

        //This function is mainly for
        //1) the current cloud service search
        //2) cache the current search options into the current node search parameters
        public Task SearchAsync(string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            // Entries is replaced by the search results, while ListEntries keeps the directory
            // listing unless the all-services branch runs. The returned task completes through
            // tcs.
            return TaskFactoryExtension.StartNewTCS(
                Task.Factory, tcs =>
                {
                    bool isEnumVirtualization = false;
                    Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken> asyncSearchDelegate = null;

                    // The current view empties as soon as the search starts, before any result
                    // arrives.
                    this.Entries.Clear();

                    if (UIFeature.Win7Feature)
                    {
                        // Incremental search callback: isSearchDone marks the final call, which
                        // adds nothing; earlier calls add their batch to Entries unless
                        // cancellation has been requested.
                        asyncSearchDelegate = SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken>((pickerEntries, tcsLocal, isSearchDone, cancellationTokenInternal) =>
                        {
                            if (!isEnumVirtualization)
                            {
                                this.Entries.Clear();
                                isEnumVirtualization = true;
                            }
                            if (!isSearchDone)
                            {
                                // A token that cannot be canceled always passes this check; a
                                // token that can be canceled passes only until cancellation is
                                // requested.
                                if (cancellationTokenInternal.CanBeCanceled == false || cancellationTokenInternal.IsCancellationRequested == false)
                                {
                                    foreach (var pic in pickerEntries)
                                    {
                                        if (pic is IPickerFile)
                                        {
                                            WpfCloudFile wpfCF = null;
                                            try
                                            {
                                                // An entry whose path is too long throws
                                                // PathTooLongException while it is wrapped; the
                                                // catch below swallows it, so the entry is left out
                                                // of the results.
                                                wpfCF = new WpfCloudFile(pic as IPickerFile, cancellationToken, true);
                                            }
                                            catch (System.IO.PathTooLongException)
                                            {
                                                //the file path is too long, skip it
                                                //(there is no any pre-trusted way to check it in .net 3.5, in .net4 there is a property to set up
                                                //to accept the long file path)
                                            }
                                            if (wpfCF != null)
                                            {
                                                // Each result's parent path is shortened for display
                                                // relative to this folder; see SearchEntryPath.
                                                SearchEntryPath(wpfCF);
                                                //Specific processing when the current node is under the shared virtual root node.
                                                if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder)
                                                {
                                                    SetShared2MeItemProperties(wpfCF, pic);
                                                }
                                                this.Entries.Add(wpfCF);
                                            }
                                        }
                                        else if (pic is IPickerFolder)
                                        {
                                            WpfCloudFolder wpfCFolder = new WpfCloudFolder(pic as IPickerFolder, cancellationToken);
                                            SearchEntryPath(wpfCFolder);
                                            //Specific processing when the current node is under the shared virtual root node.
                                            if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder)
                                            {
                                                SetShared2MeItemProperties(wpfCFolder, pic);
                                            }
                                            this.Entries.Add(wpfCFolder);
                                        }
                                    }
                                }
                            }
                            // The local completion source is resolved on every call, including the
                            // final and the canceled ones, so the picker folder's search can go
                            // on.
                            tcsLocal.TrySetResult(pickerEntries);
                        });
                    }

                    //Specific processing when the current node is under the shared virtual root node.
                    if (this._pickerFolder is PickerEntry.VirtualShared2MeRootFolder &&
                        !string.IsNullOrEmpty((this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).SelectedCloudServiceId) &&
                        (this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).SelectedCloudServiceId.Equals(Utils.ID_ALLCLOUDSERVICES))
                    {
                        // Shared-with-me root with all services selected: each logged-in service
                        // is searched separately and its results merged as they arrive.
                        IsShared2MeRootFolderLoading = true;
                        int nLogin = (this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).GetLoginCloudServiceCount();
                        List<Task<IPickerEntry[]>> tasks = new List<Task<IPickerEntry[]>>();
                        bool firstTask = true;
                        object _firstTaskLock = new object();
                        for (int index = 0; index < nLogin; ++index)
                        {
                            // The incremental callback is passed on here, so under Win7Feature
                            // entries are also streamed into Entries while each service searches.
                            var task = (this._pickerFolder as PickerEntry.VirtualShared2MeRootFolder).SearchCloudSharedFolderByIndex(
                                        index, searchName, searchOptions, asyncSearchDelegate, cancellationToken);
                            tasks.Add(task);
                            
                            task.ContinueWith((task2) =>
                                {
                                    if (task2.Status == TaskStatus.RanToCompletion)
                                    {
                                        UIObjects cloudEntriesLocal = new UIObjects();
                                        foreach (var t in task2.Result)
                                        {
                                            IPickerFolder pickerFolder;
                                            if (t is IPickerFile)
                                            {
                                                WpfCloudFile wpfCloudFile = null;
                                                try
                                                {
                                                    // A file already in Entries, for example streamed in
                                                    // earlier by the callback, is reused by ID instead
                                                    // of being wrapped again, so the same item is not
                                                    // added twice.
                                                    UIObject cf = this.Entries.ToList().Find(item =>
                                                        (item.ID == (t as IPickerFile).Id));
                                                    if (cf != null)
                                                    {
                                                        wpfCloudFile = cf as WpfCloudFile;
                                                    }
                                                    else
                                                    {
                                                        wpfCloudFile = new WpfCloudFile(t as IPickerFile, cancellationToken, true);
                                                    }
                                                }
                                                catch (System.IO.PathTooLongException)
                                                {
                                                    //the file path is too long, skip it
                                                    //(there is no any pre-trusted way to check it in .net 3.5, in .net4 there is a property to set up
                                                    //to accept the long file path)
                                                }
                                                if (wpfCloudFile != null)
                                                {
                                                    SearchEntryPath(wpfCloudFile);
                                                    SetShared2MeItemProperties(wpfCloudFile, t);
                                                    cloudEntriesLocal.Add(wpfCloudFile);
                                                }
                                            }
                                            else if ((pickerFolder = t as IPickerFolder) != null)
                                            {
                                                UIObject cFolder = this.Entries.ToList().Find(item =>
                                                    (item.ID == pickerFolder.Id));
                                                WpfCloudFolder wpfCloudFolder = (cFolder != null) ? (cFolder as WpfCloudFolder) : (new WpfCloudFolder(pickerFolder, cancellationToken));
                                                SetShared2MeItemProperties(wpfCloudFolder, t);
                                                SearchEntryPath(wpfCloudFolder);
                                                cloudEntriesLocal.Add(wpfCloudFolder);
                                            }
                                        }
                                        return cloudEntriesLocal;
                                    }
                                    // A failed or canceled service search only returns null; the
                                    // all-tasks continuation below turns those outcomes into tcs's
                                    // final state.
                                    return null;

                                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, (cloudEntries) =>
                                {
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        tcs.TrySetCanceled();
                                        return;
                                    }
                                    if (cloudEntries.Result != null)
                                    {
                                        // The first service result to merge clears the collections
                                        // once; without Win7Feature Entries is cleared too, since
                                        // the callback did not fill it.
                                        lock (_firstTaskLock)
                                        {
                                            if (firstTask)
                                            {
                                                // Under Win7Feature, Entries has already been filled
                                                // by the streaming callback, so merged results go
                                                // only into ListEntries; otherwise they go into
                                                // both.
                                                if (!UIFeature.Win7Feature)
                                                {
                                                    this.Entries.Clear();
                                                }
                                                this.ListEntries.Clear();
                                                firstTask = false;
                                            }
                                        }
                                        foreach (var item in cloudEntries.Result)
                                        {
                                            if (!UIFeature.Win7Feature)
                                            {
                                                this.Entries.Add(item);
                                            }
                                            this.ListEntries.Add(item);
                                        }
                                    }
                                });

                        }

                        // The final state is set only after every per-service search has finished:
                        // canceled comes before faulted, which comes before success.
                        Task.Factory.ContinueWhenAllTCSTask(tasks.ToArray(), tcs, _ =>
                        {
                            IsShared2MeRootFolderLoading = false;
                            // Example: with three services, one canceled and one faulted, tcs ends
                            // canceled. With only faults, the inner exceptions of the first
                            // faulted task are reported.
                            var cancelTasks = tasks.Where(x => x.Status == TaskStatus.Canceled).ToArray();
                            if (cancelTasks != null && cancelTasks.Length > 0)
                            {
                                tcs.TrySetCanceled();
                                return;
                            }
                            var faultTasks = tasks.Where(x => x.Status == TaskStatus.Faulted).ToArray();
                            if (faultTasks != null && faultTasks.Length > 0)
                            {
                                tcs.TrySetException(faultTasks[0].Exception.InnerExceptions);
                                return;
                            }
                            tcs.TrySetResult();
                        });
                        
                        return;
                    }

                    // Single-service search: one search of this picker folder, merged when it
                    // completes.
                    this._pickerFolder.SearchFiles(searchName, searchOptions, asyncSearchDelegate, cancellationToken)
                                 .ContinueWith(task =>
                                 {
                                     if (task.Status == TaskStatus.RanToCompletion)
                                     {
                                         UIObjects cloudEntriesLocal = new UIObjects();
                                         foreach (var t in task.Result)
                                         {
                                             if (t is IPickerFile)
                                             {
                                                 WpfCloudFile wpfCloudFile = null;
                                                 try
                                                 {
                                                    // Files already present in Entries are reused by ID;
                                                    // folders, below, are always wrapped again.
                                                    UIObject cf = this.Entries.ToList().Find(item =>
                                                        (item.ID == (t as IPickerFile).Id));
                                                    if (cf != null)
                                                    {
                                                        wpfCloudFile = cf as WpfCloudFile;
                                                    }
                                                    else
                                                    {
                                                        wpfCloudFile = new WpfCloudFile(t as IPickerFile, cancellationToken, true);
                                                    }
                                                 }
                                                 catch (System.IO.PathTooLongException)
                                                 {
                                                     //the file path is too long, skip it
                                                     //(there is no any pre-trusted way to check it in .net 3.5, in .net4 there is a property to set up
                                                     //to accept the long file path)
                                                 }
                                                 if (wpfCloudFile != null)
                                                 {
                                                     SearchEntryPath(wpfCloudFile);
                                                     cloudEntriesLocal.Add(wpfCloudFile);
                                                 }
                                             }
                                             else if (t is IPickerFolder)
                                             {
                                                 WpfCloudFolder wpfCloudFolder = new WpfCloudFolder(t as IPickerFolder, cancellationToken);
                                                 SearchEntryPath(wpfCloudFolder);
                                                 cloudEntriesLocal.Add(wpfCloudFolder);
                                             }
                                         }
                                         return cloudEntriesLocal;
                                     }
                                     task.TransferToTCS(tcs);
                                     return null;

                                 }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, (cloudEntries) =>
                                 {
                                     if (cancellationToken.IsCancellationRequested)
                                     {
                                         tcs.TrySetCanceled();
                                     }
                                     else
                                     {
                                         if (cloudEntries.Result != null)
                                         {
                                             // The new collection replaces Entries and notifies;
                                             // ListEntries is left alone, so SearchCurrentFolder
                                             // still filters the directory listing.
                                             this.Entries.Clear();
                                             this.Entries = cloudEntries.Result;
                                             tcs.SetResult();
                                         }
                                     }
                                 });
                });
        }
        //This function is only filter the current loaded tree nodes which are based by the input condition.
        //in case for SearchAsync(above) will cost too many time to retrieve all meta data for the current cloud service.
        public void SearchCurrentFolder(string filterName)
        {
            // Case-insensitive substring match on Name. An empty filter matches every entry,
            // because IndexOf("") returns 0, and a null filter throws ArgumentNullException.
            // Entries then holds the same instances as ListEntries, so SearchEntryPath changes
            // ParentPath on the shared items.
            List<UIObject> searchResult = new List<UIObject>(ListEntries.ToList().FindAll(delegate(UIObject entry)
            {
                return entry.Name.IndexOf(filterName, StringComparison.CurrentCultureIgnoreCase) != -1;
            }));
            Entries.Clear();
            foreach (var entry in searchResult)
            {
                WpfCloudEntry cloudEntry = entry as WpfCloudEntry;
                SearchEntryPath(cloudEntry);
                Entries.Add(cloudEntry);
            }
        }

        /// <summary>
        /// 1. remove root directory.
        /// 2. find the difference about two location path.
        /// </summary>
        /// <param name="cloudEntry"></param>
        private void SearchEntryPath(WpfCloudEntry cloudEntry)
        {
            // Local files: everything up to and including the first separator is removed, so
            // "C:\Users\docs" becomes "Users\docs". A path without a separator gives IndexOf -1
            // plus 1, that is 0, and stays unchanged.
            if (this.PickerFolder.Picker.Type == CloudStoragePicker.PickerType.LocalPicker)
            {
                //Search option under Local Files sevice, remove disk root directory
                int num = cloudEntry.ParentPath.IndexOf(Path.DirectorySeparatorChar) + 1;
                cloudEntry.ParentPath = cloudEntry.ParentPath.Substring(num);
                return;
            }
            else
            {
                //Search option under Frequently-Used folder or other cloud services
                if ((this.Entry is PickerEntry.VirtualShared2MeRootFolder) ||
                    (this.Entry.Entry.Id == Utils.CLSID_MY_COMPUTER))
                {
                    // Under the shared-with-me root, or when this folder's underlying entry has
                    // the Utils.CLSID_MY_COMPUTER ID, ParentPath is kept as the entry already has
                    // it.
                    return;
                }
                if (!string.IsNullOrEmpty(cloudEntry.ParentPath) &&
                    this.Picker.Type != CloudStoragePicker.PickerType.FrequentPicker &&
                    (cloudEntry.Entry.Parent.Entry != null))
                {
                    //If not virtual folder, start searching one level under cloud service root.
                    if (cloudEntry.Entry.Parent.FullPath != this.PickerFolder.FullPath)
                    {
                        // This folder's full path is cut from the front of the parent's full path
                        // and a separator is appended. Example: this folder "\Root" and parent
                        // "\Root\A\B" give "\A\B\", which the trim below turns into "A\B\".
                        string location = cloudEntry.Entry.Parent.FullPath.Remove(0, this.PickerFolder.FullPath.Length) + Path.DirectorySeparatorChar;
                        cloudEntry.ParentPath = location;
                    }
                    else
                    {
                        // An entry directly inside this folder gets an empty parent path.
                        cloudEntry.ParentPath = String.Empty;
                    }
                    // Leading separators left over from the prefix cut are removed; an empty
                    // ParentPath, or an entry in the frequent picker, never reaches this point and
                    // keeps its path.
                    cloudEntry.ParentPath = cloudEntry.ParentPath.TrimStart(Path.DirectorySeparatorChar);
                    return;
                }
            }
        }

        public IPickerFolder PickerFolder { get { return _pickerFolder; } }

        /// <summary>
        /// The setter notifies only when a different collection object is assigned; clearing or
        /// adding in place does not raise this property's notification.
        /// </summary>
        public override UIObjects Entries
        {
            get
            {
                return _entries;
            }
            set
            {
                if (_entries != value)
                {
                    _entries = value;
                    this.Notify("Entries");
                }
            }
        }

        /// <summary>
        /// Only this class changes IsListed: the listing merges set it, and
        /// Shared2MeRootSelectChange clears it.
        /// </summary>
        public bool IsListed
        {
            get
            {
                return _isListed;
            }
            private set
            {
                if (_isListed != value)
                {
                    _isListed = value;
                    this.Notify("IsListed");
                }
            }
        }

        /// <summary>
        /// When the picker folder cannot rename, this returns a task that has already completed,
        /// and nothing changes.
        /// </summary>
        public override Task Rename(IntPtr owner, string newFileName)
        {
            if (_pickerFolder.SupportRename)
            {
                return TaskFactoryExtension.StartNewTCS(
                    Task.Factory, tcs =>
                    {
                        _pickerFolder.Rename(owner, newFileName).ContinueWithTCSTaskInContext(tcs, renameTask =>
                        {
                            switch (renameTask.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    // The rename returns a new picker folder object, which
                                    // replaces the wrapped one; OnLoad then re-reads name, type,
                                    // dates and icon from it.
                                    _pickerFolder = renameTask.Result as IPickerFolder;
                                    OnLoad();
                                    tcs.SetResult();
                                    break;

                                case TaskStatus.Faulted:
                                    // Even on failure the display fields are reloaded from the
                                    // unchanged picker folder. A user-ignored operation is
                                    // reported as canceled rather than as an error.
                                    OnLoad();
                                    if (renameTask.Exception.InnerException is CloudOperationIgnoredByUserException)
                                    {
                                        tcs.SetCanceled();
                                    }
                                    else
                                    {
                                        tcs.SetException(renameTask.Exception.InnerException);
                                    }
                                    break;

                                case TaskStatus.Canceled:
                                    OnLoad();
                                    tcs.SetCanceled();
                                    break;

                                default:
                                    break;
                            }
                        });
                    });
            }
            // Completed task with no effect for folders that do not support rename.
            return TaskFactoryExtension.CompletedTask(Task.Factory);
        }

        /// <summary>
        /// The delete itself is left to the picker folder; unsupported folders get a task faulted
        /// with CloudDeleteNotSupportException.
        /// </summary>
        public override Task Delete()
        {
            if (_pickerFolder.SupportDelete)
            {
                return _pickerFolder.Delete();
            }
            return TaskFactoryExtension.FaultedTask(Task.Factory, new CloudDeleteNotSupportException());
        }
        /// <summary>
        /// Recycle-bin moves are gated on SupportDelete as well, and fail with the same
        /// CloudDeleteNotSupportException.
        /// </summary>
        public override Task MoveToRecycleBin(IntPtr owner)
        {
            if (_pickerFolder.SupportDelete)
            {
                return _pickerFolder.MoveToRecycleBin(owner);
            }
            return TaskFactoryExtension.FaultedTask(Task.Factory, new CloudDeleteNotSupportException());
        }

        /// <summary>
        /// The target's own picker folder is passed on, so folder must not be null; unsupported
        /// moves fail with CloudMoveNotSupportException.
        /// </summary>
        public override Task Move(WpfCloudFolder folder)
        {
            if (_pickerFolder.SupportMove)
            {
                return _pickerFolder.Move(folder.PickerFolder);
            }
            return TaskFactoryExtension.FaultedTask(Task.Factory, new CloudMoveNotSupportException());
        }

        public Task<WpfCloudFolder> CreateFolder(string folderName)
        {
            if (_pickerFolder.SupportCreateFolder)
            {
                return TaskFactoryExtension.StartNewTCS<WpfCloudFolder>(
                    Task<WpfCloudFolder>.Factory, tcs =>
                    {
                        _pickerFolder.CreateFolder(folderName).ContinueWithTCSTaskInContext(tcs, task =>
                        {
                            switch (task.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    // The new folder is wrapped through the loading constructor,
                                    // so it begins loading as soon as it is created.
                                    var wpfCloudFolder = new WpfCloudFolder(task.Result);
                                    // If the last child has the same name as the new folder, for
                                    // example a placeholder built by the single-name constructor,
                                    // it is removed so that the created folder takes its place
                                    // rather than appearing twice.
                                    if (_entries.Count > 0 && _entries[_entries.Count - 1].Name == wpfCloudFolder.Entry.Name)
                                    {
                                        _entries.RemoveAt(_entries.Count - 1);
                                    }
                                    _entries.Add(wpfCloudFolder);
                                    // Assigning the same collection object raises no notification
                                    // from the setter; the UpdateEntry call is what pushes the
                                    // change.
                                    this.Entries = _entries;
                                    WpfDataManager.Instance.UpdateEntry(this);
                                    tcs.TrySetResult(wpfCloudFolder);
                                    break;

                                case TaskStatus.Faulted:
                                    try
                                    {
                                        // Handle rethrows only if some inner exception is not
                                        // CloudOperationIgnoredByUserException. When all of them
                                        // are, the creation counts as canceled by the user;
                                        // otherwise the remaining exceptions fault tcs.
                                        task.Exception.Handle(x => x is CloudOperationIgnoredByUserException);
                                    }
                                    catch (AggregateException exp)
                                    {
                                        tcs.TrySetException(exp.InnerExceptions);
                                        break;
                                    }
                                    tcs.TrySetCanceled();
                                    //Faulted operation handled
                                    break;

                                case TaskStatus.Canceled:
                                    tcs.TrySetCanceled();
                                    break;
                            }
                        });
                    });
            }
            // Folders that cannot create subfolders get a task faulted with
            // CloudCreateFolderNotSupportException.
            return TaskFactoryExtension.FaultedTask<WpfCloudFolder>(Task<WpfCloudFolder>.Factory, new CloudCreateFolderNotSupportException());
        }
        
        /// <summary>
        /// Update display fields
        /// </summary>
        private void OnLoad()
        {
            //Picker
            _picker = _pickerFolder.Picker;

            //Entry
            _entry = _pickerFolder;

            //Name field
            this.Name = _pickerFolder.DisplayName;

            //Type field
            this.Type = _pickerFolder.TypeName;

            //Time field
            this.Time = _pickerFolder.ModifiedDate == default(DateTime) ? null : (DateTime?)_pickerFolder.ModifiedDate;

            // A default DateTime from the picker folder means "no date" and becomes null. Example:
            // a ModifiedDate of DateTime.MinValue leaves Time empty.
            this.DateCreated = _pickerFolder.CreateDate == default(DateTime) ? null : (DateTime?)_pickerFolder.CreateDate;

            // Folders have no date taken, so that field is always cleared.
            this.DateTaken = null;

            this.SortGroup = _pickerFolder.SortGroup;
            
            // Quota is read on a thread-pool task, so the rest of OnLoad does not wait for it; the
            // token comes from a new source that nothing cancels.
            Task.Run(() =>
            {
                //HasQuota field
                this.HasDriveQuota = _pickerFolder.HasQuota;

                //QuotaFree field
                //QuotaTotal field
                //QuotaPercent field
                if (this.HasDriveQuota)
                {
                    // Quota numbers are fetched only for folders that report having a quota, and
                    // the fetch itself completes asynchronously.
                    RefreshDriveQuota();
                }
            }, new CancellationTokenSource().Token);

            //IsNotModifiedFile
            this.IsNotModifiedFile = 
                ((_pickerFolder is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder) ||
                 (_pickerFolder is CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder));

            //IsShowLocation field than is used for Frequently-Used folders
            //Location field than is used for Frequently-Used folders
            this.IsShowLocation = (_pickerFolder is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder);
            // Location is filled only for frequent-folder entries; every other folder gets an
            // empty string, which replaces any earlier value.
            this.Location = _pickerFolder is CloudStoragePicker.PickerEntry.FrequentPickerFolder ?
                     (_pickerFolder as CloudStoragePicker.PickerEntry.FrequentPickerFolder).Location : System.String.Empty;
            this.IsShared2MeRootFolder = _pickerFolder is PickerEntry.VirtualShared2MeRootFolder;
            // With no picker, the folder's own name stands in as the service name.
            if (_pickerFolder.Picker == null) // for the virtue picker, mybe only the display name is available
            {
                ServiceName = _pickerFolder.Name;
            }
            else
            {
                if (String.IsNullOrEmpty(_pickerFolder.Picker.ShortDesc))
                {
                    // This blocks the thread running OnLoad until the known folder is returned,
                    // and uses that folder's name when the picker has no short description; if it
                    // returns null, ServiceName keeps its previous value.
                    var knownFolder = _pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Mine).Result;
                    if (knownFolder != null)
                    {
                        ServiceName = knownFolder.Name;
                    }
                }
                else
                {
                    ServiceName = _pickerFolder.Picker.ShortDesc;
                }
            }

            // The icon is refreshed last, after every field it may depend on has been updated.
            InvalidateIcon();
        }
        public bool HasDriveQuota
        {
            get
            {
                return _hasDriveQuota;
            }
            set
            {
                if (_hasDriveQuota != value)
                {
                    _hasDriveQuota = value;
                    this.Notify("HasDriveQuota");
                }
            }
        }
        public long FreeDriveQuota
        {
            get
            {
                return _freeDriveQuota;
            }
            set
            {
                if (_freeDriveQuota != value)
                {
                    _freeDriveQuota = value;
                    this.Notify("FreeDriveQuota");
                }
            }
        }
        public long TotalDriveQuota
        {
            get
            {
                return _totalDriveQuota;
            }
            set
            {
                if (_totalDriveQuota != value)
                {
                    _totalDriveQuota = value;
                    this.Notify("TotalDriveQuota");
                }
            }
        }
        /// <summary>
        /// Despite its name, this holds the rounded percentage of TotalDriveQuota that is not free,
        /// as RefreshDriveQuota computes it.
        /// </summary>
        public int FreeDriveQuotaPercent
        {
            get
            {
                return _freeDriveQuotaPercent;
            }
            set
            {
                if (_freeDriveQuotaPercent != value)
                {
                    _freeDriveQuotaPercent = value;
                    this.Notify("FreeDriveQuotaPercent");
                }
            }
        }
        public bool IsNotModifiedFile
        {
            get
            {
                return _isNotModifiedFile;
            }
            set
            {
                if (_isNotModifiedFile != value)
                {
                    _isNotModifiedFile = value;
                    this.Notify("IsNotModifiedFile");
                }
            }
        }
        public bool IsShowLocation
        {
            get
            {
                return _IsShowLocation;
            }
            set
            {
                if (_IsShowLocation != value)
                {
                    _IsShowLocation = value;
                    this.Notify("IsShowLocation");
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
                    this.Notify("ServiceName");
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
                    this.Notify("Location");
                }
            }
        }
        public bool IsSearchFolder
        {
            get
            {
                return _isSearchFolder;
            }
            set
            {
                if (_isSearchFolder != value)
                {
                    _isSearchFolder = value;
                    this.Notify("IsSearchFolder");
                }
            }
        }
        public bool IsShared2MeRootFolder
        {
            get
            {
                return _isShared2MeRootFolder;
            }
            set
            {
                if (_isShared2MeRootFolder != value)
                {
                    _isShared2MeRootFolder = value;
                    this.Notify("IsShared2MeRootFolder");
                }
            }
        }
        public bool IsShared2MeRootFolderLoading
        {
            get
            {
                // Reads as true only while this folder is the shared-with-me root and its loading
                // flag is set, so other folders never show a loading state.
                return _isShared2MeRootFolder && _isShared2MeRootFolderLoading;
            }
            set
            {
                if (_isShared2MeRootFolderLoading != value)
                {
                    _isShared2MeRootFolderLoading = value;
                    this.Notify("IsShared2MeRootFolderLoading");
                }
            }
        }

        //search Text
        public string SearchName
        {
            // Stored without change notification, so bindings are not told when the search text
            // changes.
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
        //backup for search Text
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
		//backup for search options
		public SearchOptions SearchOptions
		{
			// Assigned without comparison or notification, unlike most properties here.
			get
			{
                return _searchOptions;
            }
			set
			{
                _searchOptions = value;
            }
        }
        
        //file list view current directory entries
        public UIObjects ListEntries 
        {
            // No change notification; in-place Clear and Add from the listing and search merges
            // are the only updates made.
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

        public override bool IsShowOnTreeView
        {
            get
            {
                // Folders always appear in the tree view, whatever their type.
                return true;
            }
        }

        /// <summary>
        /// After the moving task is finished, remove the moved file from the UI list.
        /// </summary>
        /// <param name="downloadList"></param>
        public void ClearDeletedEntry(DownloadList downloadList)
        {
            // For each downloaded item, every child whose underlying entry has the item's ID is
            // removed; when several children share that ID, all of them are removed.
            for (int i = 0; i < downloadList.Count; i++)
            {
                DownloadItem item = downloadList[i];
                // The matches are copied with ToList first, because removing from Entries, which
                // is the same collection as _entries, while it is being enumerated would throw.
                foreach (UIObject delObj in (from entry in _entries where entry is WpfCloudEntry && (entry as WpfCloudEntry).Entry.Entry.Id == item.entry.Id select entry).ToList())
                {
                    this.Entries.Remove(delObj);
                }
            }
            // One data manager update after all removals, not one per removed item.
            WpfDataManager.Instance.UpdateEntry(this);
        }

        public void UpdateEntries(UIObjects uIObjects)
        {
            // Keeps the same collection object and refills it, so anything bound to Entries sees
            // Clear and Add rather than a new reference, and the setter does not notify.
            this.Entries.Clear();
            foreach (UIObject uIObj in uIObjects)
            {
                this.Entries.Add(uIObj);
            }
        }

        private void RefreshDriveQuota()
        {
            // Quota failures are ignored: on any outcome other than success, the previous quota
            // values stay.
            _pickerFolder.GetQuota().IgnoreExceptions().ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    this.FreeDriveQuota = _pickerFolder.QuotaFree;
                    // An unknown total becomes long.MaxValue, so the percentage below rounds to 0
                    // for any realistic free amount.
                    this.TotalDriveQuota = _pickerFolder.QuotaTotal == null ? long.MaxValue : (long)_pickerFolder.QuotaTotal;
                    // Example: free 25 of total 100 gives (1 - 0.25) * 100 = 75. Free equal to
                    // total gives 0.
                    this.FreeDriveQuotaPercent = (int)Math.Round(((1 - ((double)this.FreeDriveQuota / (double)this.TotalDriveQuota)) * 100), 0);
                    // A nonzero usage that rounds to 0 is shown as 1, so a nearly empty drive does
                    // not look completely unused. Example: free 999 of total 1000 rounds to 0 and
                    // becomes 1.
                    if (this.FreeDriveQuotaPercent == 0 &&
                   this.FreeDriveQuota != this.TotalDriveQuota)
                        this.FreeDriveQuotaPercent = this.FreeDriveQuotaPercent + 1;
                }
            });
        }

        public void Shared2MeRootSelectChange(bool selectAll)
        {
            // Records that the service selection changed and whether all services are now
            // selected; the listing that ends later uses both flags to decide whether to clear its
            // loading state.
            _shared2MeRootFolderSelectChange = true;
            _shared2MeRootFolderSelectAll = selectAll;
            IsShared2MeRootFolderLoading = false;
            // Both collections are emptied and IsListed is reset, so the root counts as not listed
            // until the next ListAsync merges results for the new selection.
            Entries.Clear();
            ListEntries.Clear();
            IsListed = false;
        }
    }
}
