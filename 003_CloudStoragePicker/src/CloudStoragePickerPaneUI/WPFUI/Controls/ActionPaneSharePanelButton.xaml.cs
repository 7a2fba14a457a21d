/*
 * Gives the share button the same text or icon-only switching as the manage-file button. The
 * stored action pane default view picks the first style, with 0 meaning text, and LabelVisibility
 * changes restyle ACShareButton afterwards.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ActionPaneSharePanelButton.xaml
    /// </summary>
    public partial class ActionPaneSharePanelButton : ActionPaneCommonButton
    {

        static ActionPaneSharePanelButton()
        {
            // Overriding per type keeps this callback off other ActionPaneCommonButton subclasses.
            // With a false default, assigning false after construction fires nothing.
            LabelVisibilityProperty.OverrideMetadata(typeof(ActionPaneSharePanelButton),
                 new FrameworkPropertyMetadata(false, OnLabelVisibilityChanged));
        }
        public ActionPaneSharePanelButton()
        {
            InitializeComponent();
            Int32 paneDefaultView = 0;
            CloudStoragePicker.PickerRegeditOperationForWPF.GetActionPaneDefaultViewProperty(ref paneDefaultView, CloudStoragePicker.HostApp.GlobalKey);
            SetStyle(paneDefaultView == 0 ? true : false);
        }
        public bool LabelVisibility
        {
            get
            {
                return (bool)GetValue(LabelVisibilityProperty);
            }
            set
            {
                SetValue(LabelVisibilityProperty, value);
            }
        }
        private static void OnLabelVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ActionPaneSharePanelButton).SetStyle((bool)(e.NewValue));
        }

        /// <summary>
        /// FindResource throws instead of returning null for an unknown key, so both style keys
        /// must resolve from this control's resource scope.
        /// </summary>
        private void SetStyle(bool isShowText)
        {
            if (isShowText)
            {
                ACShareButton.Style = FindResource("ButtonTextStyle") as Style;
            }
            else
            {
                ACShareButton.Style = FindResource("ButtonNoTextStyle") as Style;
            }
        }
    }
}
