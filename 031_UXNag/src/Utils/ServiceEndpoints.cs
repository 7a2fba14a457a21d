using System;
using System.Configuration;

namespace UXNag.Utils
{
    /// <summary>
    /// Base addresses of the fixed hosts. Each can be pointed elsewhere (for example at a stand-in
    /// on 127.0.0.1) by an appSettings key of the host program's config file or by an environment
    /// variable of the same name; the default is the real address.
    /// </summary>
    public static class ServiceEndpoints
    {
        public static string NagServer => Get("UXNAG_NAG_SERVER", "https://update.nagserver.example");

        public static string VendorWeb => Get("UXNAG_VENDOR_WEB", "https://www.vendor.example");

        public static string VendorKnowledgeBase => Get("UXNAG_VENDOR_KB", "https://kb.vendor.example");

        public static string AccountWeb => Get("UXNAG_ACCOUNT_WEB", "https://account.vendor.example");

        public static string WebView2Setup => Get("UXNAG_WEBVIEW2_SETUP", "https://go.microsoft.com");

        private static string Get(string name, string defaultBase)
        {
            string value = ConfigurationManager.AppSettings[name];
            if (string.IsNullOrEmpty(value))
            {
                value = Environment.GetEnvironmentVariable(name);
            }
            return string.IsNullOrEmpty(value) ? defaultBase : value.TrimEnd('/');
        }
    }
}
