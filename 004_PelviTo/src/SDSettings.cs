using System.Configuration;

namespace PelviTo
{
    /// <summary>
    /// Addresses of the drive API and of the sign-in service, read once from appSettings in
    /// PelviTo.exe.config; a missing key falls back to the real host.
    /// </summary>
    internal static class SDSettings
    {
        internal static string RequestUrl = Get("RequestUrl", "https://graph.microsoft.com/v1.0/");
        internal static string AuthorizeUrl = Get("AuthorizeUrl", "https://login.microsoftonline.com/common/oauth2/v2.0/authorize");
        internal static string RedirectUrl = Get("RedirectUrl", "https://login.microsoftonline.com/common/oauth2/nativeclient");
        internal static string ClientId = Get("ClientId", "");
        internal static string Scope = Get("Scope", "Files.ReadWrite");

        private static string Get(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
