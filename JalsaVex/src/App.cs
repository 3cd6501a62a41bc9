/*
 * Sets up MvvmCross at startup: builds one DocumentDB-backed point-of-interest service from stored
 * settings, registers it for two interfaces, adds a JSON converter, and makes MainViewModel the
 * start screen.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.Json;
using JalsaVex.Helpers;
using JalsaVex.Services;


namespace JalsaVex
{
    public class App : MvxApplication
    {
        public App ()
        {
            string docdbEndPoint = Settings.DocumentDBEndPoint;
            string docdbAuthKey = Settings.DocumentDBAuthKey;

			_documentDbService = new DocumentDBPoiService(docdbEndPoint, docdbAuthKey, "jalsavexdb", "pois");

            // Both factories return the same static instance, so code asking for either interface
            // shares one service object.
            Mvx.RegisterSingleton<IPoiService>(() => _documentDbService);
            Mvx.RegisterSingleton<ISearchPoiService>(()=> _documentDbService);

            Mvx.RegisterType<IMvxJsonConverter, MvxJsonConverter>();

            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<MainViewModel>());
        }

        private static DocumentDBPoiService _documentDbService;
    }
}
