/*
 * Drives the main map screen: it gets the user's position, fetches nearby points of interest
 * through IPoiService, filters them by the activity and rating filters in FilterViewModel, and
 * publishes the result in PoISource for the map. GetPoIVisible and GetPoIVisibleWithLocate both
 * store the raw response in _savedPoISource. FilterSavedPoi refilters that cache when the filters
 * or the radius change, and fetches again only when the cache is null. ChangeIconFilter and
 * ApplyFilters use the same filter selection to choose each marker's icon and the units listed in
 * the pop-in. Commands open the menu, filter, range, search and tutorial views, and recenter or
 * search around the map center. The back command closes any open overlay before it closes the app.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using JalsaVex.Base;
using JalsaVex.Business;
using JalsaVex.DesignModels;
using JalsaVex.Extensions;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using JalsaVex.ViewModels;
using JalsaVexModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PresentationConstants;

namespace JalsaVex
{
    /// <summary>
    /// Implements IMapViewModel by forwarding the interface's read-only members to the typed
    /// properties below, so views bound to the interface see the same collection and command
    /// instances.
    /// </summary>
    public class MainViewModel : BaseViewModel, IMapViewModel
    {
        /// <summary>
        /// Replaced by ReInstanceLocationServiceHandler when a non-null service arrives; Start and
        /// ReCenterCommandHandlerAsync use whichever instance is current when they run.
        /// </summary>
        private ILocationService _locationService;
        /// <summary>
        /// Holds the last argument given to ReInstanceLocationServiceHandler, including null.
        /// </summary>
        private ILocationService _newLocationService;
        private readonly IUIService _uiService;
        private readonly IPoiService _poiService;
        private readonly ICloseApplication _closeApplication;
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Count returned by the POI service during Start. It is passed to
        /// ISettingsManager.SaveControls only when nonzero, so a failed request leaves it at 0 and
        /// nothing is saved.
        /// </summary>
        private int _totalNumberOfControls;

        public MainViewModel(IPoiService poiService,
            IUIService uiService,
            ILocationService locationService,
            ICloseApplication closeApplication,
            ISettingsManager settingsManager) : base(poiService, uiService)
        {
            // init services
            _locationService = locationService;
            _poiService = poiService;
            _uiService = uiService;
            _closeApplication = closeApplication;
            _settingsManager = settingsManager;
            
            // init map data
            IsLoading = true;
            // This instance is kept for the view model's lifetime; every later update clears and
            // refills it instead of replacing it, so bindings to it stay attached.
            PoISource = new ObservableCollection<POI>();

            // init commands
            MenuCommand = new MvxCommand(MenuCommandHandler);
            FilterCommand = new MvxCommand(FilterCommandhandler);
            RangeCommand = new MvxCommand(RangeCommandhandler);
            // The bool argument chooses routing to the selected POI (true) or opening the search
            // view (false).
            SearchOrRouteCommand = new MvxCommand<bool>(SearchOrRouteCommandhandler);
            SearchAroundCommand = new MvxCommand(SearchAroundCommandhandler);
            ReCenterCommand = new MvxAsyncCommand(ReCenterCommandHandlerAsync);
            ReInstanceLocationService = new MvxCommand<ILocationService>(ReInstanceLocationServiceHandler);
            TutorialCommand = new MvxCommand(TutorialCommandHandler);

            // viewModel map
            MenuViewModel = new MenuViewModel(poiService, uiService);
            // The filter and range view models get callbacks that rebuild the markers whenever the
            // user changes a selection.
            FilterViewModel = new FilterViewModel(poiService, uiService, OnFilterChanged);
            RangeViewModel = new RangeViewModel(poiService, uiService, OnRangeChanged);
            PopInViewModel = new PopInViewModel(poiService, uiService);
            
            // Starting center, used until Start finds a position; when no position is found, Start
            // searches around it. Its coordinates fall inside the box checked by
            // GetPoIVisibleWithLocate, so that search uses CommonConstants.RadiusInParis.
            MapCenter = new Position
            {
                Latitude = 48.853446,
                Longitude = 2.349927
            };
            
            BackCommand = new MvxCommand(BackCommandHandler);
            IsConnectionAvailable = true;

            // The first-start state is read before FirstStartPassed records the launch, so the
            // current launch still sees its own first-start value.
            FirstTuto = settingsManager.CheckFirstStart();
            settingsManager.FirstStartPassed();
            IsInParis = false;

        }

        IEnumerable<POI> IMapViewModel.PoISource => PoISource;

        /// <summary>
        /// Bound by the map; filled by Start, OnFilterChanged, OnRangeChanged,
        /// SearchAroundCommandhandler and ReCenterCommandHandlerAsync.
        /// </summary>
        public ObservableCollection<POI> PoISource { get; private set; }

        /// <summary>
        /// Cache of the last unfiltered fetch. GetPoIVisible and GetPoIVisibleWithLocate write it,
        /// FilterSavedPoi reads it, and OnRangeChanged sets it to null to force a new fetch.
        /// </summary>
        private IEnumerable<POI> _savedPoISource { get; set; }

        private POI _SelectedPoI;

        public POI SelectedPoI
        {
            get { return _SelectedPoI; }
            set
            {
                // Only a changed, non-null selection rebuilds the pop-in; setting null or the same
                // POI stores the value without touching the menu or the pop-in.
                if (SetProperty(ref _SelectedPoI, value, nameof(SelectedPoI)) && value != null)
                {
                    MenuViewModel.IsMenuOpen = false;

                    // Wraps each unit flagged ShowOnMap. ToList is needed because ApplyFilters
                    // removes items from a List in place.
                    var filteredInspectUnits = value.InspectedUnits
                             .Where(x => x.ShowOnMap)
                             .Select(x => new ActivityUnit(x))
                             .ToList();

                    // With nothing selected, ApplyFilters falls back to every filter and can still
                    // drop units whose type matches no filter. This check skips it, so all visible
                    // units are shown.
                    if (FilterViewModel.Filters.Any(f => f.IsSelected))
                    {
                        filteredInspectUnits = ApplyFilters(filteredInspectUnits);
                    }

                    // A new collection replaces Sources and its first unit is preselected; an
                    // empty list leaves nothing selected.
                    PopInViewModel.Sources = new ObservableCollection<ActivityUnit>(filteredInspectUnits);
                    if (PopInViewModel.Sources.Any())
                        PopInViewModel.Sources.ElementAt(0).IsSelected = true;
                }
            }
        }

        private Position _UserPosition;
        public Position UserPosition
        {
            get { return _UserPosition; }
            set { SetProperty(ref _UserPosition, value, nameof(UserPosition)); }
        }

        private int _Zoom;
        public int Zoom
        {
            get { return _Zoom; }
            set { SetProperty(ref _Zoom, value, nameof(Zoom)); }
        }

        /// <summary>
        /// True after a successful SearchAroundCommandhandler; recentering and failed searches
        /// reset it.
        /// </summary>
        private bool _isSearchAround;
        public bool IsSearchAround
        {
            get { return _isSearchAround; }
            set { SetProperty(ref _isSearchAround, value, nameof(IsSearchAround)); }
        }

        private bool _isButtonSearchVisible;
        public bool IsButtonSearchVisible
        {
            get { return _isButtonSearchVisible; }
            set { SetProperty(ref _isButtonSearchVisible, value, nameof(IsButtonSearchVisible)); }
        }

        private bool _isTapSearch;
        public bool IsTapSearch
        {
            get { return _isTapSearch; }
            set { SetProperty(ref _isTapSearch, value, nameof(IsTapSearch)); }
        }

        /// <summary>
        /// Set true only by a successful search-around; Start, ReCenterCommandHandlerAsync and
        /// failed searches reset it.
        /// </summary>
        private bool _isSearchConfirmed;
        public bool IsSearchConfirmed
        {
            get { return _isSearchConfirmed; }
            set { SetProperty(ref _isSearchConfirmed, value, nameof(IsSearchConfirmed)); }
        }

        private Position _MapCenter;
        public Position MapCenter
        {
            get { return _MapCenter; }
            set { SetProperty(ref _MapCenter, value, nameof(MapCenter)); }
        }

        public MenuViewModel MenuViewModel { get; private set; }

        public PopInViewModel PopInViewModel { get; }

        private Geometry _goToLocation;
        /// <summary>
        /// Set by SearchOrRouteCommandhandler to the selected POI's location so the view can route
        /// there.
        /// </summary>
        public Geometry GoToLocation
        {
            get { return _goToLocation; }
            set { SetProperty(ref _goToLocation, value, nameof(GoToLocation)); }
        }

        /// <summary>
        /// Their Filters lists feed every filtering method below, and their open flags are read and
        /// cleared by BackCommandHandler.
        /// </summary>
        public IFilterViewModel FilterViewModel { get; private set; }
        public IRangeViewModel RangeViewModel { get; private set; }

        /// <summary>
        /// Point where the last search-around was made; recentering leaves it unchanged.
        /// </summary>
        private Position _searchAroundPosition;
        public Position SearchAroundPosition
        {
            get { return _searchAroundPosition; }
            set { SetProperty(ref _searchAroundPosition, value, nameof(SearchAroundPosition)); }
        }

        ICommand IMapViewModel.FilterCommand => FilterCommand;

        public MvxCommand FilterCommand { get; private set; }

        ICommand IMapViewModel.RangeCommand => RangeCommand;

        public MvxCommand RangeCommand { get; private set; }

        public MvxCommand BackCommand { get; private set; }

        ICommand IMapViewModel.SearchAroundCommand => SearchAroundCommand;

        public MvxCommand SearchAroundCommand { get; private set; }

        ICommand IMapViewModel.MenuCommand => MenuCommand;

        public MvxCommand MenuCommand { get; private set; }

        ICommand IMapViewModel.TutorialCommand => TutorialCommand;

        public MvxCommand TutorialCommand { get; private set; }

        ICommand IMapViewModel.SearchOrRouteCommand => SearchOrRouteCommand;

        public MvxCommand<bool> SearchOrRouteCommand { get; private set; }
        
        ICommand IMapViewModel.ReCenterCommand => ReCenterCommand;

        public MvxAsyncCommand ReCenterCommand { get; private set; }
        /// <summary>
        /// Lets a caller hand over a new ILocationService; this command is not exposed through
        /// IMapViewModel.
        /// </summary>
        public MvxCommand<ILocationService> ReInstanceLocationService { get; private set; }

        private double _heading;
        public double Heading
        {
            get { return _heading; }
            set { SetProperty(ref _heading, value, nameof(Heading)); }
        }

        private bool _isConnectionAvailable;
        public bool IsConnectionAvailable
        {
            get { return _isConnectionAvailable; }
            set { SetProperty(ref _isConnectionAvailable, value, nameof(IsConnectionAvailable)); }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value, nameof(IsLoading)); }
        }

        /// <summary>
        /// Set when the search view is opened or returned to, and read and cleared by
        /// BackCommandHandler.
        /// </summary>
        private bool IsSearcheViewLoading { get; set; }

        private bool _firstTuto;
        public bool FirstTuto
        {
            get { return _firstTuto; }
            set { SetProperty(ref _firstTuto, value, nameof(FirstTuto)); }
        }

        /// <summary>
        /// Set and reset within a single GetPoIVisibleWithLocate call; the constructor starts it at
        /// false.
        /// </summary>
        private bool _isInParis;
        public bool IsInParis
        {
            get { return _isInParis; }
            set { SetProperty(ref _isInParis, value, nameof(IsInParis)); }
        }

        /// <summary>
        /// Popup texts: ErrorToFindPOI for a null fetch result, ErrorToFindPOIHere for an empty
        /// one, ErrorConnection for HttpRequestException, ErrorToGetLocation when Start has no
        /// usable position, and ErrorStartupLoading when a refilter throws.
        /// </summary>
        private static readonly string ErrorToFindPOI = "Erreur de connexion. Vérifiez votre connexion internet et réessayez.";
        private static readonly string ErrorToFindPOIHere = "Aucun établissement ne correspond à votre recherche.";
        private static readonly string ErrorConnection = "Cette application a besoin d'accéder à votre connexion internet. Veuillez vous rendre dans les paramètres du téléphone pour vérifier votre connexion.";
        private static readonly string ErrorToGetLocation = "Cette application a besoin d'accéder à votre position. Veuillez vous rendre dans les paramètres du téléphone pour l'activer.";
        private static readonly string ErrorStartupLoading = "Les données sont en cours de téléchargement. Merci de recommencer ultérieurement.";
        
        /// <summary>
        /// Swaps in the location service passed through the ReInstanceLocationService command. A
        /// null argument keeps the current service, and both outcomes are logged through Mvx.Error.
        /// </summary>
        private void ReInstanceLocationServiceHandler(ILocationService locationService)
        {
            _newLocationService = locationService;

            if (_newLocationService != null)
            {
                Mvx.Error("not null");
                _locationService = _newLocationService;
            }
            else
            {
                Mvx.Error("null");
            }
        }

        /// <summary>
        /// Every open overlay is closed on the same press and clears action; the app is closed only
        /// when none of the checks below found anything open.
        /// </summary>
        private void BackCommandHandler()
        {
            var action = true;

            //manage back button
            if (MenuViewModel.IsMenuOpen)
            {
                MenuViewModel.IsMenuOpen = false;
                action = false;
            }

            if (PopInViewModel.IsDisplayed)
            {
                PopInViewModel.IsDisplayed = false;
                action = false;
            }

            if (FilterViewModel.IsFilterOpen)
            {
                FilterViewModel.IsFilterOpen = false;
                action = false;
            }

            if (RangeViewModel.IsRangeOpen)
            {
                RangeViewModel.IsRangeOpen = false;
                action = false;
            }

            if (IsSearcheViewLoading)
            {
                IsSearcheViewLoading = false;
                action = false;
            }

            // Checked after IsSearcheViewLoading, so when both flags are set the press ends with
            // IsSearcheViewLoading true again.
            if (IsSearchGoBack)
            {
                IsSearchGoBack = false;
                IsSearcheViewLoading = true;
                action = false;
            }

            // TutorialCommandHandler also sets this flag, so a back press after opening the
            // tutorial is handled here instead of closing the app.
            if(FirstTuto)
            {
                FirstTuto = false;
                action = false;
            }

            if (action)
            {
                _closeApplication.closeApplication();
            }
        }

        /// <summary>
        /// Gets the position with the base Token, loads the first markers around it or around the
        /// default MapCenter, then stores the control count and ends the loading state the
        /// constructor set.
        /// </summary>
        public async override void Start()
        {
            UserPosition = await _locationService.GetPositionAsync(cancellationToken: Token);
            Zoom = 15;
            // A position of exactly 0,0 is treated the same as no position.
            if (UserPosition != null && (UserPosition.Latitude != 0 || UserPosition.Longitude != 0))
            {
                // Set map center on the user location
                MapCenter = UserPosition;
                try
                {
                    // Initialize the map with a points of interest list into the alimentation of PoISource
                    var poiList = await GetPoIVisible();
                    IsSearchConfirmed = false;

                    if (poiList.Any())
                        PoISource.AddRange(poiList);
                    else
                        UIService.ShowPopUpWarning(ErrorToFindPOIHere);

                    // Requested only after the markers load; if either request throws
                    // HttpRequestException, the count keeps its earlier value.
                    _totalNumberOfControls = await GetAllControls();
                }
                catch (HttpRequestException)
                {
                    IsSearchConfirmed = false;
                    UIService.ShowConnectionPopup(ErrorConnection);
                }
            }
            else
            {
                // Warns about location access, then still loads markers around the default
                // MapCenter set in the constructor.
                if ((UserPosition == null) || ((UserPosition?.Latitude == 0) && (UserPosition?.Longitude == 0)))
                    UIService.ShowPopUp(ErrorToGetLocation);

                try
                {
                    // Initialize the map with a points of interest list into the alimentation of PoISource
                    var poiList = await GetPoIVisibleWithLocate(MapCenter.Longitude, MapCenter.Latitude);
                    if (poiList.Any())
                        PoISource.AddRange(poiList);
                    else
                        UIService.ShowPopUpWarning(ErrorToFindPOIHere);

                    _totalNumberOfControls = await GetAllControls();
                }
                catch(HttpRequestException)
                {
                    UIService.ShowConnectionPopup(ErrorConnection);
                }
            }

            // A zero count, including the one left by a failed request, is not saved.
            if (_totalNumberOfControls != 0)
            {
                _settingsManager.SaveControls(_totalNumberOfControls);
            }
            IsLoading = false;
        }

        /// <summary>
        /// Refilters the cached fetch against the current selection without a new request. If the
        /// cache is null, GetPoIVisible fetches around UserPosition first. Returns new POI objects
        /// with recomputed icons.
        /// </summary>
        private async Task<IEnumerable<POI>> FilterSavedPoi()
        {
            // An empty selection means every filter applies.
            var filters = FilterViewModel.Filters.Where(f => f.IsSelected).ToList();
            var listFilter = new List<POI>();

            if (!filters.Any())
            {
                filters = FilterViewModel.Filters.ToList();
            }

            if (_savedPoISource == null)
                _savedPoISource = await GetPoIVisible();

            // Rating filters map to evaluation types: NoteA to VeryGood, NoteB to Good, NoteC to
            // ToImprove and NoteD to ToFixQuickly. Other filters add nothing, so
            // evaluationTypes.Count equals the number of rating filters.
            var evaluationTypes = new List<EvaluationType> ();
            foreach (var filter in filters)
            {
                switch (filter.Type)
                {
                    case UAType.NoteA:
                        evaluationTypes.Add(EvaluationType.VeryGood);
                        break;
                    case UAType.NoteB:
                        evaluationTypes.Add(EvaluationType.Good);
                        break;
                    case UAType.NoteD:
                        evaluationTypes.Add(EvaluationType.ToFixQuickly);
                        break;
                    case UAType.NoteC:
                        evaluationTypes.Add(EvaluationType.ToImprove);
                        break;
                }
            }

            // The counts give three cases: ratings plus other filters, no ratings, or only
            // ratings. Selecting Restaurant and NoteA gives filters.Count 2 and one evaluation
            // type, so the first branch keeps POIs with restaurant units rated VeryGood, and
            // non-restaurant POIs on the map with a unit whose activity mentions a filter's
            // TypeName and that is rated VeryGood.
            foreach (var filterItem in filters)
            {
                //s'il y a des évaluations sélectionnés mais pas tout
                if(evaluationTypes.Count > 0 && filters.Count > evaluationTypes.Count)
                {
                    listFilter.AddRange(_savedPoISource.Where(x => 
                        x.DisplayAs.Type != UAType.Restaurant && x.ShowOnMap 
                        && x.InspectedUnits.Any(i => i.Activities.Any(a => a.Contains(filterItem.TypeName)) && evaluationTypes.Any(ev => ev == i.Evaluation.Type)))
                        .ToList());
                    //pour les restaurants
                    if(filterItem.Type == UAType.Restaurant)
                    {
                        listFilter.AddRange(_savedPoISource.Where(x => 
                            x.InspectedUnits.Any(i => i.Type.Type == UAType.Restaurant && evaluationTypes.Any(ev => ev == i.Evaluation.Type)))
                            .ToList());
                    }
                }
                //fonction d'orgine
                else if (evaluationTypes.Count == 0 && filters.Count > evaluationTypes.Count) // s'il n'y a pas d'évaluations sélectionnés mais des autres
                {
                    listFilter.AddRange(_savedPoISource.Where(x => 
                            x.DisplayAs.Type != UAType.Restaurant && x.ShowOnMap
                            && x.InspectedUnits.Any(i => i.Activities.Any(a => a.Contains(filterItem.TypeName))))
                            .ToList());
                    //pour les restaurants
                    if (filterItem.Type == UAType.Restaurant)
                    {
                        listFilter.AddRange(_savedPoISource.Where(x => x.InspectedUnits.Any(i => i.Type.Type == UAType.Restaurant))
                            .ToList());
                    }
                }
                // s'il y a des évaluations sélectionnés et toute les évaluations sont sélectionnés
                else if(evaluationTypes.Count > 0 && filters.Count == evaluationTypes.Count)
                {
                    // With only ratings selected, the activity test is dropped. Any non-restaurant
                    // POI on the map with a unit in a selected rating is added once per filter;
                    // Union later removes the repeats.
                    listFilter.AddRange(_savedPoISource.Where(poi => poi.DisplayAs.Type != UAType.Restaurant && poi.ShowOnMap
                                        && poi.InspectedUnits.Any(i => evaluationTypes.Any(ev => ev == i.Evaluation.Type)))
                                        .ToList()); 
                }
            }

            // s'il y a des évaluations sélectionnés mais pas tout
            List<POI> resultsPoI;
            // The second pass matches the POI's own DisplayAs type against the filters instead of
            // unit activities, and requires coordinates. The same three cases decide whether a
            // unit rating must also match.
            if(evaluationTypes.Count > 0 && filters.Count > evaluationTypes.Count)
            {
                resultsPoI = _savedPoISource.Where(poi => poi.ShowOnMap && poi.Location?.Coordinates != null 
                                           && filters.SingleOrDefault(z => z.Type == poi.DisplayAs.Type) != null
                                           && poi.InspectedUnits.Any(a => evaluationTypes.Any(ev => ev == a.Evaluation.Type))).ToList();
            }
            // s'il y a des évaluations sélectionnés et toutes les évaluations sélectionnés
            else if(evaluationTypes.Count > 0 && filters.Count == evaluationTypes.Count)
            {
                resultsPoI = _savedPoISource.Where(poi => poi.ShowOnMap && poi.Location?.Coordinates != null
                                                    && poi.InspectedUnits.Any(a => evaluationTypes.Any(ev => ev == a.Evaluation.Type))).ToList();
            }
            else //s'il n'y a pas d'évaluations sélectionnés mais des autres
            {
                resultsPoI = _savedPoISource.Where(poi => poi.ShowOnMap && poi.Location?.Coordinates != null 
                                                    && filters.SingleOrDefault(z => z.Type == poi.DisplayAs.Type) != null).ToList();
            }

            // Union merges both passes and drops duplicates, so a POI found by several filters
            // appears once.
            listFilter = listFilter.Union(resultsPoI).ToList();

            // Copies each POI so the icon assignment below changes the copies, not the objects in
            // _savedPoISource that later refilters start from.
            listFilter = listFilter.Select(m => new POI
            {
                Id = m.Id,
                DisplayAs = m.DisplayAs,
                InspectedUnits = m.InspectedUnits,
                Location = m.Location,
                ShowOnMap = m.ShowOnMap
            }).ToList();

            foreach (var item in listFilter)
            {
                item.DisplayAs = ChangeIconFilter(item);
            }

            return listFilter;
        }

        /// <summary>
        /// Called by FilterViewModel when its selection changes. It clears the map even when the
        /// result is empty and then warns; any exception shows ErrorStartupLoading instead.
        /// </summary>
        private async void OnFilterChanged()
        {
            try
            {
                var filterList = await FilterSavedPoi();
                PoISource.Clear();
                if (filterList.Any())
                    PoISource.AddRange(filterList);
                else
                    UIService.ShowPopUpWarning(ErrorToFindPOIHere);
            }
            catch (System.Exception)
            {
                UIService.ShowPopUpWarning(ErrorStartupLoading);
            }            
        }

        /// <summary>
        /// A new radius drops the cache, so FilterSavedPoi fetches again around the phone's
        /// position with it. Without a position, the cache is only filtered again.
        /// </summary>
        private async void OnRangeChanged()
        {
            // FilterSavedPoi refetches through GetPoIVisible, which reads UserPosition's
            // coordinates; that is why dropping the cache depends on a position.
            if (UserPosition != null)
                _savedPoISource = null;
            try
            {
                var filterList = await FilterSavedPoi();
                PoISource.Clear();
                if (filterList.Any())
                    PoISource.AddRange(filterList);
                else
                    UIService.ShowPopUpWarning(ErrorToFindPOIHere);
            }
            catch (System.Exception)
            {
                UIService.ShowPopUpWarning(ErrorStartupLoading);
            }
        }

        private void MenuCommandHandler()
        {
            MenuViewModel.IsMenuOpen = !MenuViewModel.IsMenuOpen;
        }

        private void FilterCommandhandler()
        {
            FilterViewModel.IsFilterOpen = true;
        }

        private void RangeCommandhandler()
        {
            RangeViewModel.IsRangeOpen = true;
        }

        /// <summary>
        /// Writing the field instead of FirstTuto raises no property change, but BackCommandHandler
        /// still treats the tutorial as open.
        /// </summary>
        private void TutorialCommandHandler()
        {
            _firstTuto = true;
            base.ShowViewModel<TutorialViewModel>();
        }

        private async void RetargetCommandhandler()
        {
            await ReCenterCommandHandlerAsync();
        }

        /// <summary>
        /// true requires a SelectedPoI, because its Location is read to set GoToLocation; false
        /// opens the search view and flags it for BackCommandHandler.
        /// </summary>
        private void SearchOrRouteCommandhandler(bool parameter)
        {
            if (parameter)
            {
                GoToLocation = SelectedPoI.Location;
            }
            else
            {
                IsSearcheViewLoading = true;
                ShowViewModel<SearchViewModel>();
            }
        }

        /// <summary>
        /// Fetches around the current map center, not the user's position, and replaces the
        /// markers. The search point and search flags are set only when the service returns a list.
        /// </summary>
        private async void SearchAroundCommandhandler()
        {
            IsLoading = true;
           
            try
            {
                var poiList = await GetPoIVisibleWithLocate(MapCenter.Longitude, MapCenter.Latitude);
                PoISource.Clear();
                if (poiList != null)
                {
                    // A separate Position is built from MapCenter's coordinates as they are at
                    // search time.
                    SearchAroundPosition = new Position()
                    {
                        Latitude = MapCenter.Latitude,
                        Longitude = MapCenter.Longitude
                    };
                    PoISource.AddRange(poiList);
                   
                    IsSearchAround = true;
                    IsSearchConfirmed = true;
                    IsLoading = false;

                    // An empty list still counts as a confirmed search; the only difference is the
                    // warning.
                    if (!poiList.Any())
                        UIService.ShowPopUpWarning(ErrorToFindPOIHere);
                }
                else
                {
                    // A null result is reported with ErrorToFindPOI and resets both search flags.
                    IsLoading = false;
                    UIService.ShowPopUpWarning(ErrorToFindPOI);
                    IsSearchAround = false;
                    IsSearchConfirmed = false;
                }

            }

            catch (HttpRequestException)
            {
                IsLoading = false;
                IsSearchAround = false;
                IsSearchConfirmed = false;
                UIService.ShowConnectionPopup(ErrorConnection);
            }

        }

        /// <summary>
        /// Returns the service's task without awaiting it; callers await it.
        /// </summary>
        private Task<int> GetAllControls()
        {
           return _poiService.GetTotalNumberOfControls();
        }

        /// <summary>
        /// Fetches around UserPosition, which must be non-null, using the saved radius and
        /// CommonConstants.Limit, and stores the raw list in _savedPoISource. Filtering uses
        /// activity and type only, so rating filters match only through their TypeName. Icons are
        /// recomputed on the cached POI objects themselves.
        /// </summary>
        private async Task<IEnumerable<POI>> GetPoIVisible()
        {
            _savedPoISource = await _poiService.GetPointsOfInterestNear(UserPosition.Longitude, UserPosition.Latitude, _settingsManager.RetrieveRadius(),  CommonConstants.Limit);
            var filters = FilterViewModel.Filters.Where(f => f.IsSelected).ToList();
            var listFilter = new List<POI>();

            if (!filters.Any())
            {
                filters = FilterViewModel.Filters.ToList();
            }


            // For each filter, non-restaurant POIs on the map with an activity containing its
            // TypeName are added. The Restaurant filter also adds every POI with a restaurant
            // unit, without a ShowOnMap check.
            foreach (var filterItem in filters)
            {
                listFilter.AddRange(_savedPoISource.Where(x =>
                    x.DisplayAs.Type != UAType.Restaurant
                    && x.ShowOnMap
                    && x.InspectedUnits.Any(i => i.Activities.Any(a => a.Contains(filterItem.TypeName)))).ToList());
                //pour les restaurants
                if (filterItem.Type == UAType.Restaurant)
                {
                    listFilter.AddRange(_savedPoISource.Where(x => x.InspectedUnits.Any(i => i.Type.Type == UAType.Restaurant))
                        .ToList());
                }
            }

            // Needs coordinates and a filter matching the POI's DisplayAs type. SingleOrDefault
            // throws InvalidOperationException if two filters share a type, so filter types must
            // be distinct.
            var filteredResultsPoI = _savedPoISource.Where(poi => poi.ShowOnMap && poi.Location?.Coordinates != null
                                               && filters.SingleOrDefault(z => z.Type == poi.DisplayAs.Type) != null).ToList();

            listFilter = listFilter.Union(filteredResultsPoI).ToList();

            foreach (var item in listFilter)
            {
                item.DisplayAs = ChangeIconFilter(item);
            }

            return listFilter;
        }

        /// <summary>
        /// Always fetches fresh data around the given point and replaces the cache, then filters it
        /// the same way FilterSavedPoi does.
        /// </summary>
        private async Task<IEnumerable<POI>> GetPoIVisibleWithLocate(double longitude, double latitude)
        {
            // Example: the constructor's default center, longitude 2.349927 and latitude
            // 48.853446, falls inside this box, so the radius becomes
            // CommonConstants.RadiusInParis; outside the box the saved radius is used.
            if (longitude >= 2.23 && longitude <= 2.43 && latitude >= 48.81 && latitude <= 48.90)
            {
                IsInParis = true;
            }

            double radius = IsInParis ? CommonConstants.RadiusInParis : _settingsManager.RetrieveRadius();

            // Reset before the request, so the flag is true only while the radius is chosen, and
            // each call starts the box check from false.
            IsInParis = false;
            _savedPoISource = await _poiService.GetPointsOfInterestNear(longitude, latitude, radius,  CommonConstants.Limit);
            var filters = FilterViewModel.Filters.Where(f => f.IsSelected).ToList();
            var listFilter = new List<POI>();

            if (!filters.Any())
            {
                filters = FilterViewModel.Filters.ToList();
            }

            // The rating mapping and three-case filtering below match FilterSavedPoi step for
            // step, except that no POI copy is made.
            var evaluationTypes = new List<EvaluationType>();
            foreach (var filter in filters)
            {
                switch (filter.Type)
                {
                    case UAType.NoteA:
                        evaluationTypes.Add(EvaluationType.VeryGood);
                        break;
                    case UAType.NoteB:
                        evaluationTypes.Add(EvaluationType.Good);
                        break;
                    case UAType.NoteD:
                        evaluationTypes.Add(EvaluationType.ToFixQuickly);
                        break;
                    case UAType.NoteC:
                        evaluationTypes.Add(EvaluationType.ToImprove);
                        break;
                }
            }

            foreach (var filterItem in filters)
            {
                //s'il y a des évaluations sélectionnés mais pas tout
                if (evaluationTypes.Count > 0 && filters.Count > evaluationTypes.Count)
                {
                    listFilter.AddRange(_savedPoISource.Where(x =>
                        x.DisplayAs.Type != UAType.Restaurant && x.ShowOnMap
                        && x.InspectedUnits.Any(i => i.Activities.Any(a => a.Contains(filterItem.TypeName)) && evaluationTypes.Any(ev => ev == i.Evaluation.Type)))
                        .ToList());
                    //pour les restaurants
                    if (filterItem.Type == UAType.Restaurant)
                    {
                        listFilter.AddRange(_savedPoISource.Where(x =>
                            x.InspectedUnits.Any(i => i.Type.Type == UAType.Restaurant && evaluationTypes.Any(ev => ev == i.Evaluation.Type)))
                            .ToList());
                    }
                }
                //fonction d'orgine
                else if (evaluationTypes.Count == 0 && filters.Count > evaluationTypes.Count) // s'il n'y a pas d'évaluations sélectionnés mais des autres
                {
                    listFilter.AddRange(_savedPoISource.Where(x =>
                            x.DisplayAs.Type != UAType.Restaurant && x.ShowOnMap
                            && x.InspectedUnits.Any(i => i.Activities.Any(a => a.Contains(filterItem.TypeName))))
                            .ToList());
                    //pour les restaurants
                    if (filterItem.Type == UAType.Restaurant)
                    {
                        listFilter.AddRange(_savedPoISource.Where(x => x.InspectedUnits.Any(i => i.Type.Type == UAType.Restaurant))
                            .ToList());
                    }
                }
                // s'il y a des évaluations sélectionnés et toute les évaluations sont sélectionnés
                else if (evaluationTypes.Count > 0 && filters.Count == evaluationTypes.Count)
                {
                    listFilter.AddRange(_savedPoISource.Where(poi => poi.DisplayAs.Type != UAType.Restaurant && poi.ShowOnMap
                                        && poi.InspectedUnits.Any(i => evaluationTypes.Any(ev => ev == i.Evaluation.Type)))
                                        .ToList());
                }
            }

            // s'il y a des évaluations sélectionnés mais pas tout
            List<POI> resultsPoI;
            if (evaluationTypes.Count > 0 && filters.Count > evaluationTypes.Count)
            {
                resultsPoI = _savedPoISource.Where(poi => poi.ShowOnMap && poi.Location?.Coordinates != null
                                           && filters.SingleOrDefault(z => z.Type == poi.DisplayAs.Type) != null
                                           && poi.InspectedUnits.Any(a => evaluationTypes.Any(ev => ev == a.Evaluation.Type))).ToList();
            }
            // s'il y a des évaluations sélectionnés et toutes les évaluations sélectionnés
            else if (evaluationTypes.Count > 0 && filters.Count == evaluationTypes.Count)
            {
                resultsPoI = _savedPoISource.Where(poi => poi.ShowOnMap && poi.Location?.Coordinates != null
                                                    && poi.InspectedUnits.Any(a => evaluationTypes.Any(ev => ev == a.Evaluation.Type))).ToList();
            }
            else //s'il n'y a pas d'évaluations sélectionnés mais des autres
            {
                resultsPoI = _savedPoISource.Where(poi => poi.ShowOnMap && poi.Location?.Coordinates != null
                                                    && filters.SingleOrDefault(z => z.Type == poi.DisplayAs.Type) != null).ToList();
            }

            // Icons are then set on the POIs of the new cache itself, since there is no copy here.
            listFilter = listFilter.Union(resultsPoI).ToList();

            // faire la répartition des poi's (si on doit changer l'icone)

            foreach (var item in listFilter)
            {
                item.DisplayAs = ChangeIconFilter(item);
            }
            
            return listFilter;
        }

        /// <summary>
        /// Chooses a marker icon. POIs whose units are all restaurants keep DisplayAs, and so do
        /// POIs with no units, since All is true for an empty list. Otherwise the units left by
        /// ApplyFilters decide the icon.
        /// </summary>
        private UATypeDefinition ChangeIconFilter(POI item)
        {
            if (!item.InspectedUnits.All(x => x.Type.Type == UAType.Restaurant))
            {
                var activityUnit = ApplyFilters(item.InspectedUnits.Select(unit => new ActivityUnit(unit)).ToList());
                
                if(activityUnit != null && activityUnit.Count() > 0)
                {
                    var firstType = activityUnit.First().Type;

                    // One shared type gives that type's definition. Mixed types, such as a
                    // restaurant unit beside a unit of another type, give a new Various definition
                    // named Multi activité. With no units left, DisplayAs is kept.
                    if (activityUnit.All(i => i.Type.Type == firstType.Type))
                    {
                        return firstType;
                    }
                    else
                    {
                        return new UATypeDefinition()
                        {
                            Name = "Multi activité",
                            Type = UAType.Various
                        };
                    }
                }
                return item.DisplayAs;
                
            }
            
            return item.DisplayAs;
        }

        /// <summary>
        /// Resets the search state, reads the position again and reloads markers around it. If
        /// there is no position, or it is 0,0, the method only clears IsLoading and leaves the map
        /// as it was.
        /// </summary>
        private async Task ReCenterCommandHandlerAsync()
        {
            IsLoading = true;
            IsSearchAround = false;
            IsSearchConfirmed = false;
            IsTapSearch = false;
            // Stepping through 14 means the final value 15 is always a change, even when Zoom was
            // already 15, so a property change for the zoom is raised on every recenter.
            Zoom = 14;
            Zoom = 15;
            // Called without the base Token, unlike in Start.
            var position = await _locationService.GetPositionAsync();

            if (position != null)
            {
                if (position.Latitude != 0 || position.Longitude != 0)
                {
                    MapCenter = position;

                    try
                    {
                        var poiList = await GetPoIVisibleWithLocate(MapCenter.Longitude, MapCenter.Latitude);
                        // Markers are replaced only when the fetch finds some; an empty result
                        // keeps the previous markers and shows a warning.
                        if (poiList.Any())
                        {
                            PoISource.Clear();
                            PoISource.AddRange(poiList);
                        }
                        else
                            UIService.ShowPopUpWarning(ErrorToFindPOIHere);
                    }
                    catch (HttpRequestException)
                    {
                        // The finally block still clears IsLoading.
                        UIService.ShowConnectionPopup(ErrorConnection);
                        return;
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            }
            // Reached when no usable position was found, or after a reload without errors, where
            // finally has already cleared IsLoading.
            IsLoading = false;
        }


        /// <summary>
        /// Removes from items, in place, every unit not matched by the filters, and returns the
        /// same list. Various units are kept if any filter TypeName appears in their
        /// Activities. Other units are kept if their type is a selected filter, or if only ratings
        /// are selected (nbEval equals filters.Count).
        /// </summary>
        private List<ActivityUnit> ApplyFilters(List<ActivityUnit> items)
        {
            var filters = FilterViewModel.Filters.Where(f => f.IsSelected).ToList();

            // Like the other filtering methods, an empty selection falls back to all filters.
            if (filters.Count == 0)
                filters = FilterViewModel.Filters.ToList();

            int nbItem = items.Count;

            // Counts the selected rating filters, NoteA to NoteD, for the type test below.
            int nbEval = 0;
            foreach (var item in filters)
            {
                if (item.Type == UAType.NoteA ||
                    item.Type == UAType.NoteB ||
                    item.Type == UAType.NoteC ||
                    item.Type == UAType.NoteD)
                {
                    nbEval++;
                }
            }


            // Removing an item shifts later items down, so each removal refreshes nbItem and steps
            // i back to revisit the same index. Example: with filters {Restaurant} and items
            // [Restaurant unit, Various unit whose Activities lack Restaurant's TypeName], i=0
            // keeps the first item; i=1 removes the second, nbItem becomes 1, i drops to 0 and the
            // loop ends at i=1.
            for (int i = 0; i < nbItem; i++)
            {
                var current = items.ElementAt(i);
                // Various units skip the type test; they are judged by their Activities and then
                // move on with continue.
                if (current.Type.Type == UAType.Various)
                {
                    if (filters.All(f => !current.Activities.Contains(f.TypeName)))
                    {
                        items.Remove(current);
                        nbItem = items.Count;
                        i--;
                    }
                    continue;
                }
                // Example: filters {Restaurant, NoteA} give nbEval 1 against a count of 2, so any
                // unit whose type is neither Restaurant nor NoteA is removed.
                if (nbEval != filters.Count && filters.All(f => f.Type != current.Type.Type))
                {
                    items.Remove(current);
                    nbItem = items.Count;
                    i--;
                }
            }

            return items;
        }
    }
}
