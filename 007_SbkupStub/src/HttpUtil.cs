/*
 * Download helpers: a string fetch that returns empty text on any failure, and a file download
 * that reports failure as a localized message. A third helper runs the download in a progress
 * dialog, centred on the parent window when one is known.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using SbkupStub.WPFUI;
using SbkupStub.Properties;


namespace SbkupStub
{
    public static class HttpUtil
    {

        public static string DownloadString(string url)
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    return webClient.DownloadString(url);
                }
            }
            catch (Exception )
            {

                return string.Empty;        
            }
        }

        /// <summary>
        /// An empty result means success; otherwise the text is a message to show. Setting TLS 1.2
        /// here changes ServicePointManager for the whole process, including later DownloadString
        /// calls.
        /// </summary>
        public static string DownloadFile(string url, string filePath)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (!NetworkInterface.GetIsNetworkAvailable())
                return Resources.ERROR_NO_NETWORK_CONNECTION +" "+ string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);            
            try
            {
                // A probe request comes first because GetResponse throws WebException on an error
                // status, so a bad URL is reported before any file is written.
                using (var response = (HttpWebResponse)((HttpWebRequest)WebRequest.Create(url)).GetResponse())
                {
                    // Do nothing; if we don't have permission, a response will throw a WebException.
                }   
            }
            catch (Exception ex)
            {
                // A 404 yields only the download-failed text, while every other failure is
                // prefixed with the connection-failure text; the second catch maps errors the same
                // way.
                if (ex is WebException webException && webException?.Response is HttpWebResponse httpWebResponse && httpWebResponse?.StatusCode == HttpStatusCode.NotFound)
                    return string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
                
                return Resources.ERROR_CONNECTION_FAILURE+" "+string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
            }
            
            try
            {
                using (var webClient = new WebClient())
                    webClient.DownloadFile(url, filePath);
            }
            catch (Exception ex)
            {
                if (ex is WebException webException && webException?.Response is HttpWebResponse httpWebResponse && httpWebResponse?.StatusCode == HttpStatusCode.NotFound)
                    return string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
                
                return Resources.ERROR_CONNECTION_FAILURE +" "+string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
            }

            return string.Empty;
        }

        
        public static bool DownloadFileWithProgress(string url, string filePath)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                // Without a network, the error box is shown with no owner window.
                CommonUtil.DisplayErrorMessage(IntPtr.Zero, Resources.ERROR_NO_NETWORK_CONNECTION);
                return false;
            }

            var dialog = new DownloadProgressDialog(url, filePath);

            // only parent window have handle
            if (CommonUtil.QuavoTorHandle != IntPtr.Zero)
                SetWindowStartupCenterExtension.SetWindowStartupCenter(dialog, CommonUtil.QuavoTorHandle);

            // Only an explicit true result from the dialog counts as success.
            return dialog.ShowDialogAndStartDownload() == true;
        }
    }
}
