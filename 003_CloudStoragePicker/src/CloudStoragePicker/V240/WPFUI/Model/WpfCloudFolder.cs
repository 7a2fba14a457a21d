/*
 * Wraps a picker folder (IPickerFolder) as a WPF folder entry whose properties raise change
 * notifications for data binding. The constructors that take an IPickerFolder load it, unless
 * needToLoad is false, and copy its metadata through OnLoad; the others build a folder from a name
 * and an icon. ListAsync and SearchAsync ask the picker folder for its children on a background
 * task and turn each child into a WpfCloudFile or WpfCloudFolder. They publish the results into
 * Entries, and for listings also into ListEntries, in the captured context; when a streaming
 * callback is supplied, entries appear batch by batch. SearchCurrentFolder filters ListEntries
 * into Entries, and rename, delete, move and create-folder check the folder's Support flags before
 * forwarding. An entry collection type and array extensions that map entries to picker entries
 * follow.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStorageService;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;
using UIObject = CloudStoragePickerPaneUI.UIObject;
using UIObjects = CloudStoragePickerPaneUI.UIObjects;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    /// <summary>
    /// Each notifying property below calls Notify only when its value actually changes, so
    /// assigning the same value again raises no notification.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFolder : WpfCloudEntry
    {
        /// <summary>
        /// The wrapped picker folder; OnLoad reads every displayed value from it, and a successful
        /// Rename replaces it with the renamed folder.
        /// </summary>
        private IPickerFolder _pickerFolder;
        /// <summary>
        /// Backing values for the quota properties; RefreshDriveQuota fills them, and OnLoad starts
        /// it only when the picker folder reports HasQuota.
        /// </summary>
        private bool _hasDriveQuota = false;
        private long _freeDriveQuota;
        private long _totalDriveQuota;
        private int _freeDriveQuotaPercent;

        private bool _isListed;
        /// <summary>
        /// The collection exposed as Entries; listings either fill it in place or replace it with a
        /// new collection, and searches replace it with their final result.
        /// </summary>
        private UIObjects _entries = new UIObjects();
        /// <summary>
        /// Holds the last full listing apart from Entries, so SearchCurrentFolder can filter it
        /// into Entries without losing the unfiltered set.
        /// </summary>
        private UIObjects _listEntries = new UIObjects();
        private bool _isNotModifiedFile = false;
        private bool _IsShowLocation = false;
        private string _serviceName;
        private string _location;
        private bool _isSearchFolder = false;
        /// <summary>
        /// The three search fields are stored through their properties without notification and are
        /// not read by any method in this class.
        /// </summary>
        private string _searchName;
        private string _beforeParseSearchText;
        private SearchOptions _searchOptions;

        /// <summary>
        /// Builds a folder from a name only, with the shell folder icon; no picker folder is
        /// attached, so _pickerFolder stays null for this instance.
        /// </summary>
        internal WpfCloudFolder(string folderName)
        {
            IsListed = false;
            Name = folderName;
            SortGroup = SortGroup.Folder;

            IntPtr handle = FileIcon.GetFolderIcon();
            Icon = Imaging.CreateBitmapSourceFromHIcon(
                handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            // The native icon handle is destroyed only after the WPF bitmap source has been built
            // from it.
            NativeMethods.DestroyIcon(handle);
        }
        /// <summary>
        /// Builds a placeholder folder marked IsFake, carrying createInfo, with all dates cleared
        /// and an icon generated from iconImages and viewPropertyName.
        /// </summary>
        internal WpfCloudFolder(string folderName, IconImages iconImages, ViewPropertyName viewPropertyName, string createInfo)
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
        /// Name is first set from the picker folder's Name; OnLoad later replaces it with
        /// DisplayName.
        /// </summary>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken = default(CancellationToken))
            :base(pickerFolder)
        {
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _entry = _pickerFolder;
            _picker = _pickerFolder.Picker;
            Name = _pickerFolder.Name;
            // LoadAsync returns at once when a load is needed, so the object can be handed out
            // before its metadata is filled; bindings see the values later through change
            // notifications.
            LoadAsync(false);
        }

        /// <summary>
        /// The folder must be a FrequentPickerFolder: the as-cast otherwise yields null and reading
        /// Location throws. With needToLoad false, only Name and Location are set until LoadAsync
        /// is called.
        /// </summary>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken, bool needToLoad)
        {
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _entry = _pickerFolder;
            _picker = _pickerFolder.Picker;
            Name = _pickerFolder.Name;
            Location = (_pickerFolder as CloudStoragePicker.PickerEntry.FrequentPickerFolder).Location;

            if (needToLoad)
            {
                LoadAsync(false);
            }
        }

        /// <summary>
        /// Two folders match when their IDs are equal after dropping everything up to and including
        /// the first '&lt;'. Any exception, such as a null argument or ID, gives false instead of
        /// propagating.
        /// </summary>
        public bool IsSameFolder(WpfCloudFolder folder)
        {
            try
            {
                string id = GetPureFolderId();
                string idFolder = folder.GetPureFolderId();
                return id.Equals(idFolder);
            }
            catch
            {
                return false;
            }
        }

        private string GetPureFolderId()
        {
            // IndexOf finds the first '<'. For ID "ab<cd" the index is 2, the start is 3 and the
            // length is 5 - 3 = 2, giving "cd"; for "x<y<z" the result is "y<z".
            int indexLastColon = ID.IndexOf('<');
            if (indexLastColon != -1)
            {
                return ID.Substring(indexLastColon + 1, ID.Length - (1 + indexLastColon));
            }
            return ID;
        }

        /// <summary>
        /// When refresh is requested or the folder is not yet loaded, Load runs and on success this
        /// method calls itself with refresh false; Loaded then sends it to OnLoad. Failed or
        /// cancelled loads leave the displayed metadata as it was.
        /// </summary>
        public void LoadAsync(bool refresh)
        {   
            if (refresh || !_pickerFolder.Loaded)
            {         
                _pickerFolder.Load().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        LoadAsync(false);
                    }
                    else if (task.Status == TaskStatus.Faulted)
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

        /// <summary>
        /// True only when the picker folder allows folder creation and this is not a search folder;
        /// a picker whose PickerCreatorId is 21 always gets false.
        /// </summary>
        public bool SupportNewFolder
        {
            get {
                if (Picker.PickerCreatorId == 21 )
                {
                    return false;
                }
                return ((_entry as IPickerFolder).SupportCreateFolder && !IsSearchFolder); }
        }

        /// <summary>
        /// Both move and copy support are read straight from the wrapped entry.
        /// </summary>
        public override bool SupportMove
        {
            get { return _entry.SupportMove; }
        }

        public override bool SupportCopy
        {
            get { return _entry.SupportCopy; }
        }

        /// <summary>
        /// The returned task completes after the children are published. On Win7-feature systems
        /// with a file-system picker, a callback dispatched to the synchronization context adds
        /// each batch as it arrives. The full result is converted on the default scheduler, and the
        /// last step runs in the captured context to publish it and refresh the data manager.
        /// </summary>
        public Task ListAsync(IntPtr owner, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(delegate(TaskCompletionSource<VoidTaskResult> tcs)
            {
                // Shared by the streaming callback and the final step: once any batch has arrived,
                // the final step leaves Entries and ListEntries as the callback built them.
                bool isEnumVirtualization = false;
                Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken> action = null;
                if (UIFeature.Win7Feature && Picker.Type == PickerType.FileSystem)
                {
                    // Build GUI in order received
                    action = SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken>((IPickerEntry[] pickerEntries, TaskCompletionSource<IPickerEntry[]> tcs1, CancellationToken cancellationToke) =>
                    {
                        if (!isEnumVirtualization)
                        {
                            Entries.Clear();
                            ListEntries.Clear();
                            isEnumVirtualization = true;
                        }
                        //WorkAround File System Picker need entry place holders for enumeration 20130417 start
                        if (!(_pickerFolder as CloudStoragePicker.PickerEntry.BasePickerFolder).IsChildEntriesFullLoaded())
                        {
                            foreach (IPickerEntry pickerEntry in pickerEntries)
                            {

                                if (pickerEntry is IPickerFile)
                                {
                                    // Entries and ListEntries get separate instances for the same
                                    // child, and each construction starts that child's own
                                    // LoadAsync.
                                    Entries.Add(new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken));
                                    ListEntries.Add(new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken));
                                }
                                else if (pickerEntry is IPickerFolder)
                                {
                                    Entries.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken));
                                    ListEntries.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken));
                                }
                            }
                        }
                        //WorkAround File System Picker need entry place holders for enumeration 20130417 end
                        tcs1.TrySetResult(pickerEntries);
                    });
                }
                // action stays null unless the streaming conditions above held, and the picker
                // folder then returns only the final array.
                _pickerFolder.List(owner, action, cancellationToken).ContinueWith(delegate(Task<IPickerEntry[]> task)
                {
                    switch (task.Status)
                    {
                        // Each child becomes a file or folder entry; children that are neither are
                        // dropped.
                        case TaskStatus.RanToCompletion:
                            UIObjects entry = new UIObjects();
                            // All done, prepare UI data model objects
                            foreach (IPickerEntry pickerEntry in task.Result)
                            {

                                if (pickerEntry is IPickerFile)
                                {
                                    entry.Add(new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken));
                                }
                                else if (pickerEntry is IPickerFolder)
                                {
#region For Vista
                                    // On Vista, every folder child is built with the main
                                    // constructor and therefore loaded.
                                    if (UIFeature.VistaOSVersion)
                                    {
                                        if (pickerEntry.Entry == null)
                                        {
                                            entry.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken));
                                        }
                                        else
                                        {
                                            entry.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken));
                                        }
                                    }
#endregion

                                    else
                                    {
                                        // Children of a virtual frequent folder use the needToLoad
                                        // constructor, so they must be FrequentPickerFolders, and
                                        // they load only when they carry an underlying Entry.
                                        if (_pickerFolder is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder)
                                        {
                                            entry.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken, pickerEntry.Entry == null ? false : true));
                                        }
                                        else
                                        {
                                            entry.Add(new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken));
                                        }
                                    }
                                }
                            }

                            return entry;
                        // A failed or cancelled listing moves its state into tcs and returns null,
                        // so the final step publishes nothing and leaves tcs alone.
                        default:
                            // Cancelled/failed
                            TaskExtension.TransferToTCS(task, tcs);
                            return null;
                    }
                }
                , CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, (Task<UIObjects> cloudEntries) =>
                {
                    // Checked again in the final step, so a cancellation that arrives after the
                    // listing finished still leaves IsListed and both collections untouched.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                        return;
                    }
                    // IsListed turns true on every path that was not cancelled, including the one
                    // where the listing failed and Result is null.
                    IsListed = true;
                    if (cloudEntries.Result != null)
                    {
                        if (!isEnumVirtualization)
                        {
                            Entries.Clear();
                            // Entries is replaced by the new collection, which raises a
                            // notification, after the old one is emptied. ListEntries keeps its
                            // instance and is refilled item by item.
                            Entries = cloudEntries.Result;

                            ListEntries.Clear();
                            foreach (var item in cloudEntries.Result)
                            {
                                ListEntries.Add(item);
                            }
                        }
                        
                        // Called only for a non-null result, because the null path already
                        // completed tcs through TransferToTCS, and a second SetResult would throw.
                        tcs.SetResult();
                    }

                    WpfDataManager.Instance.UpdateEntry(this);
                });
            });
        }

        /// <summary>
        /// Same shape as ListAsync, but streaming is used on any Win7-feature system whatever the
        /// picker type. Each result gets a parent path relative to this folder, and ListEntries is
        /// left alone, so SearchCurrentFolder still filters the last listing.
        /// </summary>
        public Task SearchAsync(string searchName, SearchOptions searchOptions, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(delegate(TaskCompletionSource<VoidTaskResult> tcs)
            {
                bool isEnumVirtualization = false;
                Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken> action = null;
                Entries.Clear();
                if (UIFeature.Win7Feature)
                {
                    // Build GUI in order received
                    action =
                    SynchronizationContextDispatcher.CreateAction<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken>((IPickerEntry[] pickerEntries, TaskCompletionSource<IPickerEntry[]> tcs1, bool isSearchDone, CancellationToken cancellationTokenInternal) =>
                    {
                        if (!isEnumVirtualization)
                        {
                            Entries.Clear();
                            isEnumVirtualization = true;
                        }
                        // The closing callback, with isSearchDone true, adds nothing and only
                        // completes tcs1.
                        if (!isSearchDone)
                        {
                            // check for redundent search operation callback and return if search has been cancelled
                            if (!cancellationTokenInternal.CanBeCanceled || !cancellationTokenInternal.IsCancellationRequested)
                            {
                                foreach (IPickerEntry pickerEntry in pickerEntries)
                                {
                                    if (pickerEntry is IPickerFile)
                                    {
                                        WpfCloudFile fileEntry = null;
                                        // A file whose path is too long to wrap is skipped, not
                                        // allowed to fail the whole search.
                                        try
                                        {
                                             fileEntry = new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken);
                                        }
                                        catch(PathTooLongException)
                                        {

                                        }
                                        if(fileEntry != null)
                                        {

                                        SearchEntryPath(fileEntry);
                                        Entries.Add(fileEntry);
                                        }
                                    }
                                    else if (pickerEntry is IPickerFolder)
                                    {
                                        WpfCloudFolder folderEntry = new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken);
                                        SearchEntryPath(folderEntry);
                                        Entries.Add(folderEntry);
                                    }
                                }
                            }
                        }
                        tcs1.TrySetResult(pickerEntries);
                    });
                }
                _pickerFolder.SearchFiles(searchName, searchOptions, action, cancellationToken).ContinueWith(delegate(Task<IPickerEntry[]> task)
                {
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            UIObjects entry = new UIObjects();
                            // All done, prepare UI data model objects
                            foreach (IPickerEntry pickerEntry in task.Result)
                            {

                                if (pickerEntry is IPickerFile)
                                {
                                    WpfCloudFile fileEntry = null;
                                    try
                                    {
                                        fileEntry = new WpfCloudFile(pickerEntry as IPickerFile, cancellationToken);
                                    }
                                    catch (PathTooLongException)
                                    {

                                    }
                                    if (fileEntry != null)
                                    {
                                        
                                        SearchEntryPath(fileEntry);
                                        entry.Add(fileEntry);
                                    }
                                }
                                else if (pickerEntry is IPickerFolder)
                                {
                                    WpfCloudFolder folderEntry = new WpfCloudFolder(pickerEntry as IPickerFolder, cancellationToken);
                                    SearchEntryPath(folderEntry);
                                    entry.Add(folderEntry);
                                }
                            }
                            return entry;
                        default:
                            // Cancelled/failed
                            TaskExtension.TransferToTCS(task, tcs);
                            return null;
                    }
                }
                , CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).ContinueWithTCSTaskInContext(tcs, (Task<UIObjects> cloudEntries) =>
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                        return;
                    }
                    // Unlike ListAsync, the final result replaces Entries even after streaming, so
                    // the entries added batch by batch give way to the complete result.
                    if (cloudEntries.Result != null)
                    {
                            Entries.Clear();
                            Entries = cloudEntries.Result;
                        tcs.TrySetResult();
                    }
                });
            });

        }

        /// <summary>
        /// Keeps the ListEntries items whose name contains filterName, ignoring case under the
        /// current culture; filter "rep" matches "Report.docx", and an empty filter matches every
        /// item. The matches go into Entries in place, and their ParentPath is rewritten on the
        /// same instances that ListEntries holds.
        /// </summary>
        public void SearchCurrentFolder(string filterName)
        {
            var searchFolder = ListEntries.ToList(). FindAll((entry) =>{
                return !(entry.Name.IndexOf(filterName, StringComparison.CurrentCultureIgnoreCase) == -1);
                });

             Entries.Clear();
             foreach(var entry in searchFolder)
             {
                 // ListEntries must hold only WpfCloudEntry items; any other item becomes null
                 // here and SearchEntryPath then throws.
                 WpfCloudEntry cloudEntry = entry as WpfCloudEntry;
                 SearchEntryPath(cloudEntry);
                 Entries.Add(cloudEntry);
             }
        }
        /// <summary>
        /// Rewrites ParentPath for display in search results. For local pickers, everything up to
        /// and including the first separator is dropped: "C:\Docs\Work" becomes "Docs\Work". With
        /// no separator, IndexOf gives -1 + 1 = 0 and the path is unchanged. Results searched from
        /// My Computer keep their paths.
        /// </summary>
        private void SearchEntryPath(WpfCloudEntry cloudEntry)
        {
            if (PickerFolder.Picker.Type == PickerType.Local)
            {
                int i = cloudEntry.ParentPath.IndexOf(Path.DirectorySeparatorChar) + 1;
                cloudEntry.ParentPath = cloudEntry.ParentPath.Substring(i);
            }
            else if (Entry.Entry.Id == Utils.CLSID_MY_COMPUTER)
            {
                return;
            }
            else
            {
                // Only non-empty paths outside sync-engine plugins are rewritten, and only when
                // the parent has an underlying Entry.
                if (!string.IsNullOrEmpty(cloudEntry.ParentPath) && Picker.Type != PickerType.SyncEnginePlugin)
                {
                    if (cloudEntry.Entry.Parent.Entry != null)
                    {
                        // Gives the parent path relative to this folder, with a trailing
                        // separator. With folder "Root\A" and parent "Root\A\B\C", Remove(0, 6)
                        // gives "\B\C", the appended separator gives "\B\C\", and the next line
                        // trims it to "B\C\". A parent equal to this folder gives "". The parent
                        // path must be at least as long as this folder's, or Remove throws.
                        cloudEntry.ParentPath = cloudEntry.Entry.Parent.FullPath == PickerFolder.FullPath ? string.Empty : cloudEntry.Entry.Parent.FullPath.Remove(0, PickerFolder.FullPath.Length) + Path.DirectorySeparatorChar;
                        cloudEntry.ParentPath = cloudEntry.ParentPath.TrimStart(Path.DirectorySeparatorChar);
                    }

                }
            }
        }
        public IPickerFolder PickerFolder { get { return _pickerFolder; } }
        /// <summary>
        /// The setter notifies only when the reference changes; adding to or clearing the same
        /// collection raises no Entries notification here.
        /// </summary>
        public override UIObjects Entries
        {
            get { return _entries; }
            set { if (_entries != value) { _entries = value; Notify("Entries"); } }
        }
        /// <summary>
        /// The private setter is reached only from ListAsync.
        /// </summary>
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

        /// <summary>
        /// When renaming is unsupported, a completed task is returned and nothing is renamed. Every
        /// outcome calls OnLoad, so the displayed metadata is read back from the folder even after
        /// a failure. An exception that marks the operation as ignored by the user becomes a
        /// cancellation.
        /// </summary>
        public override Task Rename(string newFileName)
        {
            if (_pickerFolder.SupportRename)
            {
                return Task.Factory.StartNewTCS(tcs =>
                {
                    _pickerFolder.Rename(newFileName).ContinueWithTCSTaskInContext(tcs, task =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                // The renamed folder replaces the wrapped one before OnLoad, so
                                // the display reflects the new name.
                                _pickerFolder = task.Result as IPickerFolder;
                                OnLoad();
                                tcs.SetResult();
                                return;

                            case TaskStatus.Faulted:
                                OnLoad();
                                if (task.Exception.InnerException is CloudOperationIgnoredByUserException)
                                {
                                    tcs.SetCanceled();
                                    return;
                                }
                                tcs.SetException(task.Exception.InnerException);
                                break;

                            case TaskStatus.Canceled:
                                OnLoad();
                                tcs.SetCanceled();
                                return;
                        }
                    });
                });
            }
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// Delete and MoveToRecycleBin are both gated on SupportDelete; when it is false they
        /// return a task faulted with CloudDeleteNotSupportException.
        /// </summary>
        public override Task Delete()
        {
            if (_pickerFolder.SupportDelete)
            {
                return _pickerFolder.Delete();
            }
            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner)
        {
            if (_pickerFolder.SupportDelete)
            {
                return _pickerFolder.MoveToRecycleBin(owner);
            }
            return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        /// <summary>
        /// Moves to the destination's picker folder, or faults with CloudMoveNotSupportException
        /// when moving is unsupported.
        /// </summary>
        public override Task Move(WpfCloudFolder folder)
        {
            if (_pickerFolder.SupportMove)
            {
                return _pickerFolder.Move(folder.PickerFolder);
            }
            return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }

        /// <summary>
        /// On success the new folder is wrapped with the main constructor, which loads it. If the
        /// last entry has the same name, it is removed before the new folder is added, so that name
        /// is replaced rather than listed twice.
        /// </summary>
        public Task<WpfCloudFolder> CreateFolder(string folderName)
        {
            if (_pickerFolder.SupportCreateFolder)
            {
                return Task<WpfCloudFolder>.Factory.StartNewTCS(delegate(TaskCompletionSource<WpfCloudFolder> tcs)
                {
                    _pickerFolder.CreateFolder(folderName).ContinueWithTCSTaskInContext(tcs, new Action<Task<IPickerFolder>>((Task<IPickerFolder> task) =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                {
                                    WpfCloudFolder folder = new WpfCloudFolder(task.Result);
                                    
                                    if(_entries.Count > 0 && _entries[_entries.Count -1].Name == folder.Entry.Name)
                                    {
                                        _entries.RemoveAt(_entries.Count-1);
                                    }
                                     _entries.Add(folder);
                                     Entries = _entries;

                                    WpfDataManager.Instance.UpdateEntry(this);

                                    tcs.TrySetResult(folder);
                                    break;
                                }
                            case TaskStatus.Faulted:
                                {
                                    try
                                    {
                                        // Handle treats user-ignored exceptions as handled; if any
                                        // other exception is present it throws an
                                        // AggregateException holding those, which become the
                                        // task's exceptions. When every exception was
                                        // user-ignored, the task is cancelled.
                                        task.Exception.Handle(x => x is CloudOperationIgnoredByUserException);
                                    }
                                    catch (AggregateException ex)
                                    {
                                        tcs.TrySetException(ex.InnerExceptions);
                                        break;
                                    }
                                    tcs.TrySetCanceled();
                                    break;
                                }
                            case TaskStatus.Canceled:
                                {
                                    tcs.TrySetCanceled();
                                    break;
                                }
                        }
                    }));
                });
            }

            return Task<WpfCloudFolder>.Factory.FaultedTask(new CloudCreateFolderNotSupportException());
        }

        /// <summary>
        /// Copies the displayed metadata from _pickerFolder. Default dates become null so no date
        /// is shown, the quota refresh starts only when a quota exists, and the icon is invalidated
        /// last, after all values are set.
        /// </summary>
        private void OnLoad()
        {
            _picker = _pickerFolder.Picker;
            _entry = _pickerFolder;
            Name = _pickerFolder.DisplayName;
            Type = _pickerFolder.TypeName;
            Time = _pickerFolder.ModifiedDate == default(DateTime) ? null : (DateTime?)_pickerFolder.ModifiedDate;
            DateCreated = _pickerFolder.CreateDate == default(DateTime) ? null : (DateTime?)_pickerFolder.CreateDate;
            DateTaken = null;
            SortGroup = _pickerFolder.SortGroup;
            HasDriveQuota = _pickerFolder.HasQuota;
            if (HasDriveQuota)
            {
                RefreshDriveQuota();
            }

            IsNotModifiedFile = ((_pickerFolder is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder)|| (_pickerFolder is CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder));
            IsShowLocation = _pickerFolder is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder;
            // Folders that are not FrequentPickerFolders get an empty Location, which overwrites
            // any value set by the constructor.
            Location = _pickerFolder is CloudStoragePicker.PickerEntry.FrequentPickerFolder ? (_pickerFolder as CloudStoragePicker.PickerEntry.FrequentPickerFolder).Location : string.Empty;

            // ServiceName comes from the folder's own name when there is no picker, from the
            // Computer known folder's name when ShortDesc is empty, and otherwise from ShortDesc.
            if (_pickerFolder.Picker == null)
            {
                ServiceName = _pickerFolder.Name;
            }
            else if (string.IsNullOrEmpty(_pickerFolder.Picker.ShortDesc))
            {
                // Result blocks the calling thread until the known folder is fetched; when the
                // result is not an ICloudFolder, ServiceName keeps its previous value.
                ICloudFolder cf = _pickerFolder.Picker.ServiceInternal.GetKnownFolder(KnownFolderKey.Computer).Result as ICloudFolder;
                if (cf != null)
                {
                    ServiceName = cf.Name;
                }
            }
            else
            {
                ServiceName = _pickerFolder.Picker.ShortDesc;
            }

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
                    // The name passed to Notify matches the property name.
                    Notify("HasDriveQuota");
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
                    Notify("FreeDriveQuota");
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
                    Notify("TotalDriveQuota");
                }
            }
        }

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
            get { return _serviceName; }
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
            get { return _location; }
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
        /// SearchName, BeforeParseSearchText and SearchOptions store values without calling Notify,
        /// so bindings do not see their changes.
        /// </summary>
        public string SearchName
        {
            get { return _searchName; }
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
            get { return _beforeParseSearchText; }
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
            get { return _searchOptions; }
            set
            {
                _searchOptions = value;
            }
        }

        /// <summary>
        /// The setter raises no notification; ListAsync refills the existing instance instead of
        /// assigning a new one.
        /// </summary>
        public UIObjects ListEntries
        {
            get { return _listEntries; }
            set { if (_listEntries != value) { _listEntries = value;} }
        }

        /// <summary>
        /// Folders always appear in the tree view.
        /// </summary>
        public override bool IsShowOnTreeView { get { return true; } }

        /// <summary>
        /// For each download item, every entry in Entries whose underlying ID matches is removed,
        /// and the data manager is updated once at the end. ListEntries is not changed.
        /// </summary>
        public void ClearDeletedEntry(DownloadList downloadList)
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                var downloadItem = downloadList[i];
                var cloudEntriesToBeDeleted = from UIObject entry in Entries
                                              where entry is WpfCloudEntry
                                              && (entry as WpfCloudEntry).Entry.Entry.Id == downloadItem.entry.Id
                                              select entry;

                // ToList takes a snapshot first, because removing from Entries while the query
                // still enumerates it would break the enumeration.
                foreach (UIObject entry in cloudEntriesToBeDeleted.ToList())
                {
                    Entries.Remove(entry);
                }
            }

            WpfDataManager.Instance.UpdateEntry(this);
        }

        /// <summary>
        /// Replaces the contents in place, keeping the same Entries instance, so no Entries
        /// property notification is raised.
        /// </summary>
        public void UpdateEntries(UIObjects uIObjects)
        {
            Entries.Clear();
            foreach (UIObject uIObject in uIObjects)
            {
                Entries.Add(uIObject);
            }
        }

        /// <summary>
        /// The quota properties change only when GetQuota completes successfully; otherwise they
        /// keep their earlier values.
        /// </summary>
        private void RefreshDriveQuota()
        {
            _pickerFolder.GetQuota().IgnoreExceptions().ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    FreeDriveQuota = _pickerFolder.QuotaFree;
                    // With no total reported, the total becomes long.MaxValue and the percentage
                    // below is forced to 0.
                    TotalDriveQuota = _pickerFolder.QuotaTotal.HasValue ? _pickerFolder.QuotaTotal.Value : long.MaxValue;
                    // Percent of the quota in use, not free: 1 - free/total, rounded to a whole
                    // number. With free 250 and total 1000 this gives 75. With no total reported,
                    // the result is 0.
                    FreeDriveQuotaPercent = _pickerFolder.QuotaTotal.HasValue ? (int)Math.Round((((double)(1 - ((double)this.FreeDriveQuota / (double)this.TotalDriveQuota)))) * 100, 0) : 0;
                    // A small but nonzero usage that rounds to 0 is raised to 1, so some usage
                    // still shows. With free 999 of 1000 it gives 0, then 1. It stays 0 when
                    // free equals total or no total is reported.
                    if ((this.FreeDriveQuotaPercent == 0) && _pickerFolder.QuotaTotal.HasValue && (this.FreeDriveQuota != this.TotalDriveQuota))
                    {
                        this.FreeDriveQuotaPercent += 1;
                    }
                }
            });
        }
    }

    /// <summary>
    /// An observable collection typed to WpfCloudEntry, with no behavior of its own.
    /// </summary>
    public class WpfCloudEntries : ObservableCollection<WpfCloudEntry>
    {
        public WpfCloudEntries() : base() { }
    }

    public static class WpfCloudEntryExtension
    {
        /// <summary>
        /// Maps each entry to its picker entry in the same order; an empty array gives an empty
        /// array, and any null element throws ArgumentException, so the whole call fails instead of
        /// passing a null on.
        /// </summary>
        public static IPickerEntry[] GetPickerEntryArray(this WpfCloudEntry[] wpfCloudEntries)
        {
            IPickerEntry[] PickerEntry = new IPickerEntry[wpfCloudEntries.Length];
            for (int i = 0; i < PickerEntry.Length; i++)
            {
                if (wpfCloudEntries[i] != null)
                {
                    PickerEntry[i] = wpfCloudEntries[i].Entry;
                }
                else { throw new ArgumentException(); }
            }
            return PickerEntry;
        }
        /// <summary>
        /// Converts the entries and passes owner and deleteFiles, which defaults to true, to the
        /// IPickerEntry[] overload.
        /// </summary>
        public static Task MoveEntriesToRecycleBin(this WpfCloudEntry[] wpfCloudEntries, IntPtr owner, bool deleteFiles = true)
        {
            return GetPickerEntryArray(wpfCloudEntries).MoveEntriesToRecycleBin(owner, deleteFiles);
        }
        /// <summary>
        /// Converts the entries and deletes them through the IPickerEntry[] overload.
        /// </summary>
        public static Task Delete(this WpfCloudEntry[] wpfCloudEntries)
        {
            return GetPickerEntryArray(wpfCloudEntries).Delete();
        }
    }
}
