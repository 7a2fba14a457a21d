using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using DormeTix.Properties;

namespace DormeTix
{
    /// <summary>
    /// Downloads the DIPUS control files and checks them against the hash the server publishes
    /// beside each file (the same URL with ".sha256" appended: the hex SHA-256 digest, optionally
    /// followed by the file name).
    /// </summary>
    public static class HttpUtil
    {
        private const string HashFileExtension = ".sha256";

        /// <summary>
        /// Returns empty on success, otherwise a message ready to show.
        /// </summary>
        public static string DownloadFile(string url, string filePath)
        {
            // TLS 1.2 process-wide, before any request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (!NetworkInterface.GetIsNetworkAvailable())
                return Resources.ERROR_NO_NETWORK_CONNECTION + " " + string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);

            try
            {
                using (var webClient = new WebClient())
                    webClient.DownloadFile(url, filePath);
            }
            catch (Exception ex)
            {
                // A 404 is reported as a download failure only; anything else as a connection failure too.
                if (ex is WebException webException && webException.Response is HttpWebResponse httpWebResponse && httpWebResponse.StatusCode == HttpStatusCode.NotFound)
                    return string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);

                return Resources.ERROR_CONNECTION_FAILURE + " " + string.Format(Resources.DOWNLOAD_FAIL, Resources.APPLICATION_CONTROL_FILE);
            }

            return string.Empty;
        }

        /// <summary>
        /// True when the SHA-256 of the downloaded file equals the digest published at url +
        /// ".sha256"; false when that digest can't be fetched or differs, and the file is deleted
        /// so that no later check reads it as checked.
        /// </summary>
        public static bool CheckHashForDownloadedFile(string url, string filePath)
        {
            string published;
            try
            {
                using (var webClient = new WebClient())
                    published = webClient.DownloadString(url + HashFileExtension);
            }
            catch (WebException)
            {
                published = string.Empty;
            }

            string[] fields = published.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            string actual;
            using (var sha256 = SHA256.Create())
            using (var stream = File.OpenRead(filePath))
                actual = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);

            bool matches = fields.Length > 0 && string.Equals(fields[0], actual, StringComparison.OrdinalIgnoreCase);
            if (!matches)
                File.Delete(filePath);
            return matches;
        }
    }
}
