using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.V225.WPFUI.Model
{
    /// <summary>
    /// A folder shown in the panes: its picker folder (loaded on creation) and, once listed, its
    /// entries as WPF entries. A folder made from a name alone is a placeholder with no entry.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfCloudFolder : WpfCloudEntry
    {
        private readonly IPickerFolder _pickerFolder;
        private bool _isListed;

        protected WpfCloudFolder(string name)
        {
            Name = name;
        }

        /// <summary>
        /// A folder being made: shown (its name edited) before the place has it.
        /// </summary>
        public WpfCloudFolder(string name, IconImages iconImages, V230.WPFUI.ViewPropertyName view)
            : this(name)
        {
            Entries = new UIObjects();
        }

        public WpfCloudFolder(IPickerFolder pickerFolder, CancellationToken cancellationToken = default(CancellationToken))
        {
            _cancellationToken = cancellationToken;
            _pickerFolder = pickerFolder;
            _picker = pickerFolder.Picker;
            Entries = new UIObjects();
            LoadAsync(false);
        }

        public IPickerFolder PickerFolder
        {
            get { return _pickerFolder; }
        }

        /// <summary>
        /// Whether the entries have been listed.
        /// </summary>
        public bool IsListed
        {
            get { return _isListed; }
        }

        public override bool IsShowOnTreeView
        {
            get { return true; }
        }

        /// <summary>
        /// The frequent folders' roots keep their own order.
        /// </summary>
        public bool IsNotModifiedFile => _pickerFolder is PickerEntry.VirtualFrequentPickerFolder || _pickerFolder is PickerEntry.FrequentPickerFolder;

        public bool SupportNewFolder => _pickerFolder != null && _pickerFolder.SupportCreateFolder;

        /// <summary>
        /// Drops the rows of the entries moved away.
        /// </summary>
        public void ClearDeletedEntry(DownloadList moved)
        {
            for (int i = 0; i < moved.Count; i++)
            {
                var row = Entries.OfType<WpfCloudEntry>().FirstOrDefault(entry => entry.Entry != null && moved[i].entry != null && entry.Entry.Id == moved[i].entry.Id);
                if (row != null)
                    Entries.Remove(row);
            }
        }

        internal void LoadAsync(bool refresh)
        {
            if (refresh || !_pickerFolder.Loaded)
            {
                _pickerFolder.Load().ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                        LoadAsync(false);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                _entry = _pickerFolder;
                Name = _pickerFolder.DisplayName;
                Type = _pickerFolder.TypeName;
                Time = _pickerFolder.ModifiedDate;
                SortGroup = _pickerFolder.SortGroup;
                InvalidateIcon();
            }
        }

        /// <summary>
        /// Lists the folder's entries (folders and files) into Entries.
        /// </summary>
        public Task ListAsync(IntPtr owner, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _pickerFolder.List(owner, null, cancellationToken).ContinueWithTCSInContext(tcs, entries =>
                {
                    var list = new UIObjects();
                    foreach (var entry in entries)
                    {
                        if (entry is IPickerFolder)
                            list.Add(new WpfCloudFolder((IPickerFolder)entry, cancellationToken));
                        else if (entry is IPickerFile)
                            list.Add(new WpfCloudFile((IPickerFile)entry, cancellationToken));
                    }
                    Entries = list;
                    _isListed = true;
                    Notify("Entries");
                    tcs.TrySetResult();
                });
            });
        }
    }
}
