// Stands in for the native host program's part of the bridge module: its C++ half creates the
// glue's classes and hands them on. "cloud": a native cloud callback (EldaRexCloudCallback: its
// vtable slot, then the WXF API version it speaks) is registered with EldaRex.CloudCallback, which
// goes to the Google Drive picker factory. "pane": the PaneUI callback is created over the host's
// window, the pane's events arrive there as WM_COMMAND. "panes240": the 2.40 panes are made over the
// host's window through their entry (WPF: Windows only).
using System;
using System.Runtime.InteropServices;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using Microsoft.Win32;

namespace GlueHostExample
{
    public static unsafe class Host
    {
        public const int GoogleDriveId = 7;
        public const int WxfApiVersion = 11;

        /// <summary>A native cloud callback of the host, as the bridge receives it.</summary>
        internal static DrateNex.EldaRexCloudCallback* NewNativeCloudCallback(int wxfApiVersion)
        {
            var p = (byte*)Marshal.AllocHGlobal(sizeof(DrateNex.EldaRexCloudCallback));
            *(IntPtr*)p = IntPtr.Zero;
            *(int*)(p + sizeof(void*)) = wxfApiVersion;
            return (DrateNex.EldaRexCloudCallback*)p;
        }

        internal static CloudStoragePicker.RALMETIA.Picker CreateGoogleDrivePicker(EldaRex.CloudCallback callback, RegistryKey accountKey, RegistryKey globalKey)
        {
            return CloudStoragePicker.RALMETIA.GoogleDrive.PickerFactory.Create(accountKey, globalKey, callback, GoogleDriveId, "GOOGLEDRIVE", 64, false, 0);
        }

        /// <summary>
        /// The 2.40 panes as the host makes them: the glue's callback and notification manager
        /// over the host's window, handed to the panes' entry. The panes are WPF (Windows only).
        /// </summary>
        static int ShowPanes240(HostWindow window)
        {
            var callback = new MiveRa.WpfCallbackV240(window.Handle);
            var notifications = new WpfNotificationManagerV240((HWND__*)window.Handle, null, 0);
            using (var panes = CloudStoragePicker.V240.WPFUI.WpfPaneHost.Create(window.Handle, callback, notifications))
            {
                window.Pump();
                Console.WriteLine("file pane {0:x}, action pane {1:x}, {2} commands", (long)panes.FilePaneHandle, (long)panes.ActionPaneHandle, window.Commands.Count);
            }
            return 0;
        }

        static int Main(string[] args)
        {
            string what = args.Length > 0 ? args[0] : "cloud";
            if (what == "cloud")
            {
                DrateNex.EldaRexCloudCallback* native = NewNativeCloudCallback(WxfApiVersion);
                var callback = new EldaRex.CloudCallback();
                callback.Register(native);
                var picker = CreateGoogleDrivePicker(callback,
                    Registry.CurrentUser.CreateSubKey(@"Software\GlueHostExample\GoogleDrive"),
                    Registry.CurrentUser.CreateSubKey(@"Software\GlueHostExample\Global"));
                Console.WriteLine("picker {0} {1} ({2}), authorized: {3}", picker.Id, picker.Name, picker.ShortDesc, picker.IsAuthorized);
                callback.Unregister();
                Marshal.FreeHGlobal((IntPtr)native);
                return 0;
            }
            if (what == "pane")
            {
                var window = new HostWindow(new IntPtr(0x10010));
                var pane = new WpfCallback((HWND__*)window.Handle);
                pane.OnFilePaneAddButton(MenuItemOperation.AddButton, new DownloadList(new DownloadItem(null, null, "/Report.docx")));
                pane.OnFilePaneSelectionChanged(1);
                pane.FilePaneLoadComplete();
                window.Pump();
                foreach (var c in window.Commands)
                    Console.WriteLine("WM_COMMAND {0} (high word {1}) lParam {2:x}{3}", c.Item1, c.Item2, c.Item3,
                        c.Item4 is DownloadList ? " list of " + ((DownloadList)c.Item4).Count : "");
                return 0;
            }
            if (what == "panes240")
                return ShowPanes240(new HostWindow(new IntPtr(0x10020)));
            Console.Error.WriteLine("usage: GlueHostExample.exe [cloud|pane|panes240]");
            return 2;
        }
    }
}
