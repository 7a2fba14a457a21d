using System.Collections.Generic;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// The root folders a pane shows (the providers' accounts, the combined local root, the
    /// virtual roots), kept so that entries can be resolved under them. The WPF panes share one.
    /// </summary>
    public class PickerEntryParser
    {
        static readonly PickerEntryParser _wpfParser = new PickerEntryParser();

        readonly List<IPickerFolder> _roots = new List<IPickerFolder>();

        public static PickerEntryParser WpfParser
        {
            get { return _wpfParser; }
        }

        public IPickerFolder[] Roots
        {
            get { lock (_roots) return _roots.ToArray(); }
        }

        /// <summary>
        /// Adds a root; a root of the same id replaces it.
        /// </summary>
        public void AddParser(IPickerFolder root)
        {
            if (root == null)
                return;
            lock (_roots)
            {
                _roots.RemoveAll(r => r.Id == root.Id);
                _roots.Add(root);
            }
        }

        public void RemoveParser(IPickerFolder root)
        {
            if (root == null)
                return;
            lock (_roots)
                _roots.RemoveAll(r => r.Id == root.Id);
        }

        public void ClearParsers()
        {
            lock (_roots)
                _roots.Clear();
        }
    }
}
