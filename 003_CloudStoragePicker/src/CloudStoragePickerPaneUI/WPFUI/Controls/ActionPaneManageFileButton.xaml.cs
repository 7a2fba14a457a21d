/*
 * Switches the manage-file button between a text style and an icon-only style. The constructor
 * picks the first style from the stored action pane default view, where 0 means text. Later
 * LabelVisibility changes restyle ACManageFileButton through a callback registered for this type.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ActionPaneManageFileButton.xaml
    /// </summary>
    public partial class ActionPaneManageFileButton : ActionPaneCommonButton
    {
        static ActionPaneManageFileButton()
        {
            // The callback fires only when the value differs from this false default. So if the
            // constructor chose the text style, assigning false afterwards leaves the text shown.
            LabelVisibilityProperty.OverrideMetadata(typeof(ActionPaneManageFileButton),
                 new FrameworkPropertyMetadata(false, OnLabelVisibilityChanged));
        }
        public ActionPaneManageFileButton()
        {
            InitializeComponent();
            Int32 paneDefaultView = 0;
            // If the call does not write the ref value, it stays 0 and the text style is used.
            CloudStoragePicker.PickerRegeditOperationForWPF.GetActionPaneDefaultViewProperty(ref paneDefaultView, CloudStoragePicker.HostApp.GlobalKey);
           SetStyle(paneDefaultView == 0 ? true:false);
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
            (sender as ActionPaneManageFileButton).SetStyle((bool)(e.NewValue));
        }

        private void SetStyle(bool isShowText)
        {
            if (isShowText)
            {
                ACManageFileButton.Style = FindResource("ButtonTextStyle") as Style;
            }
            else
            {
                ACManageFileButton.Style = FindResource("ButtonNoTextStyle") as Style;
            }
        }
    }
}
