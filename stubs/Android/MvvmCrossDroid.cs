// Stand-in for MvvmCross 5's Android half (MvvmCross.Droid.Platform, MvvmCross.Droid.Views): the
// setup, the splash screen, activities over view models and the view dispatcher. Only what JalsaVex calls.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace MvvmCross.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext) => ApplicationContext = applicationContext;

        public Context ApplicationContext { get; }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeFirstChance()
        {
        }

        internal void Initialize()
        {
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new AndroidViewDispatcher());
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new TopActivity());
            InitializeFirstChance();
            CreateApp();
        }

        private class TopActivity : IMvxAndroidCurrentTopActivity
        {
            public Activity Activity => Phone.Top;
        }
    }

    // Shows a view model in the app's activity for it, on the main thread, whichever thread asks.
    internal class AndroidViewDispatcher : IMvxViewDispatcher
    {
        public bool ShowViewModel(MvxViewModelRequest request)
        {
            Phone.Post(() =>
            {
                var activity = Phone.App.GetTypes().FirstOrDefault(t => typeof(MvxActivity).IsAssignableFrom(t) && MvxActivity.DeclaredViewModel(t) == request.ViewModelType)
                    ?? throw new InvalidOperationException("The app has no activity for " + request.ViewModelType.Name);
                Phone.Launch(new Intent(Phone.Top, activity) { Request = request });
            });
            return true;
        }

        public bool Close(IMvxViewModel viewModel)
        {
            Phone.Post(() => Phone.Stack.OfType<MvxActivity>().FirstOrDefault(a => a.ViewModel == viewModel)?.Finish());
            return true;
        }
    }
}

namespace MvvmCross.Droid.Views
{
    using MvvmCross.Droid.Platform;

    public class MvxActivity : Activity
    {
        public IMvxViewModel ViewModel { get; set; }

        protected virtual void OnViewModelSet()
        {
        }

        // The view model of the dispatcher's request, else of the type the activity's ViewModel declares.
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var request = Intent.Request ?? MvxViewModelRequest.GetDefaultRequest(DeclaredViewModel(GetType())
                ?? throw new InvalidOperationException(GetType().Name + " declares no ViewModel type"));
            ViewModel = MvxViewModelLoader.LoadViewModel(request);
            OnViewModelSet();
        }

        internal static Type DeclaredViewModel(Type activity) =>
            activity.GetProperties().FirstOrDefault(p => p.Name == nameof(ViewModel) && p.PropertyType != typeof(IMvxViewModel))?.PropertyType;
    }

    // Shows its layout, runs the app's Setup (found by name), then the app's start.
    public class MvxSplashScreenActivity : Activity
    {
        private readonly int resourceId;

        protected MvxSplashScreenActivity(int resourceId) => this.resourceId = resourceId;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(resourceId);
            var setup = GetType().Assembly.GetTypes().FirstOrDefault(t => t.Name == "Setup")
                ?? throw new InvalidOperationException("The app has no class named Setup");
            ((MvxAndroidSetup)Activator.CreateInstance(setup, ApplicationContext)).Initialize();
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}
