/*
 * A reusable pane button that exposes five dependency properties so markup can bind them: a
 * command, two bool flags, an image, and content that may be any object. The class itself holds no
 * logic, so each behaviour tied to these values must come from the control's markup or from
 * whatever binds to it. None of the registrations supply metadata, which means there are no
 * default-value overrides and no change callbacks.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class ActionPaneCommonButton : UserControl
    {
        public ActionPaneCommonButton()
        {
        }

        /// <summary>
        /// Without metadata the command stays null until it is set or bound, and a change raises no
        /// callback in this class.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(ActionPaneCommonButton));
        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        /// <summary>
        /// Typed as bool rather than Visibility, so it defaults to false; a binding from this to a
        /// Visibility target needs a converter.
        /// </summary>
        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(bool), typeof(ActionPaneCommonButton));
        public bool ButtonVisibility
        {
            get { return (bool)GetValue(ButtonVisibilityProperty); }
            set { SetValue(ButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// This is usually refer to string
        /// the reason that this property is not a string
        /// is that localizable string need to use this format: {x:Static p:Resources.RENAMEITEMINPANE}
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty = 
            DependencyProperty.Register(
            "ButtonText", 
            typeof(object), typeof(ActionPaneCommonButton));

        public object ButtonText
        {
            get { return GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        /// <summary>
        /// Holds an ImageSource object; a string assigned in XAML reaches it through WPF's
        /// ImageSource type converter.
        /// </summary>
        public static readonly DependencyProperty ImageSourceUriProperty =
            DependencyProperty.Register("ImageSourceUri", typeof(ImageSource), typeof(ActionPaneCommonButton));
        public ImageSource ImageSourceUri
        {
            get { return (ImageSource)GetValue(ImageSourceUriProperty); }
            set { SetValue(ImageSourceUriProperty, value); }
        }

        /// <summary>
        /// A second bool flag, also false by default, that is separate from ButtonVisibility.
        /// </summary>
        public static readonly DependencyProperty PanelVisibleProperty =
            DependencyProperty.Register("PanelVisible", typeof(bool), typeof(ActionPaneCommonButton));
        public bool PanelVisible
        {
            get { return (bool)GetValue(PanelVisibleProperty); }
            set { SetValue(PanelVisibleProperty, value); }
        }
    }
}
