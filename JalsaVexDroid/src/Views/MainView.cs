/*
 * Drives the map screen: it forwards taps to MainViewModel commands and turns view-model property
 * changes into camera moves, dialogs and new activities. Markers mirror PoISource, and markerPois
 * links each marker id back to its POI so a tap can open the pop-in for it. The map arrives
 * asynchronously, so everything touching it waits for OnMapReady or checks for null, and POIs
 * loaded earlier are drawn once it is ready. Four view models feed one change handler, and screen
 * views are reported to Google Analytics by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using JalsaVex.DesignModels;
using JalsaVex.Droid.Core;
using JalsaVex.Droid.Interfaces;
using JalsaVex.Helpers;
using JalsaVex.Services;
using JalsaVexModel;
using MvvmCross.Droid.Views;

namespace JalsaVex.Droid.Views
{
    /// <summary>
    /// The map of the establishments, with the buttons that open the other screens and dialogs.
    /// </summary>
    [Activity(Label = "MainView", Theme = "@style/MyTheme.NoTitle")]
    public class MainView : MvxActivity, IOnMapReadyCallback, IFilterListener
    {
        /// <summary>
        /// Casts the MvvmCross view model; any other type throws InvalidCastException on first
        /// access.
        /// </summary>
        public new MainViewModel ViewModel
        {
            get { return (MainViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        MapView mapView;
        /// <summary>
        /// Null until OnMapReady runs; MoveCamera and AddMarkers check it before use.
        /// </summary>
        GoogleMap map;
        Button menu;
        Button recherche;
        Button filtre;
        Button rayon;
        Button rangeButton;
        Button rechercheIci;
        Button recentrer;
        View progressBar;
        Typeface font;
        Typeface font2;

        // The POI of each marker, by marker id.
        Dictionary<string, POI> markerPois = new Dictionary<string, POI>();

        /// <summary>
        /// Static, so every MainView instance shares the tracker built by the latest OnCreate.
        /// </summary>
        static GoogleAnalytics GAInstance;
        static Tracker GATracker;
        public string TrackingId = Settings.GoogleAnalyticsId;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.MainView);

            GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
            // Queued hits are sent every 10 seconds.
            GAInstance.SetLocalDispatchPeriod(10);
            GATracker = GAInstance.NewTracker(TrackingId);
            GATracker.EnableExceptionReporting(false);
            GATracker.EnableAdvertisingIdCollection(true);
            // With automatic tracking off, only TrackPage records screen views.
            GATracker.EnableAutoActivityTracking(false);

            font = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-SemiBold.ttf");
            font2 = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-Regular.ttf");

            mapView = FindViewById<MapView>(Resource.Id.map);
            menu = FindViewById<Button>(Resource.Id.buttonMenu);
            recherche = FindViewById<Button>(Resource.Id.buttonRecherche);
            filtre = FindViewById<Button>(Resource.Id.buttonFiltre);
            rayon = FindViewById<Button>(Resource.Id.buttonRayon);
            rangeButton = FindViewById<Button>(Resource.Id.rangeButton);
            rechercheIci = FindViewById<Button>(Resource.Id.buttonRechercheIci);
            recentrer = FindViewById<Button>(Resource.Id.buttonRecentrer);
            progressBar = FindViewById<View>(Resource.Id.progressBar);

            // The MapView must receive the activity's lifecycle calls, starting with OnCreate,
            // before the map is requested; OnResume forwards its call too.
            mapView.OnCreate(bundle);
            mapView.GetMapAsync(this);

            menu.Click += Menu;
            recherche.Click += Recherche;
            filtre.Click += Filtre;
            rayon.Click += Rayon;
            rangeButton.Click += Range;
            rechercheIci.Click += RechercheIci;
            recentrer.Click += Recentrer;

            menu.SetTypeface(font, TypefaceStyle.Bold);
            recherche.SetTypeface(font, TypefaceStyle.Bold);
            filtre.SetTypeface(font, TypefaceStyle.Bold);
            rayon.SetTypeface(font, TypefaceStyle.Bold);
            rechercheIci.SetTypeface(font, TypefaceStyle.Bold);
            recentrer.SetTypeface(font, TypefaceStyle.Bold);

            // ViewModelChanged ignores the sender and switches on the property name alone, so the
            // four view models must not share a name it handles.
            ViewModel.PropertyChanged += ViewModelChanged;
            ViewModel.MenuViewModel.PropertyChanged += ViewModelChanged;
            ((INotifyPropertyChanged)ViewModel.FilterViewModel).PropertyChanged += ViewModelChanged;
            ((INotifyPropertyChanged)ViewModel.RangeViewModel).PropertyChanged += ViewModelChanged;
            // Subscribed before the map exists; AddMarkers skips additions until then, and
            // OnMapReady draws the whole collection.
            ViewModel.PoISource.CollectionChanged += PoISourceChanged;

            // On a first start the tutorial opens over the map.
            if (ViewModel.FirstTuto)
            {
                StartActivity(typeof(ViewTutoFragment));
            }

            // Each creation reports this screen under the name MapPage.
            TrackPage("MapPage");
        }

        /// <summary>
        /// Back on top: the menu and the pop-in that were over the map are closed.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            mapView.OnResume();
            // If IsMenuOpen stayed true, setting it true again would raise no change and the menu
            // would not reopen.
            ViewModel.MenuViewModel.IsMenuOpen = false;
            ViewModel.PopInViewModel.IsDisplayed = false;
        }

        public override void OnBackPressed()
        {
            // The base handler is not called, so the activity closes only if the view model's back
            // command does that.
            ViewModel.BackCommand.Execute(null);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            map = googleMap;
            // Tap and idle handlers are attached before the first camera move, and markers for
            // POIs loaded before the map existed are drawn now.
            map.SetInfoWindowAdapter(new PointClickInfoWindowAdapter(LayoutInflater));
            map.MarkerClick += MarkerClick;
            map.CameraIdle += CameraIdle;
            MoveCamera();
            ShowMarkers();
        }

        /// <summary>
        /// The filter dialog hands back the filters it was applied with.
        /// </summary>
        public void OnFilterChanged(IEnumerable<FilterItem> filters, bool isAnyFilter)
        {
            // The view model recounts the selection itself, so isAnyFilter is not passed on.
            ViewModel.FilterViewModel.DroidUpdateFilterCommand.Execute(filters);
        }

        #region Analytics
        public void TrackPage(string PageNameToTrack)
        {
            // The screen name is set on the shared tracker before sending, so the hit carries that
            // name.
            GATracker.SetScreenName(PageNameToTrack);
            GATracker.Send((new HitBuilders.ScreenViewBuilder()).Build());
        }
        #endregion

        private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(MainViewModel.IsLoading):
                    progressBar.Visibility = ViewModel.IsLoading ? ViewStates.Visible : ViewStates.Gone;
                    break;
                case nameof(MainViewModel.IsButtonSearchVisible):
                    rechercheIci.Visibility = ViewModel.IsButtonSearchVisible ? ViewStates.Visible : ViewStates.Gone;
                    break;
                // Either change moves the camera to the view model's current centre and zoom, so
                // setting both moves it twice.
                case nameof(MainViewModel.MapCenter):
                case nameof(MainViewModel.Zoom):
                    MoveCamera();
                    break;
                case nameof(ViewModel.MenuViewModel.IsMenuOpen):
                    // Only a change to true opens MenuView; OnResume sets the flag back to false.
                    if (ViewModel.MenuViewModel.IsMenuOpen)
                    {
                        StartActivity(typeof(MenuView));
                    }
                    break;
                // A dialog takes the back key and closes without telling the view model, so its
                // flag is cleared once it is shown: the next tap opens it again.
                case nameof(ViewModel.FilterViewModel.IsFilterOpen):
                    if (ViewModel.FilterViewModel.IsFilterOpen)
                    {
                        // Shown through FragmentManager under the tag "filtre"; the dialog reports
                        // its result through OnFilterChanged.
                        FiltreFragment.newInstance(ViewModel.FilterViewModel.Filters, font, font2, Resources.DisplayMetrics.Density).Show(FragmentManager, "filtre");
                        ViewModel.FilterViewModel.IsFilterOpen = false;
                    }
                    break;
                case nameof(ViewModel.RangeViewModel.IsRangeOpen):
                    if (ViewModel.RangeViewModel.IsRangeOpen)
                    {
                        // A fresh SettingsManager reads the same shared preferences, so the dialog
                        // starts at the saved radius or its default.
                        RayonFragment.newInstance(new SettingsManager().RetrieveRadius(), font, font2, Resources.DisplayMetrics.Density).Show(FragmentManager, "rayon");
                        ViewModel.RangeViewModel.IsRangeOpen = false;
                    }
                    break;
            }
        }

        private void MoveCamera()
        {
            // Jumps without animation, and does nothing until the map is ready.
            map?.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(ViewModel.MapCenter.Latitude, ViewModel.MapCenter.Longitude), ViewModel.Zoom));
        }

        /// <summary>
        /// Added POIs get their markers; any other change redraws them all.
        /// </summary>
        private void PoISourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Example: a Clear raises Reset, so the map and markerPois are emptied and nothing is
            // drawn from the empty source; a Remove also redraws everything.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddMarkers(e.NewItems.Cast<POI>());
            }
            else
            {
                ShowMarkers();
            }
        }

        private void ShowMarkers()
        {
            map?.Clear();
            // Cleared together with the map, so no stale marker ids remain.
            markerPois.Clear();
            AddMarkers(ViewModel.PoISource);
        }

        /// <summary>
        /// One marker per POI, at its location (longitude then latitude), with the icon of its
        /// displayed type and the name of its first unit.
        /// </summary>
        private void AddMarkers(IEnumerable<POI> pois)
        {
            if (map == null)
            {
                return;
            }
            foreach (var poi in pois)
            {
                // Builds a resource name from the displayed type, e.g. Restaurant gives
                // "pin_restaurant"; GetIdentifier returns 0 when no such drawable exists.
                int icon = Resources.GetIdentifier("pin_" + poi.DisplayAs.Type.ToString().ToLower(), "drawable", PackageName);
                // Coordinates holds longitude at index 0 and latitude at index 1, so they are
                // swapped for LatLng. First throws on a POI with no units.
                var marker = map.AddMarker(new MarkerOptions()
                    .SetPosition(new LatLng(poi.Location.Coordinates[1], poi.Location.Coordinates[0]))
                    .SetTitle(poi.InspectedUnits.First().Name)
                    .SetIcon(BitmapDescriptorFactory.FromResource(icon)));
                // The map-assigned marker id is the key MarkerClick looks up.
                markerPois[marker.Id] = poi;
            }
        }

        /// <summary>
        /// Shows the balloon, selects the POI and opens the pop-in with one page per unit that
        /// passes the filters.
        /// </summary>
        private void MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            e.Marker.ShowInfoWindow();
            // Markers are only added by AddMarkers, which records each id, so the lookup finds the
            // tapped POI.
            var poi = markerPois[e.Marker.Id];
            ViewModel.SelectedPoI = poi;
            var units = ViewModel.PopInViewModel.Sources;

            var intent = new Intent(this, typeof(PoiCustomDialogFragment));
            // Every array is built from the same units in the same order, so index i of each extra
            // describes the same unit.
            intent.PutExtra("IconIds", units.Select(u => PoiViewHolder.GetIcon(u.Type.Type)).ToArray());
            intent.PutExtra("UnitOfActivityNames", units.Select(u => u.Name).ToArray());
            intent.PutExtra("UnitOfActivityTypeNames", units.Select(u => u.Type.Name).ToArray());
            intent.PutExtra("UnitOfActivityAdresses", units.Select(u => u.Address).ToArray());
            intent.PutExtra("UnitOfActivityCPVilles", units.Select(u => u.PostalCode + " " + u.City).ToArray());
            intent.PutExtra("Notes", units.Select(u => PoiViewHolder.GetNote(u.Evaluation.Type)).ToArray());
            intent.PutExtra("NotesTexts", units.Select(u => u.Evaluation.Name).ToArray());
            intent.PutExtra("EvaluationDates", units.Select(PoiViewHolder.EvaluationDate).ToArray());
            // Latitude then longitude, as the pop-in's route uses them.
            intent.PutExtra("Position", new double[] { poi.Location.Coordinates[1], poi.Location.Coordinates[0] });
            // Flagged before the pop-in starts; OnResume clears it when the map comes back on top.
            ViewModel.PopInViewModel.IsDisplayed = true;
            StartActivity(intent);
        }

        /// <summary>
        /// Raised when the person has moved the map: the map centre follows it.
        /// </summary>
        private void CameraIdle(object sender, EventArgs e)
        {
            // Records the target the person settled on and shows the search-here button, which
            // RechercheIci hides again.
            ViewModel.MapCenter = new Position { Latitude = map.CameraPosition.Target.Latitude, Longitude = map.CameraPosition.Target.Longitude };
            ViewModel.IsButtonSearchVisible = true;
        }

        private void Menu(object sender, EventArgs e)
        {
            ViewModel.MenuCommand.Execute(null);
        }

        private void Recherche(object sender, EventArgs e)
        {
            ViewModel.SearchOrRouteCommand.Execute(false);
        }

        private void Filtre(object sender, EventArgs e)
        {
            ViewModel.FilterCommand.Execute(null);
        }

        private void Rayon(object sender, EventArgs e)
        {
            ViewModel.RangeCommand.Execute(null);
        }

        /// <summary>
        /// Clicked by the radius dialog once it has saved the radius.
        /// </summary>
        private void Range(object sender, EventArgs e)
        {
            ViewModel.RangeViewModel.RangeCommand.Execute(null);
        }

        private void RechercheIci(object sender, EventArgs e)
        {
            // Hidden before the search runs, so it stays hidden until the map is moved again.
            ViewModel.IsButtonSearchVisible = false;
            ViewModel.SearchAroundCommand.Execute(null);
        }

        private void Recentrer(object sender, EventArgs e)
        {
            ViewModel.ReCenterCommand.Execute(null);
        }
    }
}
