/*
 * Drives a search screen for units of activity, searching either by agreement number or by name,
 * postal code and city through ISearchPoiService. Each command handler awaits a sorted result
 * task, then fills SearchResults and the SearchDone, GotResults and GotTooManyElements flags, but
 * only while IsSearching is still true; it then sets IsSearching back to false. BackCommand clears
 * IsSearching and closes the screen, so results arriving afterwards are dropped. SummaryCommand
 * opens SummaryViewModel and passes along the current search fields and scroll position.
 */
using JalsaVex.Base;
using JalsaVex.Business;
using JalsaVex.Services;
using JalsaVexModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using System.Collections.ObjectModel;
using JalsaVex.Extensions;
using System.Linq;
using JalsaVex.Interfaces;

namespace JalsaVex.ViewModels
{
    public class SearchViewModel : BaseViewModel, ISearchViewModel
    {
        /// <summary>
        /// User-facing French messages. The first is for a failed or cancelled search; the second
        /// is for name, postal code and city searches that return more than 100 units.
        /// </summary>
        private static string ErrorToFindPOI = "Erreur de connexion. Vérifiez votre connexion internet et réessayez.";
        private static string ErrorTooMuchUA = "Plus de 100 résultats trouvés. Veuillez affiner votre recherche.";

        /// <summary>
        /// Token source handed to both service calls. It is not created in this class, so whoever
        /// sets Cts controls cancellation.
        /// </summary>
        private CancellationTokenSource _cts;
        public CancellationTokenSource Cts
        {
            get { return _cts; }
            set { SetProperty(ref _cts, value); }
        }

        private UnitOfActivity _selectedItem;
        private ISearchPoiService _searchPoiService;
        private string _agreement;
        private string _name;
        private string _zip;
        private string _city;
        private bool _searchDone;
        private bool _isGoBack;
        private bool _gotResults;
        private bool _gotTooManyElements;
        private double _verticalScroll;
        private bool _isSearching;

        public SearchViewModel(
            IPoiService poiService,
            IUIService uiService,
            ISearchPoiService searchPoiService) : base(poiService, uiService)
        {
            _searchPoiService = searchPoiService;
            SearchAgreementCommand = new MvxAsyncCommand(SearchAgreementCommandHandler);
            SearchWithInfosCommand = new MvxAsyncCommand(SearchWithInfosCommandHandler);
            SummaryCommand = new MvxCommand<string>(SummaryCommandHandler);
            BackCommand = new MvxCommand(BackCommandHandler);

            SearchResults = new ObservableCollection<UnitOfActivity>();
            SearchDone = false;
            // Starting GotResults as true keeps the empty-result state off before any search has
            // run. The handlers later set it to whether any results exist.
            GotResults = true;
            GotTooManyElements = false;
            SelectedItem = new ActivityUnit();
            IsSearching = false;
        }

        public ICommand SearchAgreementCommand { get; }

        public ICommand SearchWithInfosCommand { get; }

        /// <summary>
        /// Explicit interface members expose the concrete Mvx commands as plain ICommand.
        /// </summary>
        ICommand ISearchViewModel.BackCommand
        {
            get { return BackCommand; }
        }

        public MvxCommand BackCommand { get; private set; }

        ICommand ISearchViewModel.SummaryCommand
        {
            get { return SummaryCommand; }
        }

        public MvxCommand<string> SummaryCommand { get; private set; }

        /// <summary>
        /// The interface sees the same ObservableCollection as a read-only sequence.
        /// </summary>
        IEnumerable<UnitOfActivity> ISearchViewModel.SearchResults
        {
            get { return this.SearchResults; }
        }

