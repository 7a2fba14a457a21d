/*
 * Broadcasts a license-refresh command to running windows. EnumWindows visits each top-level
 * window. Each window whose class name exactly matches the main class gets WM_COMMAND with
 * IDM_OPTION_LICENSE at once. Other visible windows get it only when their class name contains one
 * of the process names for the current bitness.
 */
using System;
using System.Text;
using UXNag.Utils;

namespace UXNag.UXNagDialogs.WPFUI.ViewModel
{

    class ActivateLicenseViewModel
    {
        private const string QuavoTorMainWindowClassName = "QuavoTorWClass";
        private const int WM_COMMAND = 0x0111;
        private const int IDM_OPTION_LICENSE = 13022;
        private string[] _all64BitProcessNames = { "quavotor64", "PdfUtil64", "ImgUtil64", "SafeShare64", "Sbkup64", "DupFF64" };
        private string[] _all32BitProcessNames = { "quavotor32", "PdfUtil32", "ImgUtil32", "SafeShare32", "Sbkup32", "DupFF32" };

        public ActivateLicenseViewModel()
        { }

        /// <summary>
        /// 发送激活成功消息，让所有的WinZip进程和 Applet 更新 license state 状态
        /// </summary>
        public void NotifyAllQuavoTorAndAppletsProcessRefreshUXNagBannerState()
        {
            // Packs two 16-bit values into one word: (3 & 0xFFFF) | ((0 & 0xFFFF) << 16) = 3. The
            // value travels as EnumWindows' lparam and is forwarded as each posted message's
            // lParam.
            int launchMessage = 3;
            int activatedSuccessfully = 0;
            IntPtr wparam = (IntPtr)((launchMessage & 0xFFFF) | ((activatedSuccessfully & 0xFFFF) << 16));

            NativeMethods.EnumWindows(delegate (IntPtr hWnd, IntPtr lparam)
            {
                var className = new StringBuilder(256);
                if (NativeMethods.GetClassName(hWnd, className, className.Capacity) != 0)
                {
                    if (className.ToString() == QuavoTorMainWindowClassName)
                    {
                        // 发消息给 QuavoTor
                        NativeMethods.PostMessage(hWnd, WM_COMMAND, (IntPtr)IDM_OPTION_LICENSE, lparam);
                    }
                    else
                    {
                        // 发消息给 Applet
                        if (NativeMethods.IsWindowVisible(hWnd))
                        {
                            if (NativeMethods.Is32Bit())
                            {
                                DfsAllProcess(hWnd, className.ToString(), _all32BitProcessNames, lparam);
                            }
                            else
                            {
                                DfsAllProcess(hWnd, className.ToString(), _all64BitProcessNames, lparam);
                            }
                        }
                    }
                }
                // Returning true keeps the enumeration going over every top-level window.
                return true;
            }, wparam);
        }

        private void DfsAllProcess(IntPtr hWnd, string className, string[] allProcessNames, IntPtr lparam)
        {
            // Posts once for each contained name, so a class name that contains two listed names
            // receives two messages. PostMessage does not wait for the target window.
            foreach (var per in allProcessNames)
            {
                if (className.Contains(per))
                {
                    NativeMethods.PostMessage(hWnd, WM_COMMAND, (IntPtr)IDM_OPTION_LICENSE, lparam);
                }
            } // foreach
        }
    }
}
