using System.Linq;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// The panel of the cloud page's breadcrumb bar: the crumbs in a row; the arrow keys move the
    /// keyboard focus to the crumb before or after the focused one.
    /// </summary>
    public class BreadcrumbBarStackPanel : StackPanel
    {
        public BreadcrumbBarStackPanel()
        {
            Orientation = Orientation.Horizontal;
        }

        public void DoLeftArrow()
        {
            MoveFocus(-1);
        }

        public void DoRightArrow()
        {
            MoveFocus(1);
        }

        private void MoveFocus(int step)
        {
            var crumbs = InternalChildren.OfType<ListBoxItem>().ToList();
            int next = crumbs.FindIndex(crumb => crumb.IsKeyboardFocusWithin) + step;
            if (next >= 0 && next < crumbs.Count)
                crumbs[next].Focus();
        }
    }
}
