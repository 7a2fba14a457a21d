namespace CloudStoragePickerPaneUI.WPFUI.View.ActionPane
{
    /// <summary>
    /// The action pane's first page: its buttons bind the root page model's commands.
    /// </summary>
    public partial class ActionPaneRootView : ActionPaneViewBase
    {
        public ActionPaneRootView()
        {
            InitializeComponent();
        }
    }
}
