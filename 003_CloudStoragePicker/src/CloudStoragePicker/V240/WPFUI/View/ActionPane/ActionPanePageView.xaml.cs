using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePicker.V240.WPFUI.View.ActionPane
{
    /// <summary>
    /// A page of the action pane beside the root page: a transform's settings, or a share to
    /// instant messaging or social media. The page slides in over the root page and out again
    /// before it goes back; its view model's type picks what it shows.
    /// </summary>
    public partial class ActionPanePageView : ViewBase
    {
        public ActionPanePageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The settings page of a transform (its button's id); null for a button without one.
        /// </summary>
        internal static ActionPanePageView Setting(ActionPaneButtonID id, IntPtr owner, IWpfCallback callback, bool isAnimation)
        {
            var page = new ActionPanePageView();
            Action<bool> cursor = page.AdjustPaneCursor;
            Action<bool, EventHandler, bool> slide = page.Slide;
            switch (id)
            {
                case ActionPaneButtonID.EncryptButton:
                    return page.Show(new ActionPaneEncryptSettingViewModel(owner, callback, cursor, isAnimation, slide));
                case ActionPaneButtonID.PDFButton:
                    return page.Show(new ActionPanePDFSettingViewModel(owner, callback, cursor, isAnimation, slide));
                case ActionPaneButtonID.CombinePDFButton:
                    return page.Show(new ActionPaneCombinePDFSettingViewModel(owner, callback, cursor, isAnimation, slide));
                case ActionPaneButtonID.WatermarkButton:
                    return page.Show(new ActionPaneWatermarkSettingViewModel(owner, callback, cursor, isAnimation, slide));
                case ActionPaneButtonID.ResizeButton:
                    return page.Show(new ActionPaneResizeSettingViewModel(owner, callback, cursor, isAnimation, slide));
                case ActionPaneButtonID.ConvertPhotosButton:
                    return page.Show(new ActionPaneConvertSettingViewModel(owner, callback, cursor, isAnimation, slide));
                case ActionPaneButtonID.RemovePeronalDataButton:
                    var names = ((string[])page.Resources["RemovablePropertyNames"]).OrderBy(name => name);
                    return page.Show(new ActionPaneRemoveSettingViewModel(owner, callback, cursor, isAnimation, slide, names));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The share page of the host's file: to social media, or to instant messaging.
        /// </summary>
        internal static ActionPanePageView Share(bool socialMedia, IntPtr owner, IWpfCallback callback, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
        {
            var page = new ActionPanePageView();
            if (socialMedia)
                return page.Show(new ActionPaneShareSMViewModel(owner, callback, page.AdjustPaneCursor, isAnimation, ntfMgr, page.Slide, shareFilePath));
            return page.Show(new ActionPaneShareIMViewModel(owner, callback, page.AdjustPaneCursor, isAnimation, ntfMgr, page.Slide, shareFilePath));
        }

        private ActionPanePageView Show(ActionPaneViewModelBase viewModel)
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
            return this;
        }

        private void Slide(bool isAnimated, EventHandler done, bool isSlideIn)
        {
            SlideAnimation(isAnimated, done ?? delegate { }, isSlideIn, PageGrid);
        }

        protected override void AdjustPaneCursor(bool enable)
        {
            base.AdjustPaneCursor(enable);
            PageGrid.IsEnabled = enable;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ((ActionPaneViewModelBase)DataContext).NavigationService = NavigationService;
        }

        private void Groups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ActionPaneShareSMViewModel)DataContext).ViewModelCommands.ClickComboBoxCommand.Execute(sender);
        }
    }

    /// <summary>
    /// The values of a multi-binding as one command parameter (an array, in their order).
    /// </summary>
    public class CommandArguments : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
