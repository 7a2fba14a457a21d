using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;
using CloudStoragePicker.V220.WPFUI.View;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's root page (see ActionPaneRootOptionsViewModelCore): its switches tell the
    /// host their state and open their setting pages, its share buttons open the share pages; the
    /// preview buttons use their own callbacks. A page's job runs with the pane's cursor busy and
    /// ends a failure in its message.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewModel : ActionPaneRootOptionsViewModelCore<IWpfCallback, IWpfNotificationManager, ActionPaneButtonID>
    {
        private ActionPaneRootViewCommandModel _viewModelCommands;

        public ActionPaneRootViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, true)
        {
        }

        public ActionPaneRootViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneRootViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        protected override void OnActionButtonClick(ActionPaneButtonID id)
        {
            _callback.OnActionButtonClick(id);
        }

        /// <summary>
        /// Handed on to the setting pages' scroll viewers.
        /// </summary>
        public ISlideScrollBarNotifier SlideScrollBarNotifier { get; set; }

        public ToggleSlider EncryptButton
        {
            set { Join(value, ActionPaneButtonID.EncryptButton, button => Page(new ActionPaneEncryptSettingView(), page => page.InitDataContext(SlideScrollBarNotifier, _owner, _callback, IsAnimated, button))); }
        }

        public ToggleSlider PDFButton
        {
            set { Join(value, ActionPaneButtonID.PDFButton, button => Page(new ActionPanePDFSettingView(), page => page.InitDataContext(SlideScrollBarNotifier, _owner, IsAnimated, button))); }
        }

        public ToggleSlider ResizeButton
        {
            set { Join(value, ActionPaneButtonID.ResizeButton, button => Page(new ActionPaneResizeSettingView(), page => page.InitDataContext(SlideScrollBarNotifier, _owner, IsAnimated, button))); }
        }

        public ToggleSlider ConvertButton
        {
            set { Join(value, ActionPaneButtonID.ConvertPhotosButton, button => Page(new ActionPaneConvertSettingView(), page => page.InitDataContext(SlideScrollBarNotifier, _owner, IsAnimated, button))); }
        }

        public ToggleSlider RemoveButton
        {
            set { Join(value, ActionPaneButtonID.RemovePeronalDataButton, button => Page(new ActionPaneRemoveSettingView(), page => page.InitDataContext(SlideScrollBarNotifier, _owner, IsAnimated, button))); }
        }

        /// <summary>
        /// This version has no watermark setting page: the switch only tells the host.
        /// </summary>
        public ToggleSlider WatermarkButton
        {
            set { ActionPaneSwitch.Join(value, state => _callback.OnActionButtonStateChange(ActionPaneButtonID.WatermarkButton, state), null); }
        }

        /// <summary>
        /// A switch tells the host its new state; switching one on opens its setting page (made
        /// for the switch).
        /// </summary>
        private void Join(ToggleSlider button, ActionPaneButtonID id, Func<ToggleSlider, Page> makeSetting)
        {
            ActionPaneSwitch.Join(button, state => _callback.OnActionButtonStateChange(id, state), () => Navigate(() => makeSetting(button)));
        }

        /// <summary>
        /// Opens a page of the pane (when the pane is shown in a frame).
        /// </summary>
        private void Navigate(Func<Page> makePage)
        {
            if (NavigationService != null)
                NavigationService.Navigate(makePage());
        }

        private static T Page<T>(T page, Action<T> init) where T : Page
        {
            init(page);
            return page;
        }

        /// <summary>
        /// The share page opens: the notification manager's instant message services and contacts.
        /// </summary>
        public void ClickInstantMessageButtonAction(object parameter)
        {
            Navigate(() => Page(new ActionPaneShareIMView(), page => page.InitDataContext(_owner, _callback, IsAnimated, _ntfMgr)));
        }

        /// <summary>
        /// The share page opens: the notification manager's social media services.
        /// </summary>
        public void ClickSocialMediaButtonAction(object parameter)
        {
            Navigate(() => Page(new ActionPaneShareSMView(), page => page.InitDataContext(_owner, _callback, IsAnimated, _ntfMgr)));
        }

        /// <summary>
        /// Opens the options menu (encrypt, PDF, watermark...) under its button.
        /// </summary>
        public void ClickOptionsButtonAction(Button button, ContextMenu contextMenu)
        {
            contextMenu.PlacementTarget = button;
            contextMenu.Placement = PlacementMode.Bottom;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Shows the next (true) or previous (false) file in the preview.
        /// </summary>
        public void ClickPreviewChangeButtonAction(bool next)
        {
            _callback.OnActionPanePreviewSelectChange(next);
        }

        public void ClickMaximizePreiviewButtonAction(bool expand)
        {
            _callback.OnActionPreviewButton(expand);
        }
    }
}
