/*
 * Reads application settings from a config file embedded as a resource in the App assembly. The
 * static constructor loads that file before any property is first read, and each property looks up
 * its key again on every read.
 */
using PCLAppConfig;
using System.Reflection;

namespace JalsaVex.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// These constants are key names inside the config file, not the setting values themselves.
        /// </summary>
        const string _documentDbEndpoint = "DocumentDbEndpoint";
        const string _documentDbAuthKey = "DocumentDbAuthKey";
        const string _googleAnalyticsIdKey = "GoogleAnalyticsId";
        static Settings()
        {
            ConfigurationManager.InitializeStaticFields(typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("JalsaVex.app.config"));
        }

        public static string DocumentDBEndPoint
        {
            get
            {
                return ConfigurationManager.AppSettings[_documentDbEndpoint];
            }
        }

        public static string DocumentDBAuthKey
        {
            get
            {
                return ConfigurationManager.AppSettings[_documentDbAuthKey];
            }
        }

        public static string GoogleAnalyticsId
        {
            get
            {
                return ConfigurationManager.AppSettings[_googleAnalyticsIdKey];
            }
        }
    }
}
