using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;

namespace IMService
{
    /// <summary>
    /// The services' hosts are fixed in the code. Each host has one setting (an environment
    /// variable, else the app config's appSettings key of the same name) holding another base
    /// address, e.g. "http://127.0.0.1:8080/"; unset, the real host is used. Requests made through
    /// WebRequest.Create and sign-in pages are sent to the set base with path and query kept.
    /// </summary>
    public static class EndPoints
    {
        static readonly Dictionary<string, string> HostSettings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "accounts.google.com", "IMSERVICE_GOOGLE_ACCOUNTS_BASE" },
            { "www.googleapis.com", "IMSERVICE_GOOGLEAPIS_BASE" },
            { "chat.googleapis.com", "IMSERVICE_GOOGLE_CHAT_BASE" },
            { "people.googleapis.com", "IMSERVICE_GOOGLE_PEOPLE_BASE" },
            { "login.microsoftonline.com", "IMSERVICE_MS_LOGIN_BASE" },
            { "graph.microsoft.com", "IMSERVICE_GRAPH_BASE" },
            { "slack.com", "IMSERVICE_SLACK_BASE" },
            { "graph.facebook.com", "IMSERVICE_FACEBOOK_BASE" },
            { "api.sharing-host.example", "IMSERVICE_VENDOR_SERVER_BASE" },
        };

        static readonly object Lock = new object();
        static readonly HashSet<string> Registered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads a setting: the environment first, then the app config.
        /// </summary>
        public static string GetSetting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
            {
                try
                {
                    value = ConfigurationManager.AppSettings[name];
                }
                catch (ConfigurationErrorsException)
                {
                    value = null;
                }
            }
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// The address with its scheme and host replaced by the set base of its host, or the
        /// address itself when none is set.
        /// </summary>
        public static Uri Resolve(Uri uri)
        {
            string setting;
            if (!HostSettings.TryGetValue(uri.Host, out setting))
                return uri;
            string baseAddress = GetSetting(setting);
            if (baseAddress == null)
                return uri;
            return new Uri(new Uri(baseAddress), uri.PathAndQuery);
        }

        /// <summary>
        /// Has WebRequest.Create send the requests of each host with a set base there. Runs once
        /// per host; the services' factory calls it.
        /// </summary>
        public static void Register()
        {
            lock (Lock)
            {
                foreach (var pair in HostSettings)
                {
                    if (GetSetting(pair.Value) != null && Registered.Add(pair.Key))
                    {
                        WebRequest.RegisterPrefix("https://" + pair.Key + "/", RedirectCreator.Instance);
                    }
                }
            }
        }

        sealed class RedirectCreator : IWebRequestCreate
        {
            public static readonly RedirectCreator Instance = new RedirectCreator();

            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateHttp(Resolve(uri));
            }
        }
    }
}
