/*
 * Backs a pop-in that lists ActivityUnit items. It tracks whether the pop-in is shown and which
 * single item is selected, and mirrors that selection onto each item's IsSelected flag.
 */
using JalsaVex.Base;
using JalsaVex.Business;
using JalsaVex.Extensions;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using System.Collections.ObjectModel;

namespace JalsaVex.ViewModels
{
    public class PopInViewModel : BaseViewModel, IPopInViewModel
    {
        private bool _IsDisplayed;
        private ObservableCollection<ActivityUnit> _Sources;
        private ActivityUnit _selectedUnit;

        public PopInViewModel(
            IPoiService poiService,
            IUIService uiService) : base(poiService, uiService)
        {
            IsDisplayed = false;
        }

        public bool IsDisplayed 
        { 
            get {return _IsDisplayed  ;}
            set { SetProperty(ref _IsDisplayed, value); }
        }

        public ObservableCollection<ActivityUnit> Sources
        {
            get { return _Sources; }
            set { SetProperty(ref _Sources, value); }
        }

        public ActivityUnit SelectedUnit
        {
            get { return _selectedUnit; }
            // Setting a new non-null unit walks Sources and marks only the items equal to it as
            // selected. It then marks the value itself, even when the value is not in Sources.
            // Sources must be set first, or the loop throws. Setting null clears the field but
            // leaves every item's flag as it was.
            set
            {
                // Reassigning the same instance is ignored, so the flags are not rewritten.
                if (_selectedUnit != value)
                {
                    if (value != null)
                    {
                        foreach (var item in _Sources)
                        {
                            if (item.Equals(value))
                            {
                                item.IsSelected = true;
                            }
                            else
                            {
                                item.IsSelected = false;
                            }
                        }
                        value.IsSelected = true;
                    }
                    SetProperty(ref _selectedUnit, value);
                }
            }
        }
    }
}
