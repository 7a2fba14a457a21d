/*
 * Breadcrumb list box that hands drag-and-drop on its navigation items to a shared
 * CloudDragDropListBoxHelper and asks the breadcrumb view model for an ellipsis entry when the
 * breadcrumb panel raises its routed event. Each navigation item's drop target is the
 * NavigateTargetFolder of its WpfNavigateEntry data context. Init must supply the helper before
 * any handler fires, because the handlers dereference it without a null check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;
using BreadcrumbBarRoutedEventArgs = CloudStoragePicker.V230.WPFUI.BreadcrumbBarRoutedEventArgs;

namespace CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Interaction logic for BreadcrumbControl.xaml
    /// </summary>
    public partial class BreadcrumbControl : ListBox
    {
        /// <summary>
        /// Stays null until Init runs, and it is the only link from this control to the view model.
        /// </summary>
        private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper;

        public BreadcrumbControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null before Init, instead of throwing.
        /// </summary>
        public IFilePaneCloudViewModel ViewModel
        {
            get { return (_cloudDragDropListBoxHelper != null) ? _cloudDragDropListBoxHelper.ViewModel : null; }
        }

        public void Init(CloudDragDropListBoxHelper cloudDragDropListBoxHelper)
        {
            _cloudDragDropListBoxHelper = cloudDragDropListBoxHelper;
        }

        // Add the ellipsis entry
        private void AddEllipseChildHandler(object sender, RoutedEventArgs e)
        {
            // Acts only on events raised by a BreadcrumbBarStackPanel, so the same routed event
            // coming from other elements is ignored.
            if (e.Source is BreadcrumbBarStackPanel)
            {
                // Adds only one ellipsis entry: while the view model already holds one, later
                // events do nothing.
                if (_cloudDragDropListBoxHelper.ViewModel.BreadcrumbViewModel.GetEllipseEntry() == null)
                {
                    // The event is expected to be a BreadcrumbBarRoutedEventArgs whose Element is
                    // a ListBoxItem, and that item's Content becomes the ellipsis entry's content.
                    BreadcrumbBarRoutedEventArgs breadcrumbEventArgs = e as BreadcrumbBarRoutedEventArgs;
                    ListBoxItem targetItem = breadcrumbEventArgs.Element as ListBoxItem;
                    _cloudDragDropListBoxHelper.ViewModel.BreadcrumbViewModel.AddEllipseEntry(targetItem.Content);
                }
            }
        }

        private void NavigateItem_DragOver(object sender, DragEventArgs e)
        {
            // The sender's DataContext must be a WpfNavigateEntry, and its target folder is what
            // the effect is computed against.
            WpfCloudFolder entry = ((WpfNavigateEntry)((FrameworkElement)sender).DataContext).NavigateTargetFolder;
            _cloudDragDropListBoxHelper.SetDragOverEffects(entry, e);
        }

        private void NavigateItem_Drop(object sender, DragEventArgs e)
        {
            WpfCloudFolder targetFolder = ((WpfNavigateEntry)((FrameworkElement)sender).DataContext).NavigateTargetFolder;
            _cloudDragDropListBoxHelper.HandleDrop(targetFolder, e);
        }

        /// <summary>
        /// Enter and leave need no target entry, so they are passed straight to the helper, which
        /// marks them handled.
        /// </summary>
        private void All_DragEnter(object sender, DragEventArgs e)
        {
            _cloudDragDropListBoxHelper.All_DragEnter(sender, e);
        }

        private void All_DragLeave(object sender, DragEventArgs e)
        {
            _cloudDragDropListBoxHelper.All_DragLeave(sender, e);
        }

    }
}
