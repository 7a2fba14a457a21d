/*
 * A node of the bound tree that wraps one UIObject along with its child nodes. A new node starts
 * with one placeholder child holding WpfLoadingFolder.Instance. Init replaces the children with
 * the wrapped object's entries. The exception is a cloud folder not yet listed, where the
 * placeholder stays until Init is called again after listing.
 */
using System.Reflection;
using UIObject = CloudStoragePicker.V225.WPFUI.Model.UIObject;

namespace CloudStoragePicker.V215.WPFUI.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WpfTreeEntry : ModelBase
    {
        #region Private Fields and Constructors

        WpfTreeEntries _entries;

        UIObject _uiObject;

        private bool _isEditingNameMode;

        /// <summary>
        /// Placeholder node with no Entries list of its own.
        /// </summary>
        internal WpfTreeEntry()
        {
            _uiObject = WpfLoadingFolder.Instance;
        }

        public WpfTreeEntry(UIObject uiObject)
        {
            Entries = new WpfTreeEntries();
            Entries.Add(new WpfTreeEntry());
            Init(uiObject);
        }
        /// <summary>
        /// Init the property of the object.
        /// </summary>
        /// <param name="uiObject"></param>
        public void Init(UIObject uiObject)
        {
            // Set first, because the ReplaceWith below reads _uiObject.
            InnerUIObject = uiObject;
            var wpfCloudFolder = uiObject as WpfCloudFolder;
            if (wpfCloudFolder != null && !wpfCloudFolder.IsListed)
                return;

            //If a Cloud folder has already been listed, call Entries.ReplaceWith to update the subfolders.
            Entries.ReplaceWith(_uiObject.Entries);
        }

        #endregion Private Fields and Constructors

        #region Properties

        [Obfuscation(Exclude = true)]
        public UIObject InnerUIObject
        {
            get { return _uiObject; }
            set
            {
                if (_uiObject != value)
                {
                    _uiObject = value;
                    Notify("InnerUIObject");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfTreeEntries Entries
        {
            get { return _entries; }
            // Settable only here or in derived classes; the public constructor creates it.
            protected set
            {
                if (value != _entries)
                {
                    _entries = value;
                    Notify("Entries");
                }
            }
        }

        [Obfuscation(Exclude=true)]
        public bool IsEditingNameMode
        {
            get { return _isEditingNameMode; }
            set
            {
                if (_isEditingNameMode != value)
                {
                    _isEditingNameMode = value;
                    Notify("IsEditingNameMode");
                }
            }
        }
        #endregion Properties
    }
}
