/*
 * Builds the action pane's first page as a vertical stack of rows, one for each transform. Each
 * row has a switch that reports its state to the host through the callback, and a "..." button
 * that opens that transform's settings page in the hosting frame. Each settings page is given its
 * row's switch, and the encrypt page also gets the callback. PaneHost calls InitDataContext once,
 * right after construction, and then navigates its frame to this page.
 */
using System;
using System.Windows.Controls;
using CloudStoragePicker.V225.WPFUI.Controls;
using ISlideScrollBarNotifier = CloudStoragePicker.V230.WPFUI.ISlideScrollBarNotifier;

namespace CloudStoragePicker.V225.WPFUI.View
{
    /// <summary>
    /// The root page of V225's action pane: a switch per transform (encrypt, convert to PDF,
    /// resize or convert photos, remove personal data) whose state the host is told, with a
    /// button beside it to the transform's settings page.
    /// </summary>
    public class ActionPaneRootView : ViewBase
    {
        private readonly StackPanel _rows = new StackPanel();

        public ActionPaneRootView()
        {
            Content = _rows;
        }

        /// <summary>
        /// The order of the AddSwitch calls is the order of the rows, from top to bottom.
        /// </summary>
        public void InitDataContext(IntPtr owner, IWpfCallback callback, bool isAnimation, ISlideScrollBarNotifier notifier)
        {
            // Where the policy always encrypts, the encrypt switch stays as it is.
            AddSwitch(callback, ActionPaneButtonID.EncryptButton, "Encrypt", button =>
            {
                var page = new ActionPaneEncryptSettingView();
                page.InitDataContext(notifier, owner, callback, isAnimation, button);
                return page;
            }).IsEnabled = !PickerRegeditOperation.AlwaysEncrypt();
            AddSwitch(callback, ActionPaneButtonID.PDFButton, "Convert to PDF", button =>
            {
                var page = new ActionPanePDFSettingView();
                page.InitDataContext(notifier, owner, isAnimation, button);
                return page;
            });
            AddSwitch(callback, ActionPaneButtonID.ResizeButton, "Resize photos", button =>
            {
                var page = new ActionPaneResizeSettingView();
                page.InitDataContext(notifier, owner, isAnimation, button);
                return page;
            });
            AddSwitch(callback, ActionPaneButtonID.ConvertPhotosButton, "Convert photos", button =>
            {
                var page = new ActionPaneConvertSettingView();
                page.InitDataContext(notifier, owner, isAnimation, button);
                return page;
            });
            AddSwitch(callback, ActionPaneButtonID.RemovePeronalDataButton, "Remove personal data", button =>
            {
                var page = new ActionPaneRemoveSettingView();
                page.InitDataContext(notifier, owner, isAnimation, button);
                return page;
            });
        }

        private ToggleSlider AddSwitch(IWpfCallback callback, ActionPaneButtonID id, string text, Func<ToggleSlider, Page> settings)
        {
            // ActionPaneSwitch.Join links the slider to a handler that forwards each new state to
            // the host, with this row's id captured in the closure.
            var slider = ActionPaneSwitch.Join(new ToggleSlider { Content = text }, on => callback.OnActionButtonStateChange(id, on), null);
            var options = new Button { Content = "..." };
            // The settings page is built on each click, so every visit gets a new page bound to
            // this row's slider. NavigationService is the service of the frame that shows this
            // page.
            options.Click += delegate { NavigationService.Navigate(settings(slider)); };
            var row = new DockPanel();
            // The button is docked right and added first, so the slider, added last, fills the
            // rest of the row (DockPanel's LastChildFill).
            DockPanel.SetDock(options, Dock.Right);
            row.Children.Add(options);
            row.Children.Add(slider);
            _rows.Children.Add(row);
            // The slider is returned so the caller can adjust it, as the encrypt row does with
            // IsEnabled.
            return slider;
        }
    }
}
