/*
 * Only holds whether the side menu is open; the map screen opens the menu when the flag turns
 * true.
 */
using JalsaVex.Base;
using JalsaVex.Services;

namespace JalsaVex.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        private bool _isMenuOpen;

        public MenuViewModel(IPoiService poiService, IUIService uiService) : base(poiService, uiService)
        {
        }

        public bool IsMenuOpen
        {
            get { return _isMenuOpen; }
            set { SetProperty(ref _isMenuOpen, value); }
        }
    }
}
