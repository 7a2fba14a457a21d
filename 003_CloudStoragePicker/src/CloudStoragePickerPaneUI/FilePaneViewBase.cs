using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using ModeChanged = CloudStoragePickerPaneUI.V250.WPFUI.ModeChanged;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the V250/V260 file pane views: tells the pane's scroll viewers when the host
    /// switches its scroll bars to auto-hide (the versions' ISlideScrollBarNotifier), and hands
    /// the pane's context the host's keyboard site once the view is in the host's window source.
    /// </summary>
    public class FilePaneViewBase : UserControl
    {
        private WpfFileRootContextBase _rootContext;

        public FilePaneViewBase()
        {
            Loaded += FilePaneViewBase_Loaded;
        }

        public event ModeChanged ModeChanged;

        /// <summary>
        /// What the host's refreshes do on the root page while it is shown (null otherwise).
        /// </summary>
        public RootPageHandlers RootPageHandlers { get; protected set; }

        /// <summary>
        /// The frame of the selected tab (the page the pane shows).
        /// </summary>
        protected virtual Frame CurrentFrame
        {
            get { return null; }
        }

        /// <summary>
        /// The cloud page the selected tab shows, for the host's messages (null on other pages).
        /// </summary>
        public ICloudPageHostCommands CurrentCloudPage
        {
            get
            {
                var page = CurrentFrame == null ? null : CurrentFrame.Content as Page;
                return page == null ? null : page.DataContext as ICloudPageHostCommands;
            }
        }

        /// <summary>
        /// Shows a page of the pane in the selected tab: the root page (with what the host's
        /// refreshes do on it) under the root's name, a cloud page under its folder's.
        /// </summary>
        protected void ShowPage(Page page, RootPageHandlers rootPage, V250.WPFUI.Model.WpfCloudEntry folder, V250.WPFUI.Model.WpfTabItem tab)
        {
            RootPageHandlers = rootPage;
            if (rootPage != null)
            {
                tab.Header = CloudStoragePicker.Properties.Resources.ROOT_NODE_FILES;
                tab.FormatReadableHeader(null);
            }
            else if (folder != null)
            {
                tab.UpdateTabItem(folder);
            }
            CurrentFrame.Navigate(page);
        }

        public void SetMode(bool autoHide)
        {
            var handler = ModeChanged;
            if (handler != null)
                handler(autoHide);
        }

        /// <summary>
        /// While a job of a page runs the pane takes no input and shows the busy cursor.
        /// </summary>
        protected void AdjustPaneCursor(bool enable)
        {
            IsEnabled = enable;
            Cursor = enable ? null : Cursors.Wait;
        }

        protected void SetRootContext(WpfFileRootContextBase rootContext)
        {
            _rootContext = rootContext;
        }

        /// <summary>
        /// The pages hand the host's keyboard site the focus when tabbing leaves the pane.
        /// </summary>
        private void FilePaneViewBase_Loaded(object sender, RoutedEventArgs e)
        {
            var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;
            if (sink != null && _rootContext != null)
                _rootContext.KeyboardInputSite = sink.KeyboardInputSite;
        }
    }

    /// <summary>
    /// The root page's jobs the host's messages ask for: refresh the recent archives, the pins,
    /// the places (with their accounts read again, or not), one provider's sign-in state, the
    /// orientation (landscape or not).
    /// </summary>
    public sealed class RootPageHandlers
    {
        public Action RefreshRecentArchives { get; set; }

        public Action RefreshPins { get; set; }

        public Action<bool> RefreshPlaces { get; set; }

        public Action<int, bool> UpdateCloudState { get; set; }

        public Action<bool> SetOrientation { get; set; }
    }
}
