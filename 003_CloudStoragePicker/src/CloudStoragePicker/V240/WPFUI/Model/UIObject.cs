using System.Windows.Media;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    /// <summary>
    /// Base for items shown in the pane's tree and lists.
    /// </summary>
    public abstract class UIObject : ObservableObject
    {
        public virtual string ID { get; }

        public virtual string Name { get; set; }

        public virtual ImageSource Icon { get; protected set; }
        public virtual ImageSource JumboIcon { get; protected set; }
        public virtual ImageSource SmallIcon { get; protected set; }

        /// <summary>
        /// The children; WpfDataManager sets the roots' entries from outside.
        /// </summary>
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
