/*
 * Wraps a place's folder for the file pane. Constructing it from a folder starts loading it, and
 * once loaded OnLoad copies the name, type, date, sort group and icon into the row. ListAsync
 * replaces the child rows with new file and folder rows, and each new folder row starts its own
 * load. Rename, Delete, MoveToRecycleBin and Move pass to the folder when it supports them. Load
 * continuations run on the context that was current when LoadAsync was called, so the row's
 * notified properties change on that thread. A row built from a name alone has no folder behind
 * it.
 */
using UIObjects = CloudStoragePicker.V225.WPFUI.Model.UIObjects;

namespace CloudStoragePicker.V215.WPFUI.Model {
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using CloudStorageService;

    /// <summary>
    /// A folder of a place as the file pane's tree and list show it; its entries are filled by
    /// ListAsync.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFolder : WpfCloudEntry {
        /// <summary>
        /// A folder row with a name only (the tree's loading row, a new folder being named).
        /// </summary>
        public WpfCloudFolder(string folderName) {
            // Here _pickerFolder and _entry stay null: PickerFolder is null, SupportMove and
            // SupportCopy are false, and LoadAsync, ListAsync, Rename and the delete and move
            // calls need a row built from a folder.
            IsListed = false;
            Name = folderName;
            SortGroup = SortGroup.Folder;
        }

