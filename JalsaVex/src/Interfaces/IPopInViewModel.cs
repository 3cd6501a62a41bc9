/*
 * Declares a display flag, an observable collection of ActivityUnit items, and the selected unit,
 * all settable.
 */
using JalsaVex.Business;
using JalsaVex.Services;
using JalsaVexModel;
using System.Collections.ObjectModel;

namespace JalsaVex.Interfaces
{
    public interface IPopInViewModel
    {
        bool IsDisplayed { get; set; }

        ObservableCollection<ActivityUnit> Sources { get; set; }

        ActivityUnit SelectedUnit { get; set; }
    }
}
