/*
 * The abstract picker entries wrap a service's ICloudEntry and answer for it. Names, dates and the
 * Support flags come from the entry; rename, move, delete, listing and search call the entry's or
 * the service's tasks and wrap what comes back. BasePickerFolder caches its listed children and
 * hands them, and search results, to a caller's action through a TaskCompletionSource that the
 * action completes. Wrap builds every child through the parent folder's virtual factory methods,
 * so a folder subclass decides the type of its children. BasePickerFile adds the file size and the
 * type name the user sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// What every picker entry shares: it wraps one entry of the picker's service, and answers
    /// for it with the service's own operations; what the user may do comes from the entry's
    /// capability.
    /// </summary>
    public abstract class BasePickerEntry : IPickerEntry
    {
        /// <summary>
        /// May be null; a root entry's FullPath is then an empty string.
        /// </summary>
        protected readonly string _serviceName;
        protected readonly Picker _picker;
        protected ICloudEntry _entry;
        /// <summary>
        /// Null for a root entry, which is where FullPath stops climbing.
        /// </summary>
        protected IPickerFolder _parent;
        protected readonly IconImages _iconImages;

        protected BasePickerEntry(string serviceName, Picker picker, ICloudEntry entry, IPickerFolder parent, IconImages iconImages)
        {
            _serviceName = serviceName;
            _picker = picker;
            _entry = entry;
            _parent = parent;
            _iconImages = iconImages;
        }

        public virtual string Id { get { return _entry.Id; } }

        public virtual string Name { get { return _entry.Name; } }

        public virtual string DisplayName { get { return Name; } }

        public abstract string TypeName { get; }

        public virtual string FullPath
        {
            get
            {
                var parent = Parent;
                // Each ancestor below the root adds its name, while the root gives the service
                // name in place of its own. A file "a.txt" in folder "Docs" under the root of
                // service "Drive" gives "Drive\Docs\a.txt" on Windows.
                return parent == null ? (_serviceName ?? string.Empty) : parent.FullPath + Path.DirectorySeparatorChar + Name;
            }
        }

        /// <summary>
        /// A service entry has no path on this computer.
        /// </summary>
        public virtual string SystemPath { get { return string.Empty; } }

        public virtual string ServiceName { get { return _serviceName; } }

        /// <summary>
        /// With no entry the date is default(DateTime), which is DateTime.MinValue, rather than an
        /// exception.
        /// </summary>
        public DateTime CreateDate { get { return _entry == null ? default(DateTime) : _entry.CreateDate; } }

        public DateTime ModifiedDate { get { return _entry == null ? default(DateTime) : _entry.ModifiedDate; } }

        public abstract SortGroup SortGroup { get; }

        public ICloudEntry Entry { get { return _entry; } }

        public Picker Picker { get { return _picker; } }

        public virtual IPickerFolder Parent { get { return _parent; } }

        public IconImages IconImages { get { return _iconImages; } }

        /// <summary>
        /// The date the image was taken, once LoadDateTaken has read it.
        /// </summary>
        public DateTime? DateTaken { get; private set; }

        /// <summary>
        /// Unlike the dates, this reads the entry directly, so it needs a non-null entry.
        /// </summary>
        public virtual bool Loaded { get { return _entry.Loaded; } }

        public virtual bool CanbePin { get { return true; } }

        public virtual bool SupportCopy { get { return Can(EntryCapability.Copy); } }

        public virtual bool SupportMove { get { return Can(EntryCapability.Move); } }

        public virtual bool SupportRename { get { return Can(EntryCapability.Rename); } }

        public virtual bool SupportDelete { get { return Can(EntryCapability.Delete); } }

        public virtual bool SupportMoveToRecycleBin { get { return Can(EntryCapability.MoveToRecycleBin); } }

        public virtual bool SupportShareLink { get { return Can(EntryCapability.SharedLink); } }

        public virtual bool SupportEdit { get { return Can(EntryCapability.Edit); } }

        /// <summary>
        /// Every bit of the requested flag must be set, so for Copy|Move the entry needs both. A
        /// null entry has no capability.
        /// </summary>
        protected bool Can(EntryCapability capability)
        {
            return _entry != null && (_entry.Capability & capability) == capability;
        }

        public virtual Task Load()
        {
            return _entry.Load();
        }

        /// <summary>
        /// The entry's icon is the picker's registered icon or the system's icon of its kind:
        /// nothing is fetched.
        /// </summary>
        public virtual Task LoadIcon(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.CompletedTask();
        }

        public Task<DateTime?> LoadDateTaken(CancellationToken cancellationToken = default(CancellationToken))
        {
            // A non-null DateTaken is returned without a service call. An entry that is not
            // ICloudFileImageDateTaken gets the current value, which is null unless set. A read
            // that yields null leaves DateTaken null, so the next call asks the service again.
            var dateTaken = _entry as ICloudFileImageDateTaken;
            if (dateTaken == null || DateTaken != null)
                return Task<DateTime?>.Factory.CompletedTask(DateTaken);
            return Task<DateTime?>.Factory.StartNewTCS(tcs =>
                dateTaken.GetImageDateTaken(cancellationToken).ContinueWithTCS(tcs, date =>
                {
                    DateTaken = date;
                    tcs.TrySetResult(date);
                }));
        }

        /// <summary>
        /// owner is not used; both overloads end in Rename(string).
        /// </summary>
        public Task<IPickerEntry> Rename(IntPtr owner, string newName)
        {
            return Rename(newName);
        }

        /// <summary>
        /// Renames the service's entry; the result is the renamed entry under the same parent.
        /// </summary>
        public virtual Task<IPickerEntry> Rename(string newName)
        {
            // The result is a new picker entry built by Wrap over the renamed service entry, with
            // this entry's parent. This object keeps its old entry.
            return Task<IPickerEntry>.Factory.StartNewTCS(tcs =>
                _entry.Rename(newName).ContinueWithTCS(tcs, renamed => tcs.TrySetResult(Wrap(renamed, _parent))));
        }

        public virtual Task Move(IPickerFolder folder)
        {
            // A null folder, or one whose Entry is not an ICloudFolder, faults the task with
            // CloudMoveNotSupportException and the service is not called.
            var target = folder == null ? null : folder.Entry as ICloudFolder;
            if (target == null)
                return Task.Factory.FaultedTask(new CloudMoveNotSupportException());
            return _entry.Move(target);
        }

        public virtual Task Delete()
        {
            return _entry.Delete();
        }

        public virtual Task MoveToRecycleBin(IntPtr owner)
        {
            return _entry.MoveToRecycleBin(owner);
        }

        /// <summary>
        /// The picker entry of a service entry under the given parent, made the way the parent
        /// makes its children.
        /// </summary>
        protected IPickerEntry Wrap(ICloudEntry entry, IPickerFolder parent)
        {
            // A BasePickerFolder parent builds the child with its virtual CreateChild methods. Any
            // other parent, null included, falls back to the picker's CreatePickerFolder and
            // CreatePickerFile. An entry that is not an ICloudFolder is cast to ICloudFile.
            var folder = parent as BasePickerFolder;
            if (entry is ICloudFolder)
                return folder != null ? folder.CreateChildPickerFolder((ICloudFolder)entry) : _picker.CreatePickerFolder((ICloudFolder)entry, parent, _iconImages);
            return folder != null ? folder.CreateChildPickerFile((ICloudFile)entry) : _picker.CreatePickerFile((ICloudFile)entry, parent, _iconImages);
        }
    }

    /// <summary>
    /// A folder of a picker. Its children are listed from the service and kept until listed again
    /// with refresh.
    /// </summary>
    public abstract class BasePickerFolder : BasePickerEntry, IPickerFolder
    {
        /// <summary>
        /// Null until a listing finishes. After that, List serves it until a refresh is asked for,
        /// and CreateFolder appends to it.
        /// </summary>
        IPickerEntry[] _children;

        protected BasePickerFolder(string serviceName, Picker picker, ICloudFolder entry, IPickerFolder parent, IconImages iconImages)
            : base(serviceName, picker, entry, parent, iconImages)
        {
        }

        public ICloudFolder Folder { get { return _entry as ICloudFolder; } }

        public override string TypeName { get { return "File folder"; } }

        public override SortGroup SortGroup { get { return SortGroup.Folder; } }

        public virtual IPickerFolder CreateChildPickerFolder(ICloudFolder entry)
        {
            return _picker.CreatePickerFolder(entry, this, _iconImages);
        }

        public virtual IPickerFile CreateChildPickerFile(ICloudFile entry)
        {
            return _picker.CreatePickerFile(entry, this, _iconImages);
        }

        /// <summary>
        /// Whether the children are listed whole (a listing hands them over only when it is done).
        /// </summary>
        public bool IsChildEntriesFullLoaded()
        {
            return _children != null;
        }

        public Task<IPickerEntry[]> List(IntPtr owner, Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken> enumAction, CancellationToken cancellationToken, bool refresh = false)
        {
            // Read once into a local, so the check and the hand-over use the same array.
            var children = _children;
            if (children != null && !refresh)
                return HandOver(children, enumAction, cancellationToken);
            // A refresh, or an empty cache, lists from the service, stores the result and then
            // hands it over.
            return Task<IPickerEntry[]>.Factory.StartNewTCS(tcs =>
                ListChildren(cancellationToken).ContinueWithTCS(tcs, entries =>
                {
                    _children = entries;
                    // The returned task completes only once the caller's action has completed its
                    // batch source.
                    HandOver(_children, enumAction, cancellationToken).TransferToTCS(tcs);
                }));
        }

        /// <summary>
        /// The folder's children as the service lists them.
        /// </summary>
        protected virtual Task<IPickerEntry[]> ListChildren(CancellationToken cancellationToken)
        {
            // Gets the service folder through GetFolder, lists it, and wraps each entry with this
            // folder as its parent.
            return Task<IPickerEntry[]>.Factory.StartNewTCS(tcs =>
                GetFolder().ContinueWithTCS(tcs, folder =>
                    folder.List(cancellationToken).ContinueWithTCS(tcs, entries =>
                        tcs.TrySetResult(entries.Select(e => Wrap(e, this)).ToArray()))));
        }

        public Task<IPickerEntry[]> SearchFiles(string name, SearchOptions searchOptions, Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken> enumAction, CancellationToken cancellationToken)
        {
            return Task<IPickerEntry[]>.Factory.StartNewTCS(tcs =>
                GetFolder().ContinueWithTCS(tcs, folder =>
                {
                    var search = folder as ICloudFolderSearchFiles;
                    // A service folder that cannot search faults the task with
                    // NotSupportedException.
                    if (search == null)
                    {
                        tcs.TrySetException(new NotSupportedException());
                        return;
                    }
                    // A service that hands its results to a batch action may return none at the end.
                    var handedOver = new List<IPickerEntry>();
                    Action<ICloudEntry[]> batchAction = null;
                    // Batches are asked for only when the caller gave an action. The flag passed
                    // to enumAction is false for these batches and true for the final hand-over.
                    if (enumAction != null)
                        batchAction = batch =>
                        {
                            var entries = batch.Select(e => WrapFound(e)).ToArray();
                            lock (handedOver)
                                handedOver.AddRange(entries);
                            // Wait blocks the thread that delivered the batch until the caller's
                            // action completes that batch's source.
                            HandOver(entries, (b, batchTcs, ct) => enumAction(b, batchTcs, false, ct), cancellationToken).Wait();
                        };
                    search.SearchFiles(name, searchOptions, batchAction, cancellationToken).ContinueWithTCS(tcs, found =>
                    {
                        // Entries already handed over in batches come first, then found entries
                        // whose Id was not among them. Batches A and B plus a final result of B
                        // and C give A, B, C, all handed over again with the flag true.
                        var all = handedOver.Concat(found.Where(e => !handedOver.Any(h => h.Id == e.Id)).Select(e => WrapFound(e))).ToArray();
                        if (enumAction == null)
                            tcs.TrySetResult(all);
                        else
                            HandOver(all, (b, batchTcs, ct) => enumAction(b, batchTcs, true, ct), cancellationToken).TransferToTCS(tcs);
                    });
                }));
        }

        /// <summary>
        /// A found entry's parent is its own folder where the service knows it, else this folder.
        /// </summary>
        IPickerEntry WrapFound(ICloudEntry entry)
        {
            var parent = entry.Parent;
            // Compared by Id; a parent with this folder's Id counts as this folder.
            if (parent == null || parent.Id == Id)
                return Wrap(entry, this);
            // Otherwise a FakePickerFolder over the entry's own parent is made its parent.
            return Wrap(entry, new FakePickerFolder(_serviceName, _picker, parent, _iconImages));
        }

        /// <summary>
        /// Hands the entries to the caller's action, and completes once the action has taken them.
        /// </summary>
        static Task<IPickerEntry[]> HandOver(IPickerEntry[] entries, Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken> enumAction, CancellationToken cancellationToken)
        {
            // Without an action, the task completes at once with the entries.
            if (enumAction == null)
                return Task<IPickerEntry[]>.Factory.CompletedTask(entries);
            var batch = new TaskCompletionSource<IPickerEntry[]>();
            enumAction(entries, batch, cancellationToken);
            // The continuation runs on any completion of the batch source, whether result, fault
            // or cancel. It always yields the entries that were handed in, and whatever the action
            // set as result is not used.
            return batch.Task.ContinueWith(t => entries, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// The service's folder this folder stands for.
        /// </summary>
        protected virtual Task<ICloudFolder> GetFolder()
        {
            // By default this is the folder's own entry. ListChildren, SearchFiles and
            // CreateFolder all go through here, so an override changes all three.
            return Task<ICloudFolder>.Factory.CompletedTask(Folder);
        }

        public virtual bool SupportCreateFolder { get { return Can(EntryCapability.MkFolder); } }

        public Task<IPickerFolder> CreateFolder(string name)
        {
            // The new folder is appended to the cached children only when a cache exists; with
            // none, the next List gets it from the service. CancellationToken.None means this call
            // cannot be cancelled.
            return Task<IPickerFolder>.Factory.StartNewTCS(tcs =>
                GetFolder().ContinueWithTCS(tcs, folder =>
                    folder.CreateFolder(name, CancellationToken.None).ContinueWithTCS(tcs, created =>
                    {
                        var child = CreateChildPickerFolder(created);
                        var children = _children;
                        if (children != null)
                            _children = children.Concat(new IPickerEntry[] { child }).ToArray();
                        tcs.TrySetResult(child);
                    })));
        }

        public virtual bool SupportLogin { get { return false; } }

        public virtual bool Loggedin { get { return true; } }

        public virtual bool HasQuota { get { return false; } }

        public long? QuotaTotal { get; protected set; }

        public long QuotaUsed { get; protected set; }

        public long QuotaFree { get; protected set; }

        /// <summary>
        /// Reads the account's quota from the service.
        /// </summary>
        public virtual Task GetQuota()
        {
            // QuotaTotal is nullable and takes the service's total as it comes; QuotaUsed and
            // QuotaFree take used and available.
            return Task.Factory.StartNewTCS(tcs =>
                _picker.Service.GetQuota().ContinueWithTCS(tcs, quota =>
                {
                    QuotaTotal = quota.total;
                    QuotaUsed = quota.used;
                    QuotaFree = quota.available;
                    tcs.TrySetResult();
                }));
        }

        public virtual Task EmptyTrash()
        {
            var service = _picker.Service;
            // Without empty-trash support, the task faults with CloudDeleteNotSupportException and
            // the service is not called.
            if (!service.IsEmptyTrashSupport)
                return Task.Factory.FaultedTask(new CloudDeleteNotSupportException());
            return service.EmptyTrash();
        }
    }

    /// <summary>
    /// A file of a picker.
    /// </summary>
    public abstract class BasePickerFile : BasePickerEntry, IPickerFile
    {
        protected BasePickerFile(string serviceName, Picker picker, ICloudFile entry, IPickerFolder parent, IconImages iconImages)
            : base(serviceName, picker, entry, parent, iconImages)
        {
        }

        /// <summary>
        /// Null when the entry is not an ICloudFile; FileSize reads through it.
        /// </summary>
        public ICloudFile File { get { return _entry as ICloudFile; } }

        public long FileSize { get { return File.FileSize; } }

        /// <summary>
        /// The type the user sees: the extension's, as the shell names an unregistered one.
        /// </summary>
        public override string TypeName
        {
            get
            {
                // The text after the last dot, in upper case, followed by " File". So "report.pdf"
                // gives "PDF File", "archive.tar.gz" gives "GZ File", and a name with no extension
                // gives "File".
                var extension = Path.GetExtension(Name);
                return string.IsNullOrEmpty(extension) ? "File" : extension.Substring(1).ToUpperInvariant() + " File";
            }
        }

        public override SortGroup SortGroup { get { return SortGroup.Files; } }

        /// <summary>
        /// A service file is no shortcut: it has no target on this computer.
        /// </summary>
        public virtual string TargetSystemPath { get { return string.Empty; } }

        /// <summary>
        /// These two flags and TargetShellItem all say the file is no shortcut: it has no
        /// file-system target and no shell item.
        /// </summary>
        public virtual bool TargetIsFileSystemFile { get { return false; } }

        public virtual bool TargetIsFileSystemFolder { get { return false; } }

        public virtual ShellAPI.IShellItem TargetShellItem { get { return null; } }
    }
}
