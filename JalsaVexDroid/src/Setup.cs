using Android.Content;
using JalsaVex.Droid.Core;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;

namespace JalsaVex.Droid
{
    /// <summary>
    /// Run by the splash screen: registers the Android services the view models take, then
    /// creates the core App.
    /// </summary>
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();

            Mvx.RegisterSingleton<IUIService>(new UIService());
            Mvx.RegisterSingleton<ILocationService>(new LocationService(ApplicationContext));
            Mvx.RegisterSingleton<ICloseApplication>(new CloseApplication());
            Mvx.RegisterSingleton<ISettingsManager>(new SettingsManager());
        }
    }
}
