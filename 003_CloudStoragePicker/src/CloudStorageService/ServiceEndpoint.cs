using System;
using System.Configuration;

namespace CloudStorageService
{
    /// <summary>
    /// Points a service's fixed addresses at another server (a stand-in on 127.0.0.1): the setting
    /// named settingName, read from the environment or else from the app's config file, holds the
    /// base address that replaces the scheme and host of each address. Without it the address
    /// stays as it is.
    /// </summary>
    public static class ServiceEndpoint
    {
        public static string Map(string settingName, string url)
        {
            string baseAddress = Environment.GetEnvironmentVariable(settingName);
            if (string.IsNullOrEmpty(baseAddress))
                baseAddress = ConfigurationManager.AppSettings[settingName];
            if (string.IsNullOrEmpty(baseAddress))
                return url;
            var uri = new Uri(url);
            return baseAddress.TrimEnd('/') + uri.PathAndQuery;
        }
    }
}
