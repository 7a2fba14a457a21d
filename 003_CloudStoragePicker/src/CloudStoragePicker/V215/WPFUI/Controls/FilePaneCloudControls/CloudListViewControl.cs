using System.Linq;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.View;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// The cloud page's file list (the entries of the folder in its DataContext), dragged out as
    /// the pane's lists are; its views and table columns are CloudListViewLayout's.
    /// </summary>
    public class CloudListViewControl : FilePaneListView
    {
        private int _columns;

        public void InitView(ViewPropertyName view, TableViewColumnsPropertyName columns)
        {
            _columns = (int)columns;
            CloudListViewLayout.ChangeView(this, (int)view, _columns);
        }

        public void ChangeView(ViewPropertyName view) => CloudListViewLayout.ChangeView(this, (int)view, _columns);

        public void ShowColumn(TableViewColumnsPropertyName column, bool isShow) => _columns = CloudListViewLayout.ShowColumn(this, _columns, (int)column, isShow);

        public override DownloadList CreateDownloadListForSelectedEntries() =>
            FilePaneCloudOperations.DownloadListOf(GetSelectedEntries().OfType<WpfCloudEntry>().Select(entry => entry.Entry));

        protected override FilePaneViewModelBase PageViewModel => VisualTreeHelperUtils.FindAncestor<FilePaneCloudView>(this)?.DataContext as FilePaneViewModelBase;
    }
}
