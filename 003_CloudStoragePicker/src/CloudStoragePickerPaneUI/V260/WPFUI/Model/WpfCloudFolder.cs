/*
 * Wraps a provider folder (IPickerFolder) as a bindable WPF entry that loads its metadata, lists
 * and searches its children, and forwards rename, delete, move and create-folder requests. The
 * constructors store the provider folder and usually start LoadAsync, which loads the provider
 * folder and then calls OnLoad to copy its name, dates, attributes, quota, service name and view
 * flags into change-notifying properties. ListAsync and SearchAsync call the provider, turn each
 * returned IPickerEntry into a WpfCloudFile or WpfCloudFolder on the default scheduler, and then
 * apply the result through ContinueWithTCSTaskInContext. Two collections are shared: Entries is
 * what the view shows, and ListEntries keeps the last listing so SearchCurrentFolder can filter it
 * without asking the provider again. For the shared-with-me root with all services selected, both
 * methods start one request per logged-in service and merge the results, and
 * Shared2MeRootSelectChange resets this state before such a re-list.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Threading.Tasks;

using CloudStoragePicker;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;

using WPFMessageBox = System.Windows.MessageBox;
using ViewPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.ViewPropertyName;
#endregion

namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFolder : WpfCloudEntry
    {
        #region fields
        /// <summary>
        /// The provider folder behind this entry; Rename replaces it with the folder the provider
        /// returns, and OnLoad then copies its values again.
        /// </summary>
        IPickerFolder _pickerFolder;
        /// <summary>
        /// Set from the provider's HasQuota in OnLoad; only when it is true does RefreshDriveQuota
        /// fill the three values below.
        /// </summary>
        bool _hasDriveQuota;
        long _freeDriveQuota;
        long _totalDriveQuota;
        /// <summary>
        /// Holds the rounded share of the total that is not free: with 25 free of 100 it is 75 (see
        /// RefreshDriveQuota).
        /// </summary>
        int _freeDriveQuotaPercent;
        bool _isListed;
        bool _isNotModifiedFile;
        bool _IsShowLocation;
        string _serviceName;
        string _location;
        bool _isSearchFolder;
        bool _isShared2MeRootFolder;
		
		/// <summary>
		/// Loading flag for the shared-with-me root, read through IsShared2MeRootFolderLoading,
		/// which also requires _isShared2MeRootFolder.
		/// </summary>
		bool _isShared2MeRootFolderLoading;
		/// <summary>
		/// Set by Shared2MeRootSelectChange and cleared when a listing finishes; while set, it
		/// decides whether ListAsync's completion clears the loading flag.
		/// </summary>
		bool _shared2MeRootFolderSelectChange;
        /// <summary>
        /// Records whether the pending selection change was to all services.
        /// </summary>
        bool _shared2MeRootFolderSelectAll;

        /// <summary>
        /// Search state kept for callers; these setters raise no change notification.
        /// </summary>
        private string _searchName;
        private string _beforeParseSearchText;
        private SearchOptions _searchOptions;
        /// <summary>
        /// Entries is bound to the view and may be replaced by a whole new collection after a
        /// listing or search, while ListEntries is refilled in place and is the source
        /// SearchCurrentFolder filters.
        /// </summary>
        UIObjects _entries = new UIObjects();
        UIObjects _listEntries = new UIObjects();

        #endregion

        #region ctor
        /// <summary>
        /// Builds a folder with only a name and the shell folder icon. No provider folder is
        /// attached, so members that use _pickerFolder (LoadAsync, ListAsync, SearchAsync, Rename
        /// and the like) are not usable on this instance.
        /// </summary>
        internal WpfCloudFolder(string folderName)
        {
            IsListed = false;
            Name = folderName;
            SortGroup = SortGroup.Folder;

            IntPtr hIconLarge = FileIcon.GetFolderIcon();
            // The bitmap is created from the native icon handle first; only then is the handle
            // released with DestroyIcon so the native icon does not outlive this constructor.
            Icon = Imaging.CreateBitmapSourceFromHIcon(hIconLarge, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DestroyIcon(hIconLarge);
        }

        /// <summary>
        /// Builds an entry marked IsFake that carries createInfo and has no provider folder; all
        /// dates are cleared so no time is shown, and the icon comes from GenerateNewEntryIcon.
        /// </summary>
        internal WpfCloudFolder(string folderName, IconImages iconImages, ViewPropertyName viewPropertyName, string createInfo)
        {
            this.IsFake = true;
            this.CreateInfo = createInfo;
            IsListed = false;
            Name = folderName;
            SortGroup = SortGroup.Folder;
            Time = null;
            DateCreated = null;
            DateTaken = null;
            this.GenerateNewEntryIcon(iconImages, viewPropertyName, false);
        }
        #endregion

        # region Constructor external
        /// <summary>
        /// Starts LoadAsync right away without waiting, so the properties other than Name are
        /// filled only when the provider's load completes.
        /// </summary>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken = default(CancellationToken)) : base(pickerFolder)
        {
            this._cancellationToken = cancellationToken;
            this._pickerFolder = pickerFolder;
            this._entry = this._pickerFolder;
            this._picker = this._pickerFolder.Picker;
            Name = _pickerFolder.Name;
            this.LoadAsync(false);
        }

        /// <summary>
        /// Used for children of the frequent-folders view. The provider folder must be a
        /// FrequentPickerFolder, since the cast result is dereferenced for Location and any other
        /// type throws here; with needToLoad false only Name and Location are set until someone
        /// calls LoadAsync.
        /// </summary>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken, bool needToLoad)
        {
            this._cancellationToken = cancellationToken;
            this._pickerFolder = pickerFolder;
            this._entry = this._pickerFolder;
            this._picker = this._pickerFolder.Picker;
            Name = _pickerFolder.Name;
            Location = (this._pickerFolder as FrequentPickerFolder).Location;
             if (needToLoad)
             {
                this.LoadAsync(false);
             }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Compares the two folders by the ID from GetPureFolderId. Any exception, such as a null
        /// argument or a null ID, makes the result false instead of letting the exception escape.
        /// </summary>
        public Boolean IsSameFolder(WpfCloudFolder folder)
        {
            try
            {
                string id = this.GetPureFolderId();
                var folderId = folder.GetPureFolderId();

                return id.Equals(folderId);
            } catch
            {
                return false;
            }

        }

        /// <summary>
        /// If the ID contains '&lt;', the text after the first '&lt;' is returned, unless that text
        /// equals one of the two shared markers, in which case the whole ID is kept. For example,
        /// "abc&lt;xyz" yields "xyz", while "abc&lt;" followed by CLDID_SHAREDITEM yields the whole
        /// ID unchanged.
        /// </summary>
        private string GetPureFolderId()
        {
            int index = ID.IndexOf('<');

            if (index != -1)
            {
                string type = ID.Substring(index + 1);

                if (!(type.Equals(Utils.CLDID_SHAREDITEM) || type.Equals(Utils.CLDID_SHARED2MEFOLDER)))
                {
                    return type;
                }
            }

            return ID;
        }

        /// <summary>
        /// With refresh true, or when the provider folder is not loaded yet, calls Load and, on
        /// success, calls itself again with refresh false; that second call reaches OnLoad once
        /// Loaded reports true. Otherwise OnLoad runs at once on the calling thread.
        /// </summary>
        public void LoadAsync(bool refresh)
        {
            if (refresh || !_pickerFolder.Loaded)
            {
                this._pickerFolder.Load().ContinueWith(task =>
                    {
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            this.LoadAsync(false);
                        }
                        else if (task.Status == TaskStatus.Faulted)
                        {
                            // Reading task.Exception marks the fault as observed; nothing else is
                            // done with it, so the folder keeps the values it already had.
                            var exception = task.Exception.InnerException;
                        }
                    });
            }
            else
            {
                this.OnLoad();
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// Zip pickers never offer a new folder; for other pickers this needs the provider's create
        /// support and the folder must not be a search folder.
        /// </summary>
        public Boolean SupportNewFolder { 
            get { 
                if (Picker.PickerCreatorId == (int)PickerId.Zip) return false;         
                return (this._entry as IPickerFolder).SupportCreateFolder && !_isSearchFolder; 
            } 
        }

        public override Boolean SupportMove
        {
            get
            {
                return this._entry.SupportMove;
            }
        }

        public override Boolean SupportCopy   
        {
            get
            {
                return this._entry.SupportCopy;
            }
        }

        /// <summary>
        /// Labels an item that came from the shared-with-me root. When only one picker exists for
        /// the item's service creator, its ShortDesc is used; when there are several accounts,
        /// AuthNickName tells them apart. This folder must wrap a VirtualShared2MeRootFolder,
        /// because the cast result is dereferenced to get the small service icon.
        /// </summary>
        private void SetShared2MeItemProperties(WpfCloudEntry item, IPickerEntry pickerEntry)
        {
            Picker[] servicePickers = PickerManager.Instance.GetPickers(pickerEntry.Picker.PickerCreatorId);

            item.CloudServiceName = servicePickers.Length == 1 ? pickerEntry.Picker.ShortDesc : pickerEntry.Picker.AuthNickName;
            item.CloudServiceSmallIcon = (_pickerFolder as VirtualShared2MeRootFolder).GetCloudServiceSmallIcon((PickerId)pickerEntry.Picker.PickerCreatorId);
        }

        /// <summary>
        /// Lists the children into Entries and ListEntries. The returned task is completed through
        /// tcs: with success once a result is applied, with cancellation when the token is
        /// cancelled, and with the provider's failure when the listing fails.
        /// </summary>
        public Task ListAsync(IntPtr owner, CancellationToken cancellationToken, bool loadDateTaken = true, bool refresh = false)
        {
           return Task.Factory.StartNewTCS(tcs =>
           {
                bool isEnumVirtualization = false;

                // The progress callback is built only for file-system pickers when Win7Feature is
                // on; otherwise it stays null and the provider gets no incremental callback.
                Action<IPickerEntry[],TaskCompletionSource<IPickerEntry[]>, CancellationToken> listProgress = null;

                if (UIFeature.Win7Feature && this.Picker.Type == PickerType.FileSystemType)
                {
                    listProgress =
                        SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken>((pickerEntries, tcs1, cancellationToke) =>
                        {
                            // The first batch clears both collections once. The flag then also
                            // stops the final bulk replacement further down from overwriting what
                            // the batches already added.
                            if (!isEnumVirtualization)
                            {
                                this.Entries.Clear();
                                this.ListEntries.Clear();
                                isEnumVirtualization = true;
                            }

                            // Once the provider reports all child entries loaded, later batches
                            // are not added again.
                            if (!(this._pickerFolder as BasePickerFolder).IsChildEntriesFullLoaded())
                            {
                                foreach (var pickerEntry in pickerEntries)
                                {
                                    if (pickerEntry is IPickerFile)
                                    {
                                        // Each collection gets its own wrapper, so an item in
                                        // Entries and the matching item in ListEntries are
                                        // different objects.
                                        this.Entries.Add(new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken, loadDateTaken));
                                        this.ListEntries.Add(new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken, loadDateTaken));
                                    }
                                    else if (pickerEntry is IPickerFolder)
                                    {
                                        this.Entries.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken));
                                        this.ListEntries.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken));
                                    }
                                }
                            }

                            // Completes the per-batch source handed in by the provider with the
                            // same entries.
                            tcs1.TrySetResult(pickerEntries);
                        });
                }     

                {
                    var virtualShared2MeRootFolder = this._pickerFolder as VirtualShared2MeRootFolder;

                    // Fan-out case: only when this is the shared-with-me root and the selected
                    // service ID equals ID_ALLCLOUDSERVICES is each logged-in service listed
                    // separately.
                    if (virtualShared2MeRootFolder != null && !string.IsNullOrEmpty(virtualShared2MeRootFolder.SelectedCloudServiceId) &&
                        virtualShared2MeRootFolder.SelectedCloudServiceId.Equals(Utils.ID_ALLCLOUDSERVICES))
                    {
                        this.IsShared2MeRootFolderLoading = true;
                        int loginCloudServiceCount = virtualShared2MeRootFolder.GetLoginCloudServiceCount();

                        List<Task<IPickerEntry[]>> tasks = new List<Task<IPickerEntry[]>>();

                        // Accounts can finish in any order; the lock and flag make sure only the
                        // first one to apply clears the old contents, and every later one appends.
                        bool firstTask = true;
                        object _firstTaskLock = new object();

                        for (int index = 0; index < loginCloudServiceCount; index++)
                        {
                            var task = virtualShared2MeRootFolder.ListCloudSharedFolderByIndex(owner, index, refresh, cancellationToken);
                            tasks.Add(task);

                            // Converts one account's result on the default scheduler. On failure
                            // or cancellation TransferToTCS passes that state on to tcs and null
                            // is returned, so the next step adds nothing.
                            task.ContinueWith<UIObjects>(t =>
                            {
                                if (t.Status == TaskStatus.RanToCompletion)
                                {
                                    UIObjects cloudFolders = new UIObjects();

                                    foreach (var pickerEntry in t.Result)
                                    {
                                        IPickerFile file = pickerEntry as IPickerFile;

                                        if (file != null)
                                        {
                                            var item = new WpfCloudFile(file, cancellationToken, loadDateTaken);
                                            this.SetShared2MeItemProperties(item, pickerEntry);

                                            cloudFolders.Add(item);
                                        }
                                        else
                                        {
                                            IPickerFolder folder = pickerEntry as IPickerFolder;

                                            if (folder != null)
                                            {
                                                var item = new WpfCloudFolder(folder, cancellationToken);
                                                this.SetShared2MeItemProperties(item, pickerEntry);

                                                cloudFolders.Add(item);
                                            }
                                        }
                                    }

                                    return cloudFolders;
                                }

                                t.TransferToTCS<VoidTaskResult>(tcs);

                                return null;

                            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, cloudEntries =>
                            {
                                // A cancelled token wins over any result that arrived, so tcs ends
                                // cancelled even if this account succeeded.
                                if (cancellationToken.IsCancellationRequested == true)
                                {
                                    tcs.TrySetCanceled();
                                }
                                else
                                {
                                    // The folder counts as listed once any account completes
                                    // without cancellation, even before all accounts are merged.
                                    this.IsListed = true;
                                    if (cloudEntries.Result != null)
                                    {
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

                                            foreach (var entry in cloudEntries.Result)
                                            {
                                                this.Entries.Add(entry);
                                                this.ListEntries.Add(entry);
                                            }
                                        }

                                        // A second account finishing here finds tcs already
                                        // completed, so TrySetResult is used.
                                        tcs.TrySetResult();
                                    }

                                    // Pushes the merged state to WpfDataManager after each
                                    // account, so results appear account by account.
                                    WpfDataManager.Instance.UpdateEntry(this);
                                }
                            });
                        }

                        // Runs after all account tasks finish. The loading flag and the pending
                        // change are cleared only when no selection change is pending or the
                        // pending change was to all services.
                        Task.Factory.ContinueWhenAllTCSTask(tasks.ToArray(), tcs, tasks1 =>
                        {
                            if ((!this._shared2MeRootFolderSelectChange) || (this._shared2MeRootFolderSelectAll))
                            {
                                this.IsShared2MeRootFolderLoading = false;
                                this._shared2MeRootFolderSelectChange = false;
                            }
                        });
                    }
                    else
                    {
                        // Single-source case: a plain folder, or the shared-with-me root with one
                        // service selected; only the latter shows the loading flag.
                        if (this._pickerFolder is VirtualShared2MeRootFolder)
                        {
                            this.IsShared2MeRootFolderLoading = true;
                        }

                        this._pickerFolder.List(owner, listProgress, cancellationToken, refresh).ContinueWith<UIObjects>(task =>
                        {
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                UIObjects cloudFolders = new UIObjects();

                                foreach (var pickerEntry in task.Result)
                                {
                                    IPickerFile file = pickerEntry as IPickerFile;

                                    if (file != null)
                                    {
                                        var item = new WpfCloudFile(file, cancellationToken, loadDateTaken);

                                        if (this._pickerFolder is VirtualShared2MeRootFolder)
                                        {
                                            this.SetShared2MeItemProperties(item, pickerEntry);
                                        }

                                        cloudFolders.Add(item);
                                    }
                                    else
                                    {
                                        IPickerFolder folder = pickerEntry as IPickerFolder;

                                        if (folder != null)
                                        {
                                            WpfCloudFolder wpfFolder;

                                            // Frequent-folder children use the constructor that
                                            // skips loading unless the entry has an underlying
                                            // Entry, because these children are built from the
                                            // FrequentPickerFolder data.
                                            if (this._pickerFolder is VirtualFrequentPickerFolder)
                                            {
                                                wpfFolder = new WpfCloudFolder(folder, cancellationToken, pickerEntry.Entry != null);
                                            }
                                            else
                                            {
                                                wpfFolder = new WpfCloudFolder(folder, cancellationToken);
                                            }

                                            if (this._pickerFolder is VirtualShared2MeRootFolder)
                                            {
                                                this.SetShared2MeItemProperties(wpfFolder, pickerEntry);
                                            }

                                            cloudFolders.Add(wpfFolder);
                                        }
                                    }
                                }

                                return cloudFolders;
                            }

                            // Copies a fault or cancellation of the provider's List into tcs; the
                            // null return stops the next step from touching the collections.
                            task.TransferToTCS<VoidTaskResult>(tcs);

                            return null;

                        }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, cloudEntries =>
                        {
                            if (cancellationToken.IsCancellationRequested == true)
                            {
                                tcs.TrySetCanceled();
                            }
                            else
                            {
                                this.IsListed = true;
                                if (cloudEntries.Result != null)
                                {
                                    // Entries is swapped for the new collection (after clearing
                                    // the old one), while ListEntries keeps its instance and is
                                    // refilled. Both then hold the same item objects.
                                    if (!isEnumVirtualization)
                                    {
                                        this.Entries.Clear();
                                        this.Entries = cloudEntries.Result;

                                        this.ListEntries.Clear();
                                        foreach (var entry in cloudEntries.Result)
                                        {
                                            this.ListEntries.Add(entry);
                                        }
                                    }

                                    // Reached only with a non-null result; failures were already
                                    // passed to tcs by TransferToTCS.
                                    tcs.SetResult();
                                }

                                WpfDataManager.Instance.UpdateEntry(this);
                            }

                            // For the shared-with-me root the loading flag and pending change are
                            // cleared unless the pending change was to all services.
                            if (this._pickerFolder is VirtualShared2MeRootFolder)
                            {
                                if ((!this._shared2MeRootFolderSelectChange) || (!this._shared2MeRootFolderSelectAll))
                                {
                                    this.IsShared2MeRootFolderLoading = false;
                                    this._shared2MeRootFolderSelectChange = false;
                                }
                            }
                        });
                    }
                }
           });
        }

        /// <summary>
        /// Searches under this folder and fills Entries; the returned task ends cancelled, faulted
        /// or successful through tcs.
        /// </summary>
        public Task SearchAsync(string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                bool isEnumVirtualization = false;
                Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken> searchProgress = null;

                // Old results are removed before the search starts, so the view is empty until the
                // first matches arrive.
                this.Entries.Clear();

                // Unlike listing, the progress callback here does not depend on the picker type;
                // only Win7Feature decides.
                if (UIFeature.Win7Feature)
                {
                    searchProgress =
                        SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken>((pickerEntries, tcs1, isSearchDone, cancellationTokenInternal) =>
                        {
                            // The first batch clears Entries once more, in case anything was added
                            // between the clear above and this batch.
                            if (!isEnumVirtualization)
                            {
                                this.Entries.Clear();
                                isEnumVirtualization = true;
                            }

                            // A batch flagged as done is not added; the final results are handled
                            // by the continuations below, which reuse wrappers already in Entries.
                            if (!isSearchDone)
                            {
                                // Batches are added when the token can't be cancelled or has not
                                // been cancelled.
                                if (!cancellationTokenInternal.CanBeCanceled || !cancellationTokenInternal.IsCancellationRequested)
                                {
                                    foreach (var pickerEntry in pickerEntries)
                                    {
                                        if (pickerEntry is IPickerFile)
                                        {
                                            WpfCloudFile wpfCloudFile = null;
                                            
                                            // A file whose path is too long is left out of the
                                            // results instead of failing the whole search.
                                            try
                                            {
                                                wpfCloudFile = new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken, true);
                                            }
                                            catch (System.IO.PathTooLongException)
                                            {
                                                //Don't crash here becaue of this exception.
                                            }

                                            if (wpfCloudFile != null)
                                            {
                                                // Turns the item's parent path into one relative to
                                                // this folder before it is shown.
                                                this.SearchEntryPath(wpfCloudFile);

                                                if (this._pickerFolder is VirtualShared2MeRootFolder)
                                                {
                                                    this.SetShared2MeItemProperties(wpfCloudFile, pickerEntry);
                                                }

                                                this.Entries.Add(wpfCloudFile);
                                            }
                                        }
                                        else if (pickerEntry is IPickerFolder)
                                        {
                                            WpfCloudFolder wpfCloudFolder = new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken);
                                            this.SearchEntryPath(wpfCloudFolder);

                                            if (this._pickerFolder is VirtualShared2MeRootFolder)
                                            {
                                                this.SetShared2MeItemProperties(wpfCloudFolder, pickerEntry);
                                            }

                                            this.Entries.Add(wpfCloudFolder);
                                        }
                                    }
                                }
                            }

                            tcs1.TrySetResult(pickerEntries);
                        });
                }

                {
                    // Same fan-out rule as ListAsync: only the shared-with-me root with all
                    // services selected searches each logged-in service separately.
                    var virtualShared2MeRootFolder = this._pickerFolder as VirtualShared2MeRootFolder;

                    if (virtualShared2MeRootFolder != null && !string.IsNullOrEmpty(virtualShared2MeRootFolder.SelectedCloudServiceId) &&
                        virtualShared2MeRootFolder.SelectedCloudServiceId.Equals(Utils.ID_ALLCLOUDSERVICES))
                    {
                        this.IsShared2MeRootFolderLoading = true;

                        int loginCloudServiceCount = virtualShared2MeRootFolder.GetLoginCloudServiceCount();

                        List<Task<IPickerEntry[]>> tasks = new List<Task<IPickerEntry[]>>();

                        bool firstTask = true;
                        object _firstTaskLock = new object();

                        for (int index = 0; index < loginCloudServiceCount; index++)
                        {
                            // The progress callback is passed to every account, so with
                            // Win7Feature on, items from every account stream into Entries while
                            // the search runs.
                            var task = virtualShared2MeRootFolder.SearchCloudSharedFolderByIndex(index, searchName, searchOptions, searchProgress, cancellationToken);
                            tasks.Add(task);

                            task.ContinueWith<UIObjects>(t =>
                            {
                                if (t.Status == TaskStatus.RanToCompletion)
                                {
                                    UIObjects cloudFolders = new UIObjects();

                                    foreach (var pickerEntry in t.Result)
                                    {
                                        IPickerFile file = pickerEntry as IPickerFile;

                                        if (file != null)
                                        {
                                            WpfCloudFile wpfCloudFile = null;

                                            try
                                            {
                                                // Reuses a wrapper already added by the progress
                                                // callback with the same ID, so the final result
                                                // does not create a second object for the same file.
                                                UIObject wpfFile = Entries.ToList().Find(item => (item.ID == file.Id));
                                                wpfCloudFile = wpfFile != null ? wpfFile as WpfCloudFile : new WpfCloudFile(file, cancellationToken, true);
                                            }
                                            catch (System.IO.PathTooLongException)
                                            {
                                                //Don't crash here becaue of this exception.
                                            }

                                            if (wpfCloudFile != null)
                                            {
                                                this.SearchEntryPath(wpfCloudFile);

                                                this.SetShared2MeItemProperties(wpfCloudFile, pickerEntry);

                                                cloudFolders.Add(wpfCloudFile);
                                            }
                                        }
                                        else
                                        {
                                            IPickerFolder folder = pickerEntry as IPickerFolder;

                                            if (folder != null)
                                            {
                                                UIObject wpfFolderObject = Entries.ToList().Find(item => (item.ID == folder.Id));
                                                var wpfFolder = wpfFolderObject != null ? wpfFolderObject as WpfCloudFolder : new WpfCloudFolder(folder, cancellationToken);
                                                this.SetShared2MeItemProperties(wpfFolder, pickerEntry);
                                                this.SearchEntryPath(wpfFolder);
                                                
                                                cloudFolders.Add(wpfFolder);
                                            }
                                        }
                                    }

                                    return cloudFolders;
                                }

                                // A failed or cancelled account returns null without touching tcs;
                                // its status is judged later, when all accounts are done.
                                return null;

                            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, cloudEntries =>
                            {
                                if (cancellationToken.IsCancellationRequested == true)
                                {
                                    tcs.TrySetCanceled();
                                }
                                else if (cloudEntries.Result != null)
                                {
                                    lock (_firstTaskLock)
                                    {
                                        if (firstTask)
                                        {
                                            // With Win7Feature on, Entries was already filled by
                                            // the progress callback, so only ListEntries is
                                            // rebuilt from final results. With Win7Feature off,
                                            // the first account clears Entries and every account
                                            // appends to both collections.
                                            if (!UIFeature.Win7Feature)
                                            {
                                                this.Entries.Clear();
                                            }

                                            this.ListEntries.Clear();
                                            firstTask = false;
                                        }
                                    }

                                    foreach (var entry in cloudEntries.Result)
                                    {
                                        if (!UIFeature.Win7Feature)
                                        {
                                            this.Entries.Add(entry);
                                        }

                                        this.ListEntries.Add(entry);
                                    }
                                }
                            });
                        }

                        // Sets the final outcome once all accounts finish. Any cancelled account
                        // makes the whole search cancelled; otherwise the first faulted account
                        // supplies its inner exceptions; otherwise it succeeds. With three
                        // accounts where one failed and none was cancelled, the result is that one
                        // failure.
                        Task.Factory.ContinueWhenAllTCSTask(tasks.ToArray(), tcs, tasks1 =>
                        {
                            this.IsShared2MeRootFolderLoading = false;

                            var tasksCanceled = tasks.Where(x => x.Status == TaskStatus.Canceled).ToArray();

                            if (tasksCanceled != null && tasksCanceled.Length > 0)
                            {
                                tcs.TrySetCanceled();
                            }
                            else
                            {
                                var tasksFaulted = tasks.Where(x => x.Status == TaskStatus.Faulted).ToArray();
                                if (tasksFaulted != null && tasksFaulted.Length > 0)
                                {
                                    tcs.TrySetException(tasksFaulted[0].Exception.InnerExceptions);
                                }
                                else
                                {
                                    tcs.TrySetResult();
                                }
                            }
                        });
                    }
                    else
                    {
                        // Single-source search. The provider's result replaces Entries, and
                        // ListEntries is left as it was.
                        this._pickerFolder.SearchFiles(searchName, searchOptions, searchProgress, cancellationToken).ContinueWith<UIObjects>(task =>
                        {
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                UIObjects cloudFolders = new UIObjects();

                                foreach (var pickerEntry in task.Result)
                                {
                                    IPickerFile file = pickerEntry as IPickerFile;

                                    if (file != null)
                                    {
                                        WpfCloudFile wpfCloudFile = null;

                                        try
                                        {
                                            // Reuses a wrapper already streamed in by progress
                                            // when the IDs match; folders below always get a new
                                            // wrapper.
                                            UIObject wpfFile = Entries.ToList().Find(item => (item.ID == file.Id));
                                            wpfCloudFile = wpfFile != null ? wpfFile as WpfCloudFile : new WpfCloudFile(file, cancellationToken, true);
                                        }
                                        catch (System.IO.PathTooLongException)
                                        {
                                            //Don't crash here becaue of this exception.
                                        }

                                        if (wpfCloudFile != null)
                                        {
                                            this.SearchEntryPath(wpfCloudFile);

                                            cloudFolders.Add(wpfCloudFile);
                                        }
                                    }
                                    else
                                    {
                                        IPickerFolder folder = pickerEntry as IPickerFolder;

                                        if (folder != null)
                                        {
                                            var wpfFolder = new WpfCloudFolder(folder, cancellationToken);
                                            this.SearchEntryPath(wpfFolder);
                                                
                                            cloudFolders.Add(wpfFolder);
                                        }
                                    }
                                }

                                return cloudFolders;
                            }

                            // Passes a provider fault or cancellation on to tcs; null keeps the
                            // next step from changing Entries.
                            task.TransferToTCS<VoidTaskResult>(tcs);

                            return null;

                        }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, cloudEntries =>
                        {
                            if (cancellationToken.IsCancellationRequested == true)
                            {
                                tcs.TrySetCanceled();
                            }
                            else if (cloudEntries.Result != null)
                            {
                                // Entries is swapped for the final result, so items streamed in by
                                // progress but missing from it disappear.
                                this.Entries.Clear();
                                this.Entries = cloudEntries.Result;

                                tcs.SetResult();
                            }
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Filters the last listing in memory with a case-insensitive substring match under the
        /// current culture. An empty filter matches every entry, since IndexOf of an empty string
        /// returns 0, and a null filter throws. The matching items are the same objects held in
        /// ListEntries.
        /// </summary>
        public void SearchCurrentFolder(string filterName)
        {
            var entries = this.ListEntries.ToList().FindAll(entry => (entry.Name.IndexOf(filterName, StringComparison.CurrentCultureIgnoreCase) != -1));

            Entries.Clear();
            foreach (var entry in entries)
            {
                WpfCloudEntry cloudEntry = entry as WpfCloudEntry;
                SearchEntryPath(cloudEntry);
                Entries.Add(cloudEntry);
            }
        }

        /// <summary>
        /// Rewrites ParentPath in place so search results show where they lie relative to this
        /// folder.
        /// </summary>
        private void SearchEntryPath(WpfCloudEntry cloudEntry)
        {
            string parentPath;
            if (this.PickerFolder.Picker.Type == PickerType.LocalType)
            {
                // Local pickers drop everything up to and including the first separator:
                // "C:\Docs\A" becomes "Docs\A". With no separator IndexOf gives -1, so the start
                // index is 0 and the path is unchanged.
                int index = cloudEntry.ParentPath.IndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
                cloudEntry.ParentPath = cloudEntry.ParentPath.Substring(index);
            }
            else
            {
                // Shared-with-me roots and the My Computer folder keep the path the entry already
                // has.
                if ((this.Entry is VirtualShared2MeRootFolder) || (this.Entry.Entry.Id == Utils.CLSID_MY_COMPUTER))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(cloudEntry.ParentPath) && this.Picker.Type != PickerType.FolderType)
                {
                    if (cloudEntry.Entry.Parent.Entry != null)
                    {
                        // Strips this folder's full path from the parent's: with this folder at
                        // "\Root" and the parent at "\Root\Sub\Deep", the result is "\Sub\Deep\"
                        // and, after TrimStart, "Sub\Deep\". A parent equal to this folder gives
                        // an empty path.
                        parentPath = cloudEntry.Entry.Parent.FullPath == this.PickerFolder.FullPath ? string.Empty :
                            cloudEntry.Entry.Parent.FullPath.Remove(0, this.PickerFolder.FullPath.Length) + System.IO.Path.DirectorySeparatorChar;

                        cloudEntry.ParentPath = parentPath;
                        cloudEntry.ParentPath = cloudEntry.ParentPath.TrimStart(System.IO.Path.DirectorySeparatorChar);
                    }
                }
            }
        }

        #endregion

        #region Properties

        public IPickerFolder PickerFolder { get { return _pickerFolder; } }

        /// <summary>
        /// Change notification is raised only when a different collection instance is assigned;
        /// Clear and Add on the current instance do not go through this setter.
        /// </summary>
        public override UIObjects Entries
        {
            get { return _entries; }
            set { if (this._entries != value) { this._entries = value; Notify("Entries"); } }
        }

        public Boolean IsListed
        {
            get { return _isListed; }
            // Only listing code and Shared2MeRootSelectChange change this; it becomes true after a
            // non-cancelled listing and false after a selection change.
            private set { if (_isListed != value) { _isListed = value; Notify("IsListed"); } }
        }
        #endregion

        #region operation methods

        /// <summary>
        /// If the provider can't rename, a completed task is returned and nothing changes. On
        /// success the provider's returned folder replaces _pickerFolder before OnLoad, so later
        /// calls use the renamed folder. On failure or cancellation OnLoad still re-reads the
        /// current provider values, so the displayed name matches the provider again.
        /// </summary>
        public override Task Rename(IntPtr owner, String newFileName)
        {
            if (this._pickerFolder.SupportRename)
            {
                return Task.Factory.StartNewTCS(tcs =>
                {
                    this._pickerFolder.Rename(owner, newFileName).ContinueWithTCSTaskInContext(tcs, task =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                this._pickerFolder = task.Result as IPickerFolder;
                                this.OnLoad();
                                tcs.SetResult();
                                break;
                            case TaskStatus.Faulted:
                                this.OnLoad();

                                // A rename the user chose to skip ends as cancelled, not as an
                                // error.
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
                                this.OnLoad();
                                tcs.SetCanceled();
                                break;
                        }
                    });
                });
            }

            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// Delete and MoveToRecycleBin both require SupportDelete; without it the task is faulted
        /// with CloudDeleteNotSupportException and the provider is not called.
        /// </summary>
        public override Task Delete()
        {
            if (this._pickerFolder.SupportDelete)
            {
                return this._pickerFolder.Delete();
            }

            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            if (this._pickerFolder.SupportDelete)
            {
                return this._pickerFolder.MoveToRecycleBin(owner);
            }

            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        /// <summary>
        /// The target is passed as its provider folder, so it must be a WpfCloudFolder that wraps
        /// one.
        /// </summary>
        public override Task Move(WpfCloudFolder folder)
        {
            if (this._pickerFolder.SupportMove)
            {
                return this._pickerFolder.Move(folder.PickerFolder);
            }

            return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }

        /// <summary>
        /// Creates a child folder and adds its wrapper to Entries; without create support the task
        /// is faulted with CloudCreateFolderNotSupportException.
        /// </summary>
        public Task<WpfCloudFolder> CreateFolder(String folderName)
        {
            if (this._pickerFolder.SupportCreateFolder)
            {
                return Task<WpfCloudFolder>.Factory.StartNewTCS((tcs) =>
                {
                    this._pickerFolder.CreateFolder(folderName).ContinueWithTCSTaskInContext(tcs, task =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                {
                                    // This constructor begins loading the new folder's metadata in
                                    // the background.
                                    WpfCloudFolder newFolder = new WpfCloudFolder(task.Result);
                                    // When the last entry already has the new folder's name, it is
                                    // removed first, so the created folder replaces it rather than
                                    // showing up twice.
                                    if (_entries.Count > 0 && _entries[_entries.Count-1].Name == newFolder.Entry.Name)
                                    {
                                        _entries.RemoveAt(_entries.Count - 1);
                                    }
                                    _entries.Add(newFolder);
                                    Entries = _entries;
                                    WpfDataManager.Instance.UpdateEntry(this);
                                    tcs.TrySetResult(newFolder);
                                }
                                break;
                            case TaskStatus.Faulted:
                                try
                                {
                                    // Handle throws a new AggregateException holding only the
                                    // exceptions that are not
                                    // CloudOperationIgnoredByUserException. If every exception was
                                    // that kind, nothing is thrown and the task ends cancelled
                                    // below.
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
                    });
                });
            }

            return Task<WpfCloudFolder>.Factory.FaultedTask(new CloudCreateFolderNotSupportException());
        }
        #endregion

        #region private
        /// <summary>
        /// Copies the provider folder's values into the bindable properties. _picker and _entry are
        /// set again first, because Rename may have swapped _pickerFolder.
        /// </summary>
        private void OnLoad()
        {
            this._picker = this._pickerFolder.Picker;
            this._entry = this._pickerFolder;

            Name = _pickerFolder.DisplayName;
            Type = _pickerFolder.TypeName;
            // A default DateTime from the provider means no date, shown as null.
            Time = _pickerFolder.ModifiedDate == default(DateTime) ? (DateTime?)null : _pickerFolder.ModifiedDate;
            DateCreated = _pickerFolder.CreateDate == default(DateTime) ? (DateTime?)null : _pickerFolder.CreateDate;
            DateTaken = null;
            SortGroup = _pickerFolder.SortGroup;

            FileAttributes = _entry.GetFileAttributes();
            Attributes = FileAttributes != null ? FileAttributes.Value.ToAbbreviations() : String.Empty;

            HasDriveQuota = _pickerFolder.HasQuota;

            // Starts the quota fetch in the background; the quota properties change later, when it
            // completes.
            if (HasDriveQuota)
                RefreshDriveQuota();

            // Frequent and shared-files folders are flagged as not modified, and only frequent
            // folders show a location.
            IsNotModifiedFile = (this._pickerFolder is VirtualFrequentPickerFolder || this._pickerFolder is VirtualSharedFilesFolder);
            IsShowLocation = (this._pickerFolder is VirtualFrequentPickerFolder);
            Location = (this._pickerFolder is FrequentPickerFolder) ? (this._pickerFolder as FrequentPickerFolder).Location : String.Empty;

            IsShared2MeRootFolder = this._pickerFolder is VirtualShared2MeRootFolder;

            if (this._pickerFolder.Picker == null)
            {
                this.ServiceName = this._pickerFolder.Name;
            }
            else if (String.IsNullOrEmpty(this._pickerFolder.Picker.ShortDesc))
            {
                // A picker without a short description is named after its Desktop known folder.
                // This waits on the provider task with .Result and blocks the calling thread; a
                // null folder leaves ServiceName unchanged.
                ICloudFolder folderDesktop = this._pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Desktop).Result;
                if (folderDesktop != null)
                    this.ServiceName = folderDesktop.Name;
            }
            else
            {
                this.ServiceName = this._pickerFolder.Picker.ShortDesc;
            }

            // Runs last so the icon reflects the type and flags set above.
            InvalidateIcon();
        }

        public Boolean HasDriveQuota
        {
            get { return _hasDriveQuota; }
            set { if (_hasDriveQuota != value) { _hasDriveQuota = value; Notify("HasDriveQuota"); } }
        }

        public Int64 FreeDriveQuota
        {
            get { return _freeDriveQuota; }
            set { if (_freeDriveQuota != value) { _freeDriveQuota = value; Notify("FreeDriveQuota"); } }
        }

        public Int64 TotalDriveQuota
        {
            get { return _totalDriveQuota; }
            set { if (_totalDriveQuota != value) { _totalDriveQuota = value; Notify("TotalDriveQuota"); } }
        }

        public Int32 FreeDriveQuotaPercent
        {
            get { return _freeDriveQuotaPercent; }
            set { if (_freeDriveQuotaPercent != value) { _freeDriveQuotaPercent = value; Notify("FreeDriveQuotaPercent"); } }
        }

        public bool IsNotModifiedFile
        {
            get { return _isNotModifiedFile; }
            set { if (_isNotModifiedFile != value) { _isNotModifiedFile = value; Notify("IsNotModifiedFile"); } }
        }

        public bool IsShowLocation
        {
            get { return _IsShowLocation; }
            set { if (_IsShowLocation != value) { _IsShowLocation= value; Notify("IsShowLocation"); } }
        }

        public String ServiceName
        {
            get { return _serviceName; }
            set { if (_serviceName != value) { _serviceName = value; Notify("ServiceName"); } }
        }

        public String Location
        {
            get { return _location; }
            set { if (_location != value) { _location = value; Notify("Location"); } }
        }

        public bool IsSearchFolder
        {
            get { return _isSearchFolder; }
            set { if (_isSearchFolder != value) { _isSearchFolder = value; Notify("IsSearchFolder"); } }
        }

        public bool IsShared2MeRootFolder
        {
            get { return _isShared2MeRootFolder; }
            set { if (_isShared2MeRootFolder != value) { _isShared2MeRootFolder = value; Notify("IsShared2MeRootFolder"); } }
        }

        public bool IsShared2MeRootFolderLoading
        {
            // Reports loading only for a shared-with-me root, whatever the stored flag holds.
            get { return _isShared2MeRootFolder && _isShared2MeRootFolderLoading; }
            set { if (_isShared2MeRootFolderLoading != value) { _isShared2MeRootFolderLoading = value; Notify("IsShared2MeRootFolderLoading"); } }
        }

        public string SearchName
        {
            get { return _searchName; }
            set { if (_searchName != value) { _searchName = value; } }
        }

        public string BeforeParseSearchText
        {
            get { return _beforeParseSearchText; }
            set { if (_beforeParseSearchText != value) { _beforeParseSearchText = value; } }
        }

        public SearchOptions SearchOptions
        {
            get { return _searchOptions; }
            set { _searchOptions = value; }
        }
		
		/// <summary>
		/// Setting a new collection raises no notification, so bindings to ListEntries do not see
		/// the swap.
		/// </summary>
		public UIObjects ListEntries
        {
            get { return _listEntries; }
            set
            {
                if (this._listEntries != value) 
                {
                    this._listEntries = value;
                }
            }
        }

        /// <summary>
        /// Folders are always eligible for the tree view.
        /// </summary>
        public override Boolean IsShowOnTreeView
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Removes every entry whose underlying entry ID matches an item in the download list.
        /// Matches are copied with ToList before removal so the collection is not changed while it
        /// is being enumerated. UpdateEntry is called once after all items are processed, even when
        /// nothing was removed.
        /// </summary>
        public void ClearDeletedEntry(DownloadList downloadList)
        {
            for (int index = 0; index < downloadList.Count; index++)
            {
                var item = downloadList[index];

                var deletedEntries = _entries.Where(entry =>
                {
                    var cloudentry = entry as WpfCloudEntry;
                    return cloudentry != null && cloudentry.Entry.Entry.Id == item.entry.Id;
                }).ToList();

                foreach (var entry in deletedEntries)
                {
                    Entries.Remove(entry);
                }
            }
            WpfDataManager.Instance.UpdateEntry(this);
        }

        /// <summary>
        /// Refills the existing Entries instance instead of assigning a new one, so the same
        /// collection stays bound and ListEntries is left untouched.
        /// </summary>
        public void UpdateEntries(UIObjects uIObjects)
        {
            Entries.Clear();

            foreach (var entry in uIObjects)
            {
                Entries.Add(entry);
            }
        }

        #endregion

        #region private methods

        private void RefreshDriveQuota()
        {
            // Quota errors are swallowed by IgnoreExceptions; the values are read only when the
            // task ran to completion.
            this._pickerFolder.GetQuota().IgnoreExceptions().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        this.FreeDriveQuota = this._pickerFolder.QuotaFree;
                        // When the provider gives no total, Int64.MaxValue is used, which puts the
                        // computed percent near 100.
                        this.TotalDriveQuota = this._pickerFolder.QuotaTotal.HasValue ? this._pickerFolder.QuotaTotal.Value : Int64.MaxValue;
                        // Computes the rounded share of the total that is not free: with 30 free
                        // of 200 that is (1 - 0.15) * 100 = 85.
                        FreeDriveQuotaPercent = (Int32)Math.Round((1.0 - (Double)FreeDriveQuota / (Double)TotalDriveQuota) * 100.0, 0);

                        // A share that rounds to 0 while free and total still differ is shown as
                        // 1. With 999 free of 1000 the raw value 0.1 rounds to 0 and becomes 1.
                        if (FreeDriveQuotaPercent == 0 && FreeDriveQuota != TotalDriveQuota)
                        {
                            FreeDriveQuotaPercent = FreeDriveQuotaPercent + 1;
                        }
                    }
                });
        }

        /// <summary>
        /// Call before re-listing the shared-with-me root for a new service selection. It records
        /// the pending change, clears the loading flag, empties both collections and sets IsListed
        /// to false, so a later listing starts from empty.
        /// </summary>
        public void Shared2MeRootSelectChange(bool selectAll)
        {
            this._shared2MeRootFolderSelectChange = true;
            this._shared2MeRootFolderSelectAll = selectAll;

            this.IsShared2MeRootFolderLoading = false;
            this.Entries.Clear();
            this.ListEntries.Clear();
            this.IsListed = false;
        }
        #endregion
    }
}
