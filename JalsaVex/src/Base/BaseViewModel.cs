using System.Threading;
using JalsaVex.Services;
using MvvmCross.Core.ViewModels;

namespace JalsaVex.Base
{
    public abstract class BaseViewModel : MvxViewModel
    {
        // Static, so the value set by the search screen is read by the map screen.
        private static bool _isSearchGoBack;

        protected BaseViewModel(IPoiService poiService, IUIService uiService)
        {
            UIService = uiService;
        }

        public IUIService UIService { get; }

        public CancellationToken Token => CancellationToken.None;

        public bool IsSearchGoBack
        {
            get { return _isSearchGoBack; }
            set { SetProperty(ref _isSearchGoBack, value); }
        }
    }
}