        /// <summary>
        /// Runs LoadAsync, which uses TaskScheduler.FromCurrentSynchronizationContext when the
        /// folder is not yet loaded, so it must be built on a thread with a synchronization context
        /// (the UI thread) or that call throws.
        /// </summary>
        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken = default(CancellationToken)) {
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _entry = _pickerFolder;
            _picker = _pickerFolder.Picker;
            // A first name until the folder is loaded; OnLoad replaces it with DisplayName.
            Name = _pickerFolder.Name;
            SortGroup = SortGroup.Folder;
            // If the folder is already loaded, OnLoad runs synchronously inside the constructor.
            LoadAsync(false);
        }

        /// <summary>
        /// With refresh true, or when the folder is not yet loaded, Load runs and on success the
        /// method calls itself with refresh false, which then reaches OnLoad: refresh true → Load →
        /// LoadAsync(false) → Loaded → OnLoad. If Load fails or is cancelled, nothing happens and
        /// the row keeps its earlier values.
        /// </summary>
        public void LoadAsync(bool refresh) {
            if (refresh || !_pickerFolder.Loaded) {
                _pickerFolder.Load().ContinueWith(task => {
                    if (task.Status == TaskStatus.RanToCompletion) {
                        LoadAsync(false);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            } else {
                OnLoad();
            }
        }

        void OnLoad() {
            // _picker and _entry are read again here because Rename replaces _pickerFolder with
            // the folder it returns. InvalidateIcon then makes the icon be fetched again for the
            // new state.
            _picker = _pickerFolder.Picker;
            _entry = _pickerFolder;
            Name = _pickerFolder.DisplayName;
            Type = _pickerFolder.TypeName;
            Time = _pickerFolder.ModifiedDate;
            SortGroup = _pickerFolder.SortGroup;
            InvalidateIcon();
        }

        public IPickerFolder PickerFolder => _pickerFolder;

        /// <summary>
        /// The setter raises the change so bindings pick up a new collection. ListAsync does not
        /// use it: it clears and refills the same instance.
        /// </summary>
        public override UIObjects Entries {
            get => _entries;
            protected set {
                _entries = value;
                Notify("Entries");
            }
        }

        /// <summary>
        /// Whether the folder's entries have been listed once.
        /// </summary>
        public bool IsListed {
            get => _isListed;
            private set {
                // Raises the change only when the value really changes, so setting it to true a
                // second time after a refresh sends nothing.
                if (_isListed != value) {
                    _isListed = value;
                    Notify("IsListed");
                }
            }
        }

        public override bool IsShowOnTreeView => true;

        /// <summary>
        /// False for a name-only row, whose _entry is null; SupportCopy below follows the same
        /// rule.
        /// </summary>
        public override bool SupportMove => _entry != null && _entry.SupportMove;

        public override bool SupportCopy => _entry != null && _entry.SupportCopy;

        /// <summary>
        /// Lists the folder: its entries become the folder's files and subfolders, in the order
        /// the place gives them. Runs its continuation on the caller's (UI) context.
        /// </summary>
        public Task ListAsync(CancellationToken cancellationToken) {
            return Task.Factory.StartNewTCS(tcs => {
                // No owner window and a null second argument go to List. The child rows get the
                // same token.
                _pickerFolder.List(IntPtr.Zero, null, cancellationToken).ContinueWithTCSTaskInContext(tcs, task => {
                    switch (task.Status) {
                        case TaskStatus.RanToCompletion:
                            // The rows are cleared only on success. After a fault or a
                            // cancellation the earlier entries stay.
                            Entries.Clear();
                            foreach (var entry in task.Result) {
                                // An entry that is neither a file nor a folder is skipped. Each
                                // folder row gets this folder as Parent and starts its own load in
                                // its constructor.
                                if (entry is IPickerFile) {
                                    Entries.Add(new WpfCloudFile(entry as IPickerFile, cancellationToken));
                                } else if (entry is IPickerFolder) {
                                    Entries.Add(new WpfCloudFolder(entry as IPickerFolder, cancellationToken) { Parent = this });
                                }
                            }
                            // Set before SetResult, so code that continues after the task sees
                            // IsListed already true.
                            IsListed = true;
                            tcs.SetResult();
                            break;
                        case TaskStatus.Faulted:
                            // The task faults with the list's first inner exception, not with the
                            // AggregateException. Any status other than success or fault ends as
                            // cancelled.
                            tcs.SetException(task.Exception.InnerException);
                            break;
                        default:
                            tcs.SetCanceled();
                            break;
                    }
                });
            });
        }

        public override Task Rename(string newFileName) {
            // If the place cannot rename, the result is an already completed task: no error, and
            // the name does not change.
            if (!_pickerFolder.SupportRename) {
                return Task.Factory.CompletedTask();
            }
            return Task.Factory.StartNewTCS(tcs => {
                _pickerFolder.Rename(newFileName).ContinueWithTCSTaskInContext(tcs, task => {
                    if (task.Status == TaskStatus.RanToCompletion) {
                        // The rename returns the folder as it is after the change, and that folder
                        // becomes the one the row wraps.
                        _pickerFolder = task.Result as IPickerFolder;
                        OnLoad();
                        tcs.SetResult();
                    } else {
                        // OnLoad also runs after a failure, so the row shows the folder's
                        // unchanged name again. A CloudOperationIgnoredByUserException gives a
                        // cancelled task rather than a faulted one.
                        OnLoad();
                        if (task.Status == TaskStatus.Faulted && !(task.Exception.InnerException is CloudOperationIgnoredByUserException)) {
                            tcs.SetException(task.Exception.InnerException);
                        } else {
                            tcs.SetCanceled();
                        }
                    }
                });
            });
        }

        public override Task Delete() {
            // Unlike Rename, a place that cannot delete gives a faulted task
            // (CloudDeleteNotSupportException), not a silent no-op.
            return _pickerFolder.SupportDelete ? _pickerFolder.Delete() : Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task MoveToRecycleBin(IntPtr owner) {
            // Also gated on SupportDelete: there is no separate flag for the recycle bin.
            return _pickerFolder.SupportDelete ? _pickerFolder.MoveToRecycleBin(owner) : Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
        }

        public override Task Move(WpfCloudFolder folder) {
            // The move goes to the target's folder, so the target must be a row built from a
            // folder, since a name-only row's PickerFolder is null.
            return _pickerFolder.SupportMove ? _pickerFolder.Move(folder.PickerFolder) : Task.Factory.FaultedTask(new CloudMoveNotSupportException());
        }

        /// <summary>
        /// The folder this one was listed in (null for a place's root and a folder opened alone).
        /// </summary>
        public WpfCloudFolder Parent { get; internal set; }

        /// <summary>
        /// Replaced by Rename on success; null for a name-only row.
        /// </summary>
        IPickerFolder _pickerFolder;
        /// <summary>
        /// Starts empty, so Entries is never null before the first listing.
        /// </summary>
        UIObjects _entries = new UIObjects();
        bool _isListed;
    }
}
