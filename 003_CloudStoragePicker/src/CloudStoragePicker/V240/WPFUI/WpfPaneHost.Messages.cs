using System;
using System.Runtime.InteropServices;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The window messages the host sends to the panes' windows: the message number is the
    /// MessageId, wParam and lParam its arguments. A message a pane has no code for goes on to the
    /// window's default handling.
    /// </summary>
    public sealed partial class WpfPaneHost
    {
        private IntPtr OnMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = true;
            switch ((MessageId)msg)
            {
                case MessageId.ID_WPFPANE_SET_ORIENTATION:
                    RootContext.IsLandscape = wParam != IntPtr.Zero;
                    break;
                case MessageId.ID_WPFPANE_SET_ANIMATION:
                    RootContext.IsAnimation = wParam != IntPtr.Zero;
                    break;
                case MessageId.ID_FILESPANE_SET_MAXIMIZE:
                    RootContext.IsExpand = wParam != IntPtr.Zero;
                    break;
                case MessageId.ID_ENABLE_PREVIEW:
                    RootContext.IsPreviewEnabled = wParam != IntPtr.Zero;
                    break;
                case MessageId.ID_SET_SCROLLBAR_MODE:
                    // wParam points at the ScrollingMode; no scrolling mode means the bars hide.
                    FilePane.SetMode((ScrollingMode)Marshal.ReadInt32(wParam) == ScrollingMode.None);
                    break;
                case MessageId.ID_ACTIONPANE_INSTANTMESSAGING:
                case MessageId.ID_ACTIONPANE_SOCIALMEDIA:
                    // lParam: the file to share (the host's), as a string.
                    ActionPane.ViewModel.ShowSharePage((MessageId)msg == MessageId.ID_ACTIONPANE_SOCIALMEDIA,
                        lParam == IntPtr.Zero ? null : Marshal.PtrToStringUni(lParam));
                    break;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK:
                    _notificationManager?.SetWzAddrBook(lParam);
                    break;
                case MessageId.ID_ACTIONPANE_SET_WZADDRBOOK_HINST:
                    _notificationManager?.SetWzAddrBookHinst(lParam);
                    break;
                default:
                    handled = false;
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
