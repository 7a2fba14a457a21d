/*
 * Code-behind for a breadcrumb ListBox that passes ellipsis requests to the breadcrumb view model
 * and drag events to a shared CloudDragDropListBoxHelper. Each crumb's DataContext is a navigate
 * entry. Its target folder becomes the drop target, so dragging over or dropping on a crumb works
 * like dragging onto that folder. Init must run before any handler fires, because the handlers use
 * the helper without a null check.
 */
using BreadcrumbBarStackPanel = CloudStoragePickerPaneUI.WPFUI.BreadcrumbBarStackPanel;
using BreadcrumbBarRoutedEventArgs = CloudStoragePickerPaneUI.WPFUI.BreadcrumbBarRoutedEventArgs;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V260.WPFUI.Model.WpfCloudFolder>;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// Interaction logic for BreadcrumbControl.xaml
    /// </summary>
    public partial class BreadcrumbControl : ListBox
    {
        private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper;

        public BreadcrumbControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null until Init supplies the helper, and the helper's view model after that.
        /// </summary>
        public IFilePaneCloudViewModel ViewModel
        {
            get
            {
                return _cloudDragDropListBoxHelper == null
                    ? null
                    : _cloudDragDropListBoxHelper.ViewModel;
            }
        }

        public void Init(CloudDragDropListBoxHelper cloudDragDropListBoxHelper)
        {
            _cloudDragDropListBoxHelper = cloudDragDropListBoxHelper;
        }

        private void AddEllipseChildHandler(object sender, RoutedEventArgs e)
        {
            // Adds the ellipsis entry at most once. It reacts only when the event comes from the
            // breadcrumb panel and the view model holds no ellipsis entry yet, and it hands over
            // the content of the item carried by the event.
            if ((e.Source is BreadcrumbBarStackPanel) &&
                (_cloudDragDropListBoxHelper.ViewModel.BreadcrumbViewModel.GetEllipseEntry() == null))
            {
                BreadcrumbBarRoutedEventArgs arg = e as BreadcrumbBarRoutedEventArgs;
                _cloudDragDropListBoxHelper.ViewModel.BreadcrumbViewModel.AddEllipseEntry((arg.Element as ListBoxItem).Content);
            }
        }

        private void NavigateItem_DragOver(object sender, DragEventArgs e)
        {
            // The crumb under the cursor is found through its DataContext, so the drop target is
            // that crumb's folder and not the list's selection.
            var cloudEntry = (sender as FrameworkElement).DataContext as WpfNavigateEntry;

            var targetFolder = cloudEntry.NavigateTargetFolder;

            _cloudDragDropListBoxHelper.SetDragOverEffects(targetFolder, e);
        }

        private void NavigateItem_Drop(object sender, DragEventArgs e)
        {
            var cloudEntry = (sender as FrameworkElement).DataContext as WpfNavigateEntry;

            var targetFolder = cloudEntry.NavigateTargetFolder;

            _cloudDragDropListBoxHelper.HandleDrop(targetFolder, e);
        }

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
