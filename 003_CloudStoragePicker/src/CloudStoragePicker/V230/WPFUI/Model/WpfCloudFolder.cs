using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePicker.V230.WPFUI.Model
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
        /// Whether the folder lists no files of its own but the frequent folders (kept in their
        /// own order).
        /// </summary>
        public bool IsNotModifiedFile
        {
            get { return _pickerFolder is PickerEntry.VirtualFrequentPickerFolder || _pickerFolder is PickerEntry.FrequentPickerFolder; }
        }

        /// <summary>
        /// Whether a folder can be made in it.
        /// </summary>
        public bool SupportNewFolder
        {
            get { return _pickerFolder != null && _pickerFolder.SupportCreateFolder; }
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
