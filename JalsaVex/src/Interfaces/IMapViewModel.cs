/*
 * Declares the map screen contract. It has seven commands, a read-only POI sequence with a
 * settable selected POI, user position, zoom, map center and a GoToLocation geometry. It also
 * exposes four nested view models: menu and pop-in as concrete classes, filter and range through
 * their interfaces, so only those two can be replaced by any implementation.
 */
using JalsaVex.Services;
using JalsaVex.ViewModels;
using JalsaVexModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface IMapViewModel
    {
         ICommand MenuCommand { get; }

         ICommand FilterCommand { get; }

         ICommand RangeCommand { get; }

         ICommand SearchOrRouteCommand { get; }

         ICommand SearchAroundCommand { get; }

         ICommand ReCenterCommand { get; }

         ICommand TutorialCommand { get; }

        IEnumerable<POI> PoISource { get; }

        Position UserPosition { get; set; }

        POI SelectedPoI { get; set; }

        int Zoom { get; set; }

        Position MapCenter { get; set; }

        MenuViewModel MenuViewModel { get; }
        
        IFilterViewModel FilterViewModel { get; }

        IRangeViewModel RangeViewModel { get; }

        PopInViewModel PopInViewModel { get; }

        Geometry GoToLocation { get; set; }
    }
}
