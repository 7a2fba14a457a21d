/*
 * Sets up WPF WebView2 controls on one shared WebView2 environment, records them so they can be
 * set up again or disposed together, and can download and run the runtime installer.
 * InitWebView2Environment records each control with its URL in WebViewPages even when no runtime
 * is present, so UpdateWebViewPages can initialize them all later, for example after the runtime
 * has been installed. When the runtime exists, the URL is held in _sourceUrls and applied by the
 * initialization-completed handler. That handler also turns off browser accelerator keys and the
 * default context menu and hooks process-failure reporting. All state is static and kept in plain
 * dictionaries.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace UXNag
{
    /// <summary>
    /// Manage webview2 related nuget package.
    /// </summary>
    public static class WebView2Service
    {
        #region Fields

        /// <summary>
        /// A map saving a list of webview2 controls with the source URL.
        /// </summary>
        public static Dictionary<WebView2, string> WebViewPages = new Dictionary<WebView2, string>();

        /// <summary>
        /// Target resource url of each control, applied once its core is initialized.
        /// </summary>
        private static Dictionary<WebView2, string> _sourceUrls = new Dictionary<WebView2, string>();

        /// <summary>
        /// Webview2 environment
        /// </summary>
        private static CoreWebView2Environment _environment;

        #endregion Fields

        /// <summary>
        /// Runs when EnsureCoreWebView2Async finishes. If it failed, or the sender is not a
        /// WebView2, nothing is changed.
        /// </summary>
        private static void WebView2_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            WebView2 webView2 = sender as WebView2;
            if (webView2 != null && e.IsSuccess)
            {
                string sourceUrl;
                // The URL is removed once it is applied, so a later completion only applies a URL
                // stored by a new init call. A null or empty URL leaves Source unset.
                if (_sourceUrls.TryGetValue(webView2, out sourceUrl) && !string.IsNullOrEmpty(sourceUrl))
                {
                    webView2.Source = new Uri(sourceUrl);
                    _sourceUrls.Remove(webView2);
                }

                if (webView2.CoreWebView2 != null)
                {
                    webView2.CoreWebView2.ProcessFailed += WebView2_ProcessFailed;

                    // Stops browser shortcuts such as reload or find from acting inside the page.
                    webView2.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;

                    // Disable right menu
                    webView2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                }
            }
        }

        private static void WebView2_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            // With no current Application there is no dispatcher, and the failure goes unreported.
            // InvokeAsync queues the message box so this handler returns without waiting on it.
            System.Windows.Threading.Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (sender is CoreWebView2 && dispatcher != null)
            {
                dispatcher.InvokeAsync(new Action(() =>
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine($"Process kind: {e.ProcessFailedKind}");
                    sb.AppendLine($"Reason: {e.Reason}");
                    sb.AppendLine($"Exit code: {e.ExitCode}");
                    sb.AppendLine("Process description: " + e.ProcessDescription);

                    MessageBox.Show(sb.ToString(), "Child process failed", MessageBoxButton.OK);
                }));
            }
        }

        /// <summary>
        /// Init webview2's environment. It must be called before Navigate method is called.
        /// </summary>
        /// <param name="webView2"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static async Task InitWebView2Environment(WebView2 webView2, string url = null)
        {
            // Recorded before the runtime check on purpose, so UpdateWebViewPages can retry the
            // control once a runtime is available.
            if (!WebViewPages.ContainsKey(webView2))
            {
                WebViewPages.Add(webView2, url);
            }

            if (!IsInstallWebview2())
            {
                return;
            }

            // The indexer overwrites any earlier pending URL for the same control.
            _sourceUrls[webView2] = url;
            webView2.CoreWebView2InitializationCompleted += WebView2_CoreWebView2InitializationCompleted;

            // Created lazily once and shared by every control, with its user data folder under
            // local application data. The folder is created if it is missing.
            if (_environment == null)
            {
                var tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"QuavoTor\WebView2UDF");

                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                _environment = await CoreWebView2Environment.CreateAsync(null, tempPath);
            }

            // A failed core initialization is ignored, and the control is left without a
            // CoreWebView2.
            try
            {
                await webView2.EnsureCoreWebView2Async(_environment);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Check whether the webview2 runtime is installed.
        /// </summary>
        /// <returns></returns>
        public static bool IsInstallWebview2()
        {
            try
            {
                // The call throws when no runtime can be found. Any exception, like an empty
                // version string, counts as not installed.
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// If webview2's runtime is not installed, use below method to install the webview2's runtime.
        /// </summary>
        public static void InstallRuntimeAsync()
        {
            // Blocks the calling thread while it downloads into a fresh random temp folder, runs
            // the installer with /install and waits for it to exit. A failed download skips
            // installing, and the folder is removed either way.
            using (var client = new WebClient())
            {
                var targetDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(targetDir);
                var targetPath = Path.Combine(targetDir, @"MicrosoftEdgeWebview2Setup.exe");
                bool downloaded = false;
                try
                {
                    client.DownloadFile(Utils.ServiceEndpoints.WebView2Setup + "/fwlink/p/?LinkId=2124703", targetPath);
                    downloaded = true;
                }
                catch (Exception)
                {
                }
                if (downloaded && File.Exists(targetPath))
                {
                    var process = System.Diagnostics.Process.Start(targetPath, $" /install");
                    process.WaitForExit();

                    File.Delete(targetPath);
                }
                try
                {
                    Directory.Delete(targetDir, true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Update each webview2 controls's source.
        /// </summary>
        public static async Task UpdateWebViewPages()
        {
            // Does nothing without a runtime. Otherwise it initializes every recorded control
            // again with its stored URL.
            if (IsInstallWebview2())
            {
                foreach (var item in WebViewPages)
                {
                    await InitWebView2Environment(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Dispose all webview2 controls.
        /// </summary>
        public static void DisposeWebViewPages()
        {
            // Disposes every recorded control but leaves the entries in WebViewPages.
            foreach (var item in WebViewPages)
            {
                item.Key.Dispose();
            }
        }
    }
}
