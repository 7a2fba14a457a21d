/*
 * Network helpers with no shared state. DownloadString returns the body or empty on any failure.
 * DownloadFile checks the network, probes the URL, then saves the file, returning a localized
 * error message or empty on success. DownloadFileWithProgress hands the download to a dialog
 * centred on the caller's window when its handle is known.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

using SbkupStub.Properties;
using SbkupStub.WPFUI;

namespace ImgUtilStub
{
    public static class HttpUtil
    {        
        /// <summary>
        /// An empty body and a failure both give empty.
        /// </summary>
        public static string DownloadString(string url)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    return wc.DownloadString(url);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Success is an empty return; each failure gives a message, with a 404 reported apart from
        /// other connection failures.
        /// </summary>
        public static string DownloadFile(string url, string filePath)
        {
            // Sets TLS 1.2 for the whole process, so every later request uses it too.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (!NetworkInterface.GetIsNetworkAvailable())
                return Resources.ERROR_NO_NETWORK_CONNECTION + " " 
                     + string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);

            try
            {
                // A first request whose response is discarded; only its failure matters. The
                // server is then contacted a second time for the actual download.
                using (HttpWebResponse response =
                       (HttpWebResponse)((HttpWebRequest)WebRequest.Create(url)).GetResponse())
                {
                }
            }
            catch (Exception e)
            {
                WebException webException = e as WebException;
                if (webException != null)
                {
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        {
                            return string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
                        }
                    }
                }

                return Resources.ERROR_CONNECTION_FAILURE + " "
                     + string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
            }

            try
            {
                using (WebClient wc = new WebClient())
                {
                    // WebClient overwrites an existing file at filePath.
                    wc.DownloadFile(url, filePath);
                }
            }
            catch (Exception e)
            {
                WebException webException = e as WebException;
                if (webException != null)
                {
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        {
                            return string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
                        }
                    }
                }

                return Resources.ERROR_CONNECTION_FAILURE + " "
                     + string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
            }

            return String.Empty;
        }

        /// <summary>
        /// Without a network it shows an ownerless error and returns false. Otherwise it returns
        /// the dialog's result, with null treated as false.
        /// </summary>
        public static bool DownloadFileWithProgress(string url, string filePath)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                CommonUtil.DisplayErrorMessage(IntPtr.Zero, Resources.ERROR_NO_NETWORK_CONNECTION);
                return false;
            }

            var dialog = new DownloadProgressDialog(url, filePath);

            if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
            {
                dialog.SetWindowStartupCenter(CommonUtil.QuavoTorHandle);
            }

            return dialog.ShowDialogAndStartDownload().GetValueOrDefault();
        }
    }
}
