using System.Linq;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.View;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using ViewPropertyName = CloudStoragePicker.V230.WPFUI.ViewPropertyName;
using TableViewColumnsPropertyName = CloudStoragePicker.V230.WPFUI.TableViewColumnsPropertyName;
using TableViewColumns = CloudStoragePicker.V230.WPFUI.TableViewColumns;

namespace CloudStoragePicker.V225.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// The cloud page's file list (its DataContext is the folder it shows), laid out by
    /// CloudListViewLayout in the view and columns of the pane's context.
    /// </summary>
    public class CloudListViewControl : FilePaneListView
    {
        private FilePaneCloudViewModel Page => PageViewModel as FilePaneCloudViewModel;

        public void ChangeView(ViewPropertyName view) =>
            CloudListViewLayout.ChangeView(this, (int)view, TableViewColumns.LayoutColumns(Page.RootContext.ColumnsPropertyName));

        /// <summary>
        /// Called before the context takes the column's change.
        /// </summary>
        public void ShowColumn(TableViewColumnsPropertyName column, bool isShow) =>
            CloudListViewLayout.ShowColumn(this, TableViewColumns.LayoutColumns(Page.RootContext.ColumnsPropertyName), TableViewColumns.LayoutColumns(column), isShow);

        public override DownloadList CreateDownloadListForSelectedEntries() =>
            FilePaneCloudOperations.DownloadListOf(GetSelectedEntries().OfType<WpfCloudEntry>().Select(entry => entry.Entry));

        protected override FilePaneViewModelBase PageViewModel => this.FindAncestor<FilePaneCloudView>()?.DataContext as FilePaneViewModelBase;

        internal override bool? SelectedItemEditing => (SelectedItem as WpfCloudEntry)?.IsEditingNameMode ?? false;
    }
}
