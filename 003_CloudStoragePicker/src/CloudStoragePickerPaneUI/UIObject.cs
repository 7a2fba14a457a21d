using System.Windows.Media;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the items the file pane shows (cloud entries, roots, the loading placeholder);
    /// the icon setters are protected so only subclasses fill them.
    /// </summary>
    public abstract class UIObject : ObservableObject
    {
        public virtual string ID { get; }

        public virtual string Name { get; set; }

        public virtual ImageSource Icon { get; protected set; }
        public virtual ImageSource JumboIcon { get; protected set; }
        public virtual ImageSource SmallIcon { get; protected set; }

        public virtual UIObjects Entries { get; set; }

        /// <summary>
        /// Hidden from the tree view unless a subclass overrides this.
        /// </summary>
        public virtual bool IsShowOnTreeView { get { return false; } }

        protected UIObject()
        {
        }
    }
}
