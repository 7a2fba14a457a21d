/*
 * Defines the action pane's button controls and their accessibility peers. A base user control
 * exposes bindable dependency properties for a command, text, visibility flags and a geometry
 * style. Two derived buttons switch an inner button between a text style and a no-text style. Each
 * derived button picks its first style from a stored default view when it is built, and picks
 * again whenever LabelVisibility changes, through metadata overridden in its static constructor.
 * The peers report pane buttons as Button controls that leave the control view when collapsed, and
 * add named buttons found inside a tab control to its accessibility children.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    public class ActionPaneCommonButton : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each property starts at its type's default: null for the
        /// command, text and style, and false for the bool flags.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(ActionPaneCommonButton));
        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(bool), typeof(ActionPaneCommonButton));
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(object), typeof(ActionPaneCommonButton));
        public static readonly DependencyProperty PanelVisibleProperty =
            DependencyProperty.Register("PanelVisible", typeof(bool), typeof(ActionPaneCommonButton));
        /// <summary>
        /// The base declares no CLR wrapper for this property. Each derived button overrides its
        /// metadata and exposes its own wrapper.
        /// </summary>
        public static readonly DependencyProperty LabelVisibilityProperty =
            DependencyProperty.Register("LabelVisibility", typeof(bool), typeof(ActionPaneCommonButton));
        public static readonly DependencyProperty GeometryStyleProperty =
            DependencyProperty.Register("GeometryStyle", typeof(System.Windows.Style), typeof(ActionPaneCommonButton));

        public ActionPaneCommonButton()
            : base()
        { }

        public ICommand ButtonCommand
        {
            get { return (ICommand)this.GetValue(ButtonCommandProperty); }
            set { this.SetValue(ButtonCommandProperty, value); }
        }
        public bool ButtonVisibility
        {
            get { return (bool)this.GetValue(ButtonVisibilityProperty); }
            set { this.SetValue(ButtonVisibilityProperty, value); }
        }
        public object ButtonText
        {
            get { return this.GetValue(ButtonTextProperty); }
            set { this.SetValue(ButtonTextProperty, value); }
        }
        public bool PanelVisible
        {
            get { return (bool)this.GetValue(PanelVisibleProperty); }
            set { this.SetValue(PanelVisibleProperty, value); }
        }
        public System.Windows.Style GeometryStyle
        {
            get { return (Style)this.GetValue(GeometryStyleProperty); }
            set { this.SetValue(GeometryStyleProperty, value); }
        }
    }


    public partial class ActionPaneManageFileButton : ActionPaneCommonButton
    {
        public ActionPaneManageFileButton()
        {
            InitializeComponent();
            // Starts at 0 and is passed by ref, so if the lookup leaves it unchanged, 0 is what
            // gets compared with State_Text.
            int defaultView = 0;
            PickerRegeditOperationForWPF.GetActionPaneDefaultViewProperty(ref defaultView, HostApp.GlobalKey);
            // InitializeComponent must run first, because SetStyle uses the inner button field and
            // resources that the markup creates.
            SetStyle(defaultView == (int)ActionPaneView.State_Text);            
        }

        static ActionPaneManageFileButton()
        {
            // The override applies only to this type: the default becomes false and
            // OnLabelVisibilityChanged is attached. The callback runs only when the effective
            // value changes. For example, if the stored view chose the text style and
            // LabelVisibility is then set to false, nothing fires and the text style stays.
            ActionPaneCommonButton.LabelVisibilityProperty.OverrideMetadata(typeof(ActionPaneManageFileButton), new FrameworkPropertyMetadata(false, OnLabelVisibilityChanged));
        }

        public bool LabelVisibility
        {
            get { return (bool)this.GetValue(ActionPaneCommonButton.LabelVisibilityProperty); }
            set { this.SetValue(ActionPaneCommonButton.LabelVisibilityProperty, value); }
        }

        private static void OnLabelVisibilityChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ActionPaneManageFileButton actionPaneCommonButton = sender as ActionPaneManageFileButton;
            bool value = (bool)e.NewValue;
            // The sender is the button whose LabelVisibility changed, since the metadata was
            // overridden for this type. True selects the text style and false selects the no-text
            // style.
            actionPaneCommonButton.SetStyle(value);            
        }

        private void SetStyle(bool isShowText)
        {
            // FindResource searches this control and then up the tree and application resources,
            // and throws if the key is not found. The "as" cast yields null if the resource is not
            // a Style.
            if (isShowText)
            {
                ACManageFileButton.Style = this.FindResource("ButtonTextStyle") as System.Windows.Style;
            }
            else
            {
                ACManageFileButton.Style = this.FindResource("ButtonNoTextStyle") as System.Windows.Style;
            }
        }
       
    }

    public partial class ActionPaneSharePanelButton : ActionPaneCommonButton
    {
        /// <summary>
        /// Follows the same steps as the manage-file button, but styles ACShareButton.
        /// </summary>
        public ActionPaneSharePanelButton()
        {
            InitializeComponent();
            int defaultView = 0;
            PickerRegeditOperationForWPF.GetActionPaneDefaultViewProperty(ref defaultView, HostApp.GlobalKey);
            SetStyle(defaultView == (int)ActionPaneView.State_Text);

        }

        static ActionPaneSharePanelButton()
        {
            // Same override as for the manage-file button: default false, and the callback fires
            // only for instances of this type.
            ActionPaneCommonButton.LabelVisibilityProperty.OverrideMetadata(typeof(ActionPaneSharePanelButton), new FrameworkPropertyMetadata(false, OnLabelVisibilityChanged));
        }

        public bool LabelVisibility
        {
            get { return (bool)this.GetValue(ActionPaneCommonButton.LabelVisibilityProperty); }
            set { this.SetValue(ActionPaneCommonButton.LabelVisibilityProperty, value); }
        }

        private static void OnLabelVisibilityChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ActionPaneSharePanelButton actionPaneCommonButton = sender as ActionPaneSharePanelButton;
            bool value = (bool)e.NewValue;
            actionPaneCommonButton.SetStyle(value);
        }

        private void SetStyle(bool isShowText)
        {
            if (isShowText)
            {
                ACShareButton.Style = this.FindResource("ButtonTextStyle") as System.Windows.Style;
            }
            else
            {
                ACShareButton.Style = this.FindResource("ButtonNoTextStyle") as System.Windows.Style;
            }
        }
       
    }


    /// <summary>
    /// Replaces the default peer so this button reports through PaneButtonAutomationPeer.
    /// </summary>
    public class AutomationPeerButton : Button
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PaneButtonAutomationPeer(this);
        }
    }

    public class AutomationPeerToggleButton : ToggleButton
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new PaneButtonAutomationPeer(this);
        }
    }

    public class PaneButtonAutomationPeer : ButtonBaseAutomationPeer
    {
        public PaneButtonAutomationPeer(ButtonBase owner)
            : base(owner)
        { }

        protected override bool IsControlElementCore()
        {
            // Only a Collapsed owner drops out of the control view; Hidden and Visible owners stay
            // in it.
            return !(this.Owner.Visibility == Visibility.Collapsed);
        }
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }
    }

    public class PaneTabControlAutomationPeer : TabControlAutomationPeer
    {
        /// <summary>
        /// The caller's list is kept by reference, so later changes to it show up in
        /// GetChildrenCore. It must not be null, because its Count is read there.
        /// </summary>
        List<string> _customButtonChildrenNames;
        public PaneTabControlAutomationPeer(TabControl owner, List<string> customChildrenNames)
            : base(owner)
        {
            _customButtonChildrenNames = customChildrenNames;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Tab;
        }
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> list = base.GetChildrenCore();
            if (list == null)
            {
                // When the base finds no children, null is returned and no custom buttons are
                // added either.
                return null;
            }

            if (_customButtonChildrenNames.Count > 0)
            {
                List<AutomationPeer> listButtons = new List<AutomationPeer>();
                foreach (var childName in _customButtonChildrenNames)
                {
                    // Each name is searched for in the owner's visual tree. A name with no
                    // matching Button is skipped.
                    Button button = VisualTreeHelperUtils.FindVisualChild<Button>(this.Owner, o => o.Name == childName);
                    if (button != null)
                    {
                        AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(button);
                        listButtons.Add(peer);
                    }
                }
                // The custom button peers go after the base children, in the order of the names
                // list.
                list.AddRange(listButtons);
            }
            return list;
        }


    }

}
