// Stand-in for PCLAppConfig (ConfigurationManager): only what this project calls.
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;

namespace PCLAppConfig
{
    public static class ConfigurationManager
    {
        public static NameValueCollection AppSettings { get; private set; } = new NameValueCollection();

        // Reads the <appSettings> <add key="..." value="..."/> entries of an app.config stream.
        public static void InitializeStaticFields(Stream configStream)
        {
            var settings = new NameValueCollection();
            foreach (var add in XDocument.Load(configStream).Root.Elements("appSettings").Elements("add"))
                settings[(string)add.Attribute("key")] = (string)add.Attribute("value");
            AppSettings = settings;
        }
    }
}
