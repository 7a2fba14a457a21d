/*
 * Defines a user control that exposes a button's command, text, font size, enabled state,
 * visibility flags and a geometry style as dependency properties for binding. It also supplies a
 * Custom automation peer whose localized type comes from the control's Tag. Derived buttons add
 * the LabelVisibility wrapper and override that property's metadata with their own defaults and
 * callbacks.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;


namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    public class ActionPaneCommonButton : UserControl
    {
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(ActionPaneCommonButton));

        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(bool), typeof(ActionPaneCommonButton));

        /// <summary>
        /// Unlike the other flags, this one defaults to true, so a button is enabled until a
        /// binding or setter says otherwise. The other bool properties default to false and the
        /// font size defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ButtonIsEnableProperty =
            DependencyProperty.Register("ButtonIsEnable", typeof(bool), typeof(ActionPaneCommonButton),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(object), typeof(ActionPaneCommonButton));

        public static readonly DependencyProperty ButtonTextFontSizeProperty =
            DependencyProperty.Register("ButtonTextFontSize", typeof(double), typeof(ActionPaneCommonButton));

        public static readonly DependencyProperty PanelVisibleProperty =
            DependencyProperty.Register("PanelVisible", typeof(bool), typeof(ActionPaneCommonButton));

        /// <summary>
        /// No CLR wrapper is declared here. ActionPaneManageFileButton and
        /// ActionPaneSharePanelButton each declare one and override this property's metadata for
        /// their own type to attach a style-switching callback.
        /// </summary>
        public static readonly DependencyProperty LabelVisibilityProperty =
            DependencyProperty.Register("LabelVisibility", typeof(bool), typeof(ActionPaneCommonButton));

        public static readonly DependencyProperty GeometryStyleProperty =
            DependencyProperty.Register("GeometryStyle", typeof(Style), typeof(ActionPaneCommonButton));

        public ActionPaneCommonButton()
        {
        }

        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        public bool ButtonVisibility
        {
            get => (bool) GetValue(ButtonVisibilityProperty);
            set => SetValue(ButtonVisibilityProperty, value);
        }

        public bool ButtonIsEnable
        {
            get => (bool)GetValue(ButtonIsEnableProperty);
            set => SetValue(ButtonIsEnableProperty, value);
        }

        public object ButtonText
        {
            get => GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public double ButtonTextFontSize
        {
            get => (double)GetValue(ButtonTextFontSizeProperty);
            set => SetValue(ButtonTextFontSizeProperty, value);
        }

        public bool PanelVisible
        {
            get => (bool)GetValue(PanelVisibleProperty);
            set => SetValue(PanelVisibleProperty, value);
        }

        public Style GeometryStyle
        {
            get => (Style)GetValue(GeometryStyleProperty);
            set => SetValue(GeometryStyleProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ActionPaneCommonButtonAutomationPeer(this);
        }
    }

    /// <summary>
    /// Every ActionPaneCommonButton gets this peer, including derived buttons that do not create
    /// their own.
    /// </summary>
    public class ActionPaneCommonButtonAutomationPeer : UserControlAutomationPeer
    {
        public ActionPaneCommonButtonAutomationPeer(UserControl owner) : base(owner)
        {
        }

        /// <summary>
        /// A string Tag becomes the localized control type. A null or non-string Tag falls back to
        /// the literal text "ActionPaneCommonButton", so setting Tag to a string gives each button
        /// its own announced type.
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            var name = (Owner as ActionPaneCommonButton)?.Tag as string;
            return name ?? nameof(ActionPaneCommonButton);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
