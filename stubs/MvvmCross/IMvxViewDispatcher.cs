// Stand-in for MvvmCross 5 (MvvmCross.Core.Views.IMvxViewDispatcher): only what this project calls.
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Core.Views
{
    // The platform registers one; it shows and closes the views of view models.
    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);

        bool Close(IMvxViewModel viewModel);
    }
}