        public UnitOfActivity SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                SetProperty(ref _selectedItem, value);
            }
        }

        public ObservableCollection<UnitOfActivity> SearchResults { get; private set; }
        public string Agreement
        {
            get { return _agreement; }
            set { SetProperty(ref _agreement, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public string Zip
        {
            get { return _zip; }
            set { SetProperty(ref _zip, value); }
        }

        public string City
        {
            get { return _city; }
            set { SetProperty(ref _city, value); }
        }

        public bool SearchDone
        {
            get { return _searchDone; }
            set { SetProperty(ref _searchDone, value); }
        }

        /// <summary>
        /// Also copies the value to IsSearchGoBack, a base-class member, on every set, even when
        /// SetProperty finds no change.
        /// </summary>
        public bool IsGoBack
        {
            get { return _isGoBack; }
            set
            {
                SetProperty(ref _isGoBack, value);
                IsSearchGoBack = value;
            }
        }

        public bool GotResults
        {
            get { return _gotResults; }
            set { SetProperty(ref _gotResults, value); }
        }
        public bool GotTooManyElements
        {
            get { return _gotTooManyElements; }
            set { SetProperty(ref _gotTooManyElements, value); }
        }
        /// <summary>
        /// Kept so that SummaryCommandHandler can pass the list position on to the summary screen.
        /// </summary>
        public double VerticalScroll
        {
            get { return _verticalScroll; }
            set { SetProperty(ref _verticalScroll, value); }
        }
        public bool IsSearching
        {
            get { return _isSearching; }
            set { SetProperty(ref _isSearching, value); }
        }

        /// <summary>
        /// Dropping IsSearching before closing makes any search still in flight skip its result
        /// handling when it completes.
        /// </summary>
        private void BackCommandHandler()
        {
            if (IsSearching)
            {
                IsSearching = false;
            }
            Close(this);
        }

        private async Task SearchAgreementCommandHandler()
        {
            var listUa = await SearchUAWithAgreement(Agreement);
            // A null list means the service call faulted or was cancelled. IsSearching being false
            // means the user has already left, so in that case neither results nor an error popup
            // are shown.
            if (listUa != null && IsSearching)
            {
                List<UnitOfActivity> result = listUa.ToList();
                // add the poi collection to the list
                SearchResults.Clear();
                // Agreement searches have no 100-item cap, unlike SearchWithInfosCommandHandler.
                SearchResults.AddRange(result);
                SearchDone = true;
                GotTooManyElements = false;
                GotResults = result.Any();
            }
            else if (listUa == null && IsSearching)
            {
                UIService.ShowPopUpWarning(ErrorToFindPOI);
            }
            // Reset on every path, including the error and already-left paths.
            IsSearching = false;
        }

        private async Task SearchWithInfosCommandHandler()
        {
            var listUa = await SearchUA(Name, Zip, City);
            if (listUa != null && IsSearching)
            {
                List<UnitOfActivity> result = listUa.ToList();
                // Up to 100 results all fit; more, for example 150, show a warning and list 100
                // entries.
                if (result.Count <= 100)
                {
                    SearchResults.Clear();
                    SearchResults.AddRange(result);
                    SearchDone = true;
                    GotTooManyElements = false;
                    GotResults = result.Any();
                }
                else
                {
                    // Take keeps the first 100 units in the name, postal code, city ordering, so
                    // units later in that order are left out. GotResults is forced true because
                    // the list is not empty.
                    UIService.ShowPopUpWarning(ErrorTooMuchUA);
                    SearchResults.Clear();
                    SearchResults.AddRange(result.Take(100));
                    GotResults = true;
                    SearchDone = true;
                    GotTooManyElements = true;
                }
            }
            else if (listUa == null && IsSearching)
            {
                UIService.ShowPopUpWarning(ErrorToFindPOI);
            }
            IsSearching = false;
        }

        /// <summary>
        /// Wraps the service call so that a faulted or cancelled task becomes a completed task with
        /// a null result instead of rethrowing. Successful results are sorted by Name, then
        /// PostalCode, then City.
        /// </summary>
        private Task<IOrderedEnumerable<UnitOfActivity>> SearchUAWithAgreement(string agreement)
        {
            // Notice how this operation takes cancellation into account
            return _searchPoiService.SearchUnitOfActivitiesWithAgreement(Agreement, Cts).ContinueWith(
                t =>
                {
                    // IsCompleted is also true for faulted and cancelled tasks, so the two extra
                    // checks are what keep t.Result from being read after a failure, where reading
                    // it would throw.
                    if (t.IsCompleted && !t.IsFaulted && !t.IsCanceled)
                    {
                        return t.Result.OrderBy(a => a.Name).ThenBy(a => a.PostalCode).ThenBy(a => a.City);
                    }

                    return null;
                });
        }

        /// <summary>
        /// Same wrapping and ordering as SearchUAWithAgreement, applied to the name, postal code
        /// and city search.
        /// </summary>
        private Task<IOrderedEnumerable<UnitOfActivity>> SearchUA(string name, string zip, string city)
        {
            // Notice how this operation takes cancellation into account
            return _searchPoiService.SearchUnitOfActivities(Cts, name, zip, city).ContinueWith(
                t =>
                {
                    if (t.IsCompleted && !t.IsFaulted && !t.IsCanceled)
                    {
                        return t.Result.OrderBy(a => a.Name).ThenBy(a => a.PostalCode).ThenBy(a => a.City);
                    }

                    return null;
                });
        }

        /// <summary>
        /// The property names of the anonymous object must match the parameters of
        /// SummaryViewModel.Init, because MvvmCross binds them by name; the scroll position is read
        /// from the field. The search-results and map-state parameters of Init are not supplied
        /// here.
        /// </summary>
        public void SummaryCommandHandler(string activity)
        {
            ShowViewModel<SummaryViewModel>(new { jsonActivity = activity, verticalScroll = _verticalScroll, agreement = _agreement, name = _name, zip = _zip, city = _city });
        }

        /// <summary>
        /// Flattens the parameter object into a property dictionary with
        /// ToSimplePropertyDictionary, puts it on a default request for T, and asks the resolved
        /// view dispatcher to show it.
        /// </summary>
        protected static void ShowViewModel<T>(object parameter) where T : IMvxViewModel
        {
            var dispatcher = Mvx.Resolve<IMvxViewDispatcher>();
            var request = MvxViewModelRequest.GetDefaultRequest(typeof(T));
            request.ParameterValues = parameter.ToSimplePropertyDictionary();
            dispatcher.ShowViewModel(request);
        }


        /// <summary>
        /// Overload for a SummaryActivity argument with an ISummaryViewModel target. Passing an
        /// anonymous object, as SummaryCommandHandler does, resolves to the object overload above.
        /// </summary>
        protected static void ShowViewModel<T>(SummaryActivity parameter) where T : ISummaryViewModel
        {
            var dispatcher = Mvx.Resolve<IMvxViewDispatcher>();
            var request = MvxViewModelRequest.GetDefaultRequest(typeof(T));
            request.ParameterValues = parameter.ToSimplePropertyDictionary();
            dispatcher.ShowViewModel(request);
        }
    }
}
