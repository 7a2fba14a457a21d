using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using CloudStoragePicker;
using MessageId = CloudStoragePickerPaneUI.V250.WPFUI.MessageId;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the V250/V260 entries the native host calls (PaneHost): holds the pane's context,
    /// filled with the host's places, and the two panes the host puts in its window sources (the
    /// file pane, and the frame whose pages are the action pane's: its root page, then the pages
    /// it opens), and takes the host's window messages (the wire ids of MessageId) for them.
    /// </summary>
    public abstract class PaneHostBase<TRootContext, TFilePane, TActionPane>
        where TRootContext : WpfFileRootContextBase
        where TFilePane : FilePaneViewBase
        where TActionPane : Page
    {
        protected PaneHostBase(TRootContext rootContext, TFilePane filePane, TActionPane actionPane, IconImages iconImages,
            PickerDisplayLocations displayLocations, ulong pickerCapability, bool isAnimation)
        {
            RootContext = rootContext;
            FilePane = filePane;
            ActionPane = actionPane;
            ActionPaneFrame = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
            ActionPaneFrame.Navigate(actionPane);
            rootContext.IconImages = iconImages;
            rootContext.PickerDisplayLocations = displayLocations;
            rootContext.PickerCapability = pickerCapability;
            rootContext.IsAnimation = isAnimation;
        }

        public TRootContext RootContext { get; private set; }

        public TFilePane FilePane { get; private set; }

        public TActionPane ActionPane { get; private set; }

        public Frame ActionPaneFrame { get; private set; }

        /// <summary>
        /// The hook the host adds to the panes' window sources (HwndSourceHook form): a MessageId
        /// is handled and marked so.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (Enum.IsDefined(typeof(MessageId), msg))
                handled = HandleMessage((MessageId)msg, wParam, lParam);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Hands one host message to the pane code that handles it; false for a message the
        /// version's panes don't take.
        /// </summary>
        public virtual bool HandleMessage(MessageId id, IntPtr wParam, IntPtr lParam)
        {
            bool flag = wParam != IntPtr.Zero;
            // A refresh for a root page that isn't shown changes nothing.
            var rootPage = FilePane.RootPageHandlers ?? new RootPageHandlers();
            switch (id)
            {
                case MessageId.ID_FILESPANE_REFRESH_RECENT_ZIP_FILES:
                    rootPage.RefreshRecentArchives?.Invoke();
                    return true;
                case MessageId.ID_FILESPANE_REFRESH_QUICK_ACCESS_FILES:
                    rootPage.RefreshPins?.Invoke();
                    return true;
                case MessageId.ID_FILESPANE_REFRESH_CLOUD_PROVIDER:
                case MessageId.ID_ACCOUNT_CHANGES:
                    rootPage.RefreshPlaces?.Invoke(true);
                    return true;
                case MessageId.ID_WPFPANE_UPDATE_CLOUD_STATES:
                    // lParam: the provider whose accounts changed state, or none for all of them.
                    int provider = lParam.ToInt32();
                    if (provider == 0)
                        rootPage.RefreshPlaces?.Invoke(false);
                    else
                        rootPage.UpdateCloudState?.Invoke(provider, Array.Exists(PickerManager.Instance.GetPickers(provider), picker => PickerManager.Instance.IsAuthorized(picker)));
                    return true;
                case MessageId.ID_WPFPANE_SET_ORIENTATION:
                    RootContext.IsLandscape = flag;
                    rootPage.SetOrientation?.Invoke(flag);
                    return true;
                case MessageId.ID_SCROLLBAR_MODE_CHANGED:
                    FilePane.SetMode(flag);
                    return true;
                case MessageId.ID_WPFPANE_SET_ANIMATION:
                    RootContext.IsAnimation = flag;
                    return true;
                case MessageId.ID_ENABLE_PREVIEW:
                    RootContext.IsPreviewEnabled = flag;
                    return true;
                case MessageId.ID_FILESPANE_SET_MAXIMIZE:
                    RootContext.IsExpand = flag;
                    return true;
            }
            // The cloud page's jobs, when a tab shows one.
            var cloudPage = FilePane.CurrentCloudPage;
            if (cloudPage == null)
                return false;
            switch (id)
            {
                case MessageId.ID_ACTIONPANE_GET_DOWNLOAD_LIST:
                    cloudPage.HandSelectionToHost(lParam);
                    return true;
                case MessageId.ID_FILEPANE_NEW_FOLDER:
                    cloudPage.NewFolder();
                    return true;
                case MessageId.ID_FILEPANE_PROPERTIES:
                    cloudPage.ShowProperties();
                    return true;
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FOLDER:
                case MessageId.ID_FILEPANE_REFRESH_CLOUD_FILES_LIST:
                    cloudPage.Refresh();
                    return true;
                case MessageId.ID_FILEPANE_EXECUTE_UNDO:
                    cloudPage.Undo();
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// The cloud page's jobs the host asks for by message: its selection handed to the host (the
    /// download list for the host's lParam), a new folder, the selection's properties, the folder
    /// listed again, the last change undone.
    /// </summary>
    public interface ICloudPageHostCommands
    {
        void HandSelectionToHost(IntPtr lParam);

        void NewFolder();

        void ShowProperties();

        void Refresh();

        void Undo();
    }
}
