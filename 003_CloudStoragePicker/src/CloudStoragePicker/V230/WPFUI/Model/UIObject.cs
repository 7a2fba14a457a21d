/*
 * Base of the items the panes show: an id, a name, three icon sizes and child entries, which
 * subclasses fill. IsShowOnTreeView is false unless a subclass overrides it.
 */
using System.Windows.Media;

namespace CloudStoragePicker.V230.WPFUI.Model
{
    public abstract class UIObject : ModelBase
    {
        public virtual string ID { get; }

        public virtual string Name { get; set; }

        public virtual ImageSource Icon { get; protected set; }
        public virtual ImageSource JumboIcon { get; protected set; }
        public virtual ImageSource SmallIcon { get; protected set; }

        public virtual UIObjects Entries { get; protected set; }

        public virtual bool IsShowOnTreeView { get { return false; } }

        protected UIObject()
        {
        }
    }
}
