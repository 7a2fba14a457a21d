using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls
{
    /// <summary>
    /// The cloud page's file list: the pane's list (CloudPaneListView) in the layout the page
    /// chooses (CloudListViewColumns).
    /// </summary>
    public class CloudListViewControl : CloudPaneListView, ICloudPageList<WpfCloudEntry, ViewPropertyName, TableViewColumnsPropertyName>
    {
        private readonly CloudListViewColumns<ViewPropertyName, TableViewColumnsPropertyName> _layout = new CloudListViewColumns<ViewPropertyName, TableViewColumnsPropertyName>();

        public void ChangeView(ViewPropertyName view) => _layout.ChangeView(this, view);

        public void ShowColumn(TableViewColumnsPropertyName column, bool isShow) => _layout.ShowColumn(this, column, isShow);
    }
}
