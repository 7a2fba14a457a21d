using System.Linq;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.View;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using ViewPropertyName = CloudStoragePicker.V215.WPFUI.ViewPropertyName;
using TableViewColumnsPropertyName = CloudStoragePicker.V215.WPFUI.TableViewColumnsPropertyName;

namespace CloudStoragePicker.V220.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// The cloud page's file list: the entries of the folder it shows (its DataContext), dragged
    /// out as the pane's other lists are, in the view and table columns the pane keeps.
    /// </summary>
    public class CloudListViewControl : FilePaneListView
    {
        private int _columns;

        /// <summary>
        /// The pane's view and table columns, as the page opens.
        /// </summary>
        public void InitView(ViewPropertyName view, TableViewColumnsPropertyName columns)
        {
            _columns = (int)columns;
            ChangeView(view);
        }

        public void ChangeView(ViewPropertyName view)
        {
            CloudListViewLayout.ChangeView(this, (int)view, _columns);
        }

        public void ShowColumn(TableViewColumnsPropertyName column, bool isShow)
        {
            _columns = CloudListViewLayout.ShowColumn(this, _columns, (int)column, isShow);
        }

        public override DownloadList CreateDownloadListForSelectedEntries()
        {
            return FilePaneCloudOperations.DownloadListOf(GetSelectedEntries().OfType<WpfCloudEntry>().Select(entry => entry.Entry));
        }

        protected override FilePaneViewModelBase PageViewModel
        {
            get
            {
                var page = VisualTreeHelperUtils.FindAncestor<FilePaneCloudView>(this);
                return page == null ? null : page.DataContext as FilePaneViewModelBase;
            }
        }
    }
}
