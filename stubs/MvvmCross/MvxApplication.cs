// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels: MvxApplication, IMvxAppStart, MvxAppStart<T>): only what this project calls.
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxApplication
    {
    }

    public class MvxApplication : IMvxApplication
    {
    }

    public interface IMvxAppStart
    {
        void Start();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart
    {
        public void Start()
        {
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(MvxViewModelRequest.GetDefaultRequest(typeof(TViewModel)));
        }
    }
}
