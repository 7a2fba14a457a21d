/*
 * Two helpers for the contact sources. GetXMLResponse awaits a web response and turns its body
 * into T with the given XmlSerializer, disposing the response and its stream afterwards. Rebase
 * rewrites a URL whose start matches one of the table's hosts, so calls can be pointed at another
 * server by a setting without changing code. URLs that match no host come back unchanged.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace RecipientService
{
    /// <summary>
    /// HTTP helpers only the contact sources use.
    /// </summary>
    internal static class HttpWebRequestXmlExtension
    {
        public static async Task<T> GetXMLResponse<T>(this HttpWebRequest req, XmlSerializer serializer, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var response = await req.GetResponseAsync(cancellationToken))
            using (var stream = response.GetResponseStream())
                return (T)serializer.Deserialize(stream);
        }
    }

    /// <summary>
    /// Base addresses of the sources' fixed hosts. Each host has one setting, read from the
    /// environment or the app config's appSettings, that replaces "https://host"; unset keeps the
    /// real address.
    /// </summary>
    internal static class ServiceEndpoints
    {
        /// <summary>
        /// Each row holds the real base address in column 0 and the name of its setting in column
        /// 1.
        /// </summary>
        static readonly string[,] Settings =
        {
            { "https://accounts.google.com", "RECIPIENTS_GOOGLE_ACCOUNTS_URL" },
            { "https://people.googleapis.com", "RECIPIENTS_GOOGLE_PEOPLE_URL" },
            { "https://login.microsoftonline.com", "RECIPIENTS_MICROSOFT_LOGIN_URL" },
            { "https://graph.microsoft.com", "RECIPIENTS_MICROSOFT_GRAPH_URL" },
            { "https://slack.com", "RECIPIENTS_SLACK_URL" },
            { "https://api.login.yahoo.com", "RECIPIENTS_YAHOO_LOGIN_URL" },
            { "https://carddav.address.yahoo.com", "RECIPIENTS_YAHOO_CARDDAV_URL" },
        };

        public static string Rebase(string url)
        {
            // GetLength(0) is the row count. The matching is case-insensitive on the start of the
            // URL, and the first row that matches decides the result.
            for (int i = 0; i < Settings.GetLength(0); i++)
            {
                string host = Settings[i, 0];
                if (!url.StartsWith(host, StringComparison.OrdinalIgnoreCase))
                    continue;
                // An environment variable wins. appSettings is read only when the variable is
                // absent.
                string setting = Environment.GetEnvironmentVariable(Settings[i, 1]) ?? System.Configuration.ConfigurationManager.AppSettings[Settings[i, 1]];
                return string.IsNullOrEmpty(setting) ? url : setting.TrimEnd('/') + url.Substring(host.Length);
            }
            return url;
        }
    }
}
