using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane
{
    /// <summary>
    /// The Sign PDF settings page of the action pane; its view model
    /// (ActionPaneSignPDFSettingViewModel) is its DataContext and reads the password box.
    /// </summary>
    public partial class ActionPaneSignPDFSettingView : Page
    {
        public ActionPaneSignPDFSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the user type the certificate's password again (after it was found wrong).
        /// </summary>
        public void MakePasswordControlEditable()
        {
            ContentPasswordBox.IsEnabled = true;
            ContentPasswordBox.Focus();
        }
    }
}
