using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Windows;
using PIIScanner.Utils;
using PIIScanner.WPFUI.Utils;
using PIIScanner.WPFUI.ViewModel;

namespace PIIScanner
{
    /// <summary>
    /// Start of the scanner.
    ///   PIIScanner.exe                              the scanner on its own
    ///   PIIScanner.exe /takeaction &lt;xml&gt;     results of a finished scan (from a toast);
    ///                                               handed to a running scanner when there is one
    ///   PIIScanner.exe /parent &lt;hwnd&gt; /pipe &lt;name&gt; /archive &lt;name&gt; &lt;file&gt;...
    ///                                               scan of an archive's files for the host, which
    ///                                               connects to the named pipe
    /// </summary>
    internal static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            IntPtr parent = IntPtr.Zero;
            string pipeName = null;
            string archiveName = null;
            string toastXml = null;
            var files = new List<string>();

            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                bool hasValue = i + 1 < args.Length;
                if (arg.Equals("/takeaction", StringComparison.OrdinalIgnoreCase) && hasValue)
                {
                    toastXml = args[++i];
                }
                else if (arg.Equals("/parent", StringComparison.OrdinalIgnoreCase) && hasValue)
                {
                    parent = new IntPtr(long.Parse(args[++i]));
                }
                else if (arg.Equals("/pipe", StringComparison.OrdinalIgnoreCase) && hasValue)
                {
                    pipeName = args[++i];
                }
                else if (arg.Equals("/archive", StringComparison.OrdinalIgnoreCase) && hasValue)
                {
                    archiveName = args[++i];
                }
                else
                {
                    files.Add(arg);
                }
            }

            if (toastXml != null && parent == IntPtr.Zero && ForwardToRunningInstance("/takeaction " + toastXml))
            {
                return 0;
            }

            App.InitApp();
            PIIScannerView view = new PIIScannerView();
            view.IsToastTakeAction = toastXml != null;
            view.ToastScanXml = toastXml;
            view.SetParentHandle(parent);
            if (pipeName != null)
            {
                view.PipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                view.PipeServer.WaitForConnectionAsync();
            }
            view.ArchiveName = archiveName;
            view.ArchiveFileList = files;
            view.InitDataContext();
            view.Show();

            ((PIIScannerViewModel)view.DataContext).SetLoadQuavotorSharedService();
            view.DoCommandLineOperations();

            return Application.Current.Run();
        }

        /// <summary>
        /// Sends the command line to the main window of another running scanner as WM_COPYDATA
        /// (ANSI text, which its window procedure reads) and brings it to the front.
        /// </summary>
        private static bool ForwardToRunningInstance(string commandLine)
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                if (process.Id == current.Id)
                {
                    continue;
                }

                IntPtr window = new MainWindowFinder().FindMainWindow(process.Id);
                if (window == IntPtr.Zero)
                {
                    continue;
                }

                IntPtr text = Marshal.StringToHGlobalAnsi(commandLine);
                try
                {
                    var data = new NativeMethods.COPYDATASTRUCT
                    {
                        dwData = IntPtr.Zero,
                        cbData = commandLine.Length + 1,
                        lpData = text
                    };
                    NativeMethods.SendMessage(window, NativeMethods.WM_COPYDATA, current.MainWindowHandle, ref data);
                }
                finally
                {
                    Marshal.FreeHGlobal(text);
                }
                NativeMethods.SetForegroundWindow(window);
                return true;
            }
            return false;
        }
    }
}
