/*
 * Runs a search screen where the user enters either an agreement number or a name, postal code and
 * city, and lists the matching units of activity from SearchViewModel. Pressing an editor action
 * on a field validates the input, copies it into the view model with a 120-second cancellation
 * source, runs the matching search command and sets IsSearching. PropertyChanged then locks or
 * unlocks the inputs and back navigation, and SearchResults CollectionChanged rebuilds the list
 * adapter and picks the results or no-result layout. PoiViewHolder turns a tapped row into an
 * Intent for FicheView, and a Google Analytics tracker records screen and search events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using JalsaVex.Droid.Core;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Analytics;
using static Android.Gms.Analytics.HitBuilders;
using Android.Net;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using JalsaVex.Helpers;
using JalsaVex.ViewModels;
using JalsaVexModel;
using MvvmCross.Droid.Views;

namespace JalsaVex.Droid.Views
{
    /// <summary>
    /// The attribute asks for portrait, but OnCreate switches to landscape on wide screens.
    /// </summary>
    [Activity(Label = "RechercheView", Theme = "@style/MyTheme.NoTitle", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RechercheView : MvxActivity
    {
        List<UnitOfActivity> activities = new List<UnitOfActivity>();

        // Variables de layout 
        public SearchViewModel ViewModel
        {
            // The cast assumes MvvmCross attaches a SearchViewModel to this activity; any other
            // view model type would throw InvalidCastException here.
            get { return (SearchViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// These four layouts make up the screen's states: every search handler hides all but the
        /// spinner, and DisplayResults then sets the final combination. layoutToHide is set to Gone
        /// in every state change here, so once a search starts it stays hidden.
        /// </summary>
        LinearLayout layoutToShow;
        LinearLayout layoutToHide;
        LinearLayout noResLayout;
        LinearLayout spinnerLayout;
        /// <summary>
        /// The agreement field is one search mode and the other three fields together are the
        /// other; changeElevationAgrement clears one mode's text while the other is being edited.
        /// </summary>
        EditText editAgrement;
        EditText editLibelle;
        EditText editCP;
        EditText editVille;


        /// <summary>
        /// These three labels only get the regular typeface here.
        /// </summary>
        TextView FR;
        TextView CE;
        TextView OU;
        /// <summary>
        /// Shows the count of controls; it stays visible while searching and on an empty result,
        /// and is hidden when there are results.
        /// </summary>
        TextView nbTotalTextView;

        ImageButton back;

        RecyclerView recyclerview;
        RecyclerView.LayoutManager layoutManager;
        /// <summary>
        /// Replaced by a new instance on every SearchResults change notification.
        /// </summary>
        PoiAdapter adapter;

        WebView webViewRecherche;

        /// <summary>
        /// font is semibold, font2 regular and font3 medium, loaded from assets in OnCreate. font2
        /// styles this screen's own text, and all three are passed to each new PoiAdapter.
        /// </summary>
        Typeface font;
        Typeface font2;
        Typeface font3;

        /// <summary>
        /// Holds the token source of the latest search, created with a 120-second timeout and
        /// handed to the view model; each new search replaces it with a fresh one.
        /// </summary>
        CancellationTokenSource Cts
        {
            get; set;
        }

        public bool needToShowToast = true;

        /// <summary>
        /// Holds the inverse of ViewModel.IsSearching, set by the PropertyChanged handler, so
        /// OnBackPressed can refuse to close the screen during a search.
        /// </summary>
        bool allowFinish = true;

        /// <summary>
        /// Read once in OnViewModelSet to create the tracker.
        /// </summary>
        public string TrackingId = Settings.GoogleAnalyticsId;

        // Google Analytics

        private static GoogleAnalytics GAInstance;
        /// <summary>
        /// Static, so every instance of this activity shares one tracker; each OnViewModelSet
        /// replaces it with a new tracker for the same id.
        /// </summary>
        private static Tracker GATracker;

        protected override void OnViewModelSet()
        {
            // DisplayResults runs on each individual change notification of SearchResults, not
            // only the final one, and each run rebuilds the whole adapter.
            ViewModel.SearchResults.CollectionChanged += DisplayResults;

            // The handler runs for every property change of the view model, not only IsSearching,
            // and simply re-applies the state that matches IsSearching's current value. It uses
            // views looked up in OnCreate, so they must exist before any property change arrives.
            ViewModel.PropertyChanged += (sender, e) =>
            {
                if (ViewModel.IsSearching == false)
                {
                    // The spinner is only hidden here, never shown; the search handlers make it
                    // visible when a search starts.
                    spinnerLayout.Visibility = Android.Views.ViewStates.Gone;
                    editAgrement.Enabled = true;
                    editLibelle.Enabled = true;
                    editCP.Enabled = true;
                    editVille.Enabled = true;
                    back.Enabled = true;
                    allowFinish = true;
                }
                else
                {
                    // While searching, the four fields and the on-screen back button are disabled
                    // so the values already copied to the view model cannot be edited and the
                    // screen cannot be left mid-search; the spinner stays as the search handler
                    // set it.
                    editAgrement.Enabled = false;
                    editLibelle.Enabled = false;
                    editCP.Enabled = false;
                    editVille.Enabled = false;
                    back.Enabled = false;
                    allowFinish = false;
                }
            };

            // Instanciation du tracker google
            // To track communications between your app and Google Analytics, instantiate a Tracker object. All hits sent through a Tracker instance include a unique tracking ID.

            GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
            // Queued hits are dispatched every 10 seconds.
            GAInstance.SetLocalDispatchPeriod(10);

            GATracker = GAInstance.NewTracker(TrackingId);

            // Exceptions are not reported and activities are not tracked automatically, so
            // TrackPage and TrackEvent are the only hits this screen sends; advertising ID
            // collection is turned on.
            GATracker.EnableExceptionReporting(false);
            GATracker.EnableAdvertisingIdCollection(true);
            GATracker.EnableAutoActivityTracking(false);

        }

        /// <summary>
        /// screen tracking.
        /// </summary>
        /// <param name="PageNameToTrack">Page name to track.</param>
        public void TrackPage(string PageNameToTrack)
        {
            // Relies on GATracker having been created in OnViewModelSet. The screen name stays set
            // on the tracker, so later hits through it, including TrackEvent's, carry it too.
            GATracker.SetScreenName(PageNameToTrack);
            GATracker.Send(new ScreenViewBuilder().Build());
        }

        /// <summary>
        /// event tracking.
        /// </summary>
        /// <param name="GAEventCategory">Category</param>
        /// <param name="EventToTrack">Action</param>
        public void TrackEvent(string GAEventCategory, string EventToTrack)
        {
            // Every event gets the fixed label "AppEvent", so only category and action tell events
            // apart; the handlers here send "Search Infos" or "Search Agreement" with "Enter
            // pressed".
            EventBuilder builder = new EventBuilder();

            builder.SetCategory(GAEventCategory);
            builder.SetAction(EventToTrack);
            builder.SetLabel("AppEvent");
            GATracker.Send(builder.Build());
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Screens whose smallest width is at least 590dp, such as a 600dp tablet, switch to
            // landscape and override the attribute's portrait setting; narrower phones stay in
            // portrait.
            if (Resources.Configuration.SmallestScreenWidthDp >= 590)
            {
                RequestedOrientation = ScreenOrientation.Landscape;
            }
            // The layout must be set before the FindViewById calls below, which look up views
            // inside it.
            SetContentView(Resource.Layout.RechercheView);

            // Création des différentes typographies

            font = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-SemiBold.ttf");
            font2 = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-Regular.ttf");
            font3 = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-Medium.ttf");

            // Récupération des différents éléments de la vue

            editAgrement = FindViewById<EditText>(Resource.Id.agrement);
            editLibelle = FindViewById<EditText>(Resource.Id.libelle);
            editCP = FindViewById<EditText>(Resource.Id.CP);
            editVille = FindViewById<EditText>(Resource.Id.ville);

            FR = FindViewById<TextView>(Resource.Id.FR);
            CE = FindViewById<TextView>(Resource.Id.CE);
            OU = FindViewById<TextView>(Resource.Id.OU);

            back = FindViewById<ImageButton>(Resource.Id.backR);

            recyclerview = FindViewById<RecyclerView>(Resource.Id.RecyclerView);

            layoutToHide = FindViewById<LinearLayout>(Resource.Id.HideLayoutF);
            layoutToShow = FindViewById<LinearLayout>(Resource.Id.ShowLayoutF);
            noResLayout = FindViewById<LinearLayout>(Resource.Id.NoRes);
            spinnerLayout = FindViewById<LinearLayout>(Resource.Id.MarginSpinner);

            nbTotalTextView = FindViewById<TextView>(Resource.Id.nbTotal);

            webViewRecherche = FindViewById<WebView>(Resource.Id.webViewRecherche);

            // The same handler goes on all four fields; it ignores the sender and checks which
            // field currently has focus.
            editAgrement.FocusChange += changeElevationAgrement;
            editLibelle.FocusChange += changeElevationAgrement;
            editCP.FocusChange += changeElevationAgrement;
            editVille.FocusChange += changeElevationAgrement;

            // EditorAction fires for whatever editor action the keyboard sends, and the handlers
            // do not check the action id, so any such action on a field starts a search attempt.
            editAgrement.EditorAction += AgrementSearch;
            editLibelle.EditorAction += LibelleSearch;
            editCP.EditorAction += CPSearch;
            editVille.EditorAction += VilleSearch;

            // Chargement du WebView
            webViewRecherche.LoadUrl("file:///android_asset/Content/textRechercheAndroid.html");

            editAgrement.SetTypeface(font2, TypefaceStyle.Normal);
            editLibelle.SetTypeface(font2, TypefaceStyle.Normal);
            editCP.SetTypeface(font2, TypefaceStyle.Normal);
            editVille.SetTypeface(font2, TypefaceStyle.Normal);

            FR.SetTypeface(font2, TypefaceStyle.Normal);
            CE.SetTypeface(font2, TypefaceStyle.Normal);
            OU.SetTypeface(font2, TypefaceStyle.Normal);

            nbTotalTextView.SetTypeface(font2, TypefaceStyle.Normal);

            back.Click += Back;

            SettingsManager manager = new SettingsManager();
            // The count returned by SettingsManager is shown as text, so a count of 1250 gives
            // "1250 contrôles présents dans la base de données".
            int count = manager.RetrieveControls();

            char[] data = (count.ToString() + " contrôles présents dans la base de données").ToCharArray();
            nbTotalTextView.SetText(data, 0, data.Length);
            // The size is given in pixels, copying editVille's TextSize, which Android reports in
            // pixels, so the label matches the field on any screen density.
            nbTotalTextView.SetTextSize(ComplexUnitType.Px, editVille.TextSize);

            // Lays out rows vertically in normal, non-reversed order.
            layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);

            recyclerview.SetLayoutManager(layoutManager);

            // Sent once each time the activity is created.
            TrackPage("SearchPage");
        }

        // Back button android physique
        public override void OnBackPressed()
        {
            // base.OnBackPressed is not called, so when allowFinish is false the press is dropped
            // and nothing happens.
            if(allowFinish == true)
            {
                Finish();
            }
        }

        void DisplayResults(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Define the collection changed event handler.

            Log.Debug("SourceChangeed", "Ok !!!");

            Log.Debug("liste : ", ViewModel.SearchResults.Count().ToString());

            // The adapter gets a snapshot copy from ToList, so later changes to SearchResults only
            // appear after the next rebuild.
            adapter = new PoiAdapter(ViewModel, this, ViewModel.SearchResults.ToList(), font, font2, font3);

            recyclerview.SetAdapter(adapter);

            // With zero results the no-result layout and the control count show; otherwise the
            // results layout shows and the count hides. The spinner is hidden in both cases.
            if (ViewModel.SearchResults.Count() == 0)
            {
                Log.Debug("Recherche", "IN !!!");
                layoutToHide.Visibility = Android.Views.ViewStates.Gone;
                layoutToShow.Visibility = Android.Views.ViewStates.Gone;
                noResLayout.Visibility = Android.Views.ViewStates.Visible;
                nbTotalTextView.Visibility = Android.Views.ViewStates.Visible;
                spinnerLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                layoutToHide.Visibility = Android.Views.ViewStates.Gone;
                layoutToShow.Visibility = Android.Views.ViewStates.Visible;
                noResLayout.Visibility = Android.Views.ViewStates.Gone;
                nbTotalTextView.Visibility = Android.Views.ViewStates.Gone;
                spinnerLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            Log.Debug("Recherche", "OUT !!!");
        }

        private bool isNetworkConnected()
        {
            // ActiveNetworkInfo is null when there is no default network, which counts as
            // disconnected; a network that exists but is not connected also returns false.
            ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            return (activeConnection != null) && activeConnection.IsConnected;
        }

        // Maps the values to the viewmodel and executes the command.
        private void VilleSearch(Object sender, TextView.EditorActionEventArgs e)
        {
            // Checks run in order: connectivity, then at least one non-blank field among name,
            // postal code and city, then a complete postal code; nothing is sent to the view model
            // unless all three pass.
            if (!this.isNetworkConnected())
            {
                Toast.MakeText(this, "Veuillez vérifier votre connexion.", ToastLength.Long).Show();
                needToShowToast = false;
                return;
            }
            // When all three fields are null, empty or whitespace the press is only logged and the
            // user sees no message.
            if (String.IsNullOrWhiteSpace(editLibelle.Text) && String.IsNullOrWhiteSpace(editVille.Text) && String.IsNullOrWhiteSpace(editCP.Text))
            {
                Log.Error("SECURITE : ", "recherche vide");
                return;
            }

            // A postal code of 1 to 4 characters is rejected, so "7500" shows a toast while
            // "75001" or an empty field passes; only the length is checked.
            if (editCP.Text.Length > 0 && (editCP.Text.Length < 5))
            {
                Toast.MakeText(this, "Veuillez saisir le code postal complet", ToastLength.Long).Show();
                return;
            }

            TrackEvent("Search Infos", "Enter pressed");

            // All three values are copied even when blank, so unused criteria reach the view model
            // as empty strings; the agreement field is not read here.
            ViewModel.Name = editLibelle.Text.ToString();
            ViewModel.Zip = editCP.Text.ToString();
            ViewModel.City = editVille.Text.ToString();
            // The token source is handed over before Execute so the command can pick it up when it
            // starts.
            Cts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            ViewModel.Cts = Cts;
            ViewModel.SearchWithInfosCommand.Execute(null);
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(editVille.WindowToken, 0);

            editVille.ClearFocus();

            layoutToHide.Visibility = Android.Views.ViewStates.Gone;
            layoutToShow.Visibility = Android.Views.ViewStates.Gone;
            noResLayout.Visibility = Android.Views.ViewStates.Gone;
            nbTotalTextView.Visibility = Android.Views.ViewStates.Visible;
            spinnerLayout.Visibility = Android.Views.ViewStates.Visible;
            // Setting IsSearching fires the PropertyChanged handler, which disables the inputs and
            // sets allowFinish to false.
            ViewModel.IsSearching = true;
        }

        /// <summary>
        /// Same steps and checks as VilleSearch; only the field whose keyboard is hidden and whose
        /// focus is cleared differs.
        /// </summary>
        private void CPSearch(Object sender, TextView.EditorActionEventArgs e)
        {
            if (!this.isNetworkConnected())
            {
                Toast.MakeText(this, "Veuillez vérifier votre connexion.", ToastLength.Long).Show();
                needToShowToast = false;
                return;
            }
            if (String.IsNullOrWhiteSpace(editLibelle.Text) && String.IsNullOrWhiteSpace(editVille.Text) && String.IsNullOrWhiteSpace(editCP.Text))
            {
                Log.Error("SECURITE : ", "recherche vide");
                return;
            }

            if (editCP.Text.Length > 0 && (editCP.Text.Length < 5))
            {
                Toast.MakeText(this, "Veuillez saisir le code postal complet.", ToastLength.Long).Show();
                return;
            }


            TrackEvent("Search Infos", "Enter pressed");

            ViewModel.Name = editLibelle.Text.ToString();
            ViewModel.Zip = editCP.Text.ToString();
            ViewModel.City = editVille.Text.ToString();
            Cts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            ViewModel.Cts = Cts;
            ViewModel.SearchWithInfosCommand.Execute(null);
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(editCP.WindowToken, 0);

            editCP.ClearFocus();

            layoutToHide.Visibility = Android.Views.ViewStates.Gone;
            layoutToShow.Visibility = Android.Views.ViewStates.Gone;
            noResLayout.Visibility = Android.Views.ViewStates.Gone;
            nbTotalTextView.Visibility = Android.Views.ViewStates.Visible;
            spinnerLayout.Visibility = Android.Views.ViewStates.Visible;
            ViewModel.IsSearching = true;
        }

        /// <summary>
        /// Same steps and checks as VilleSearch; only the field whose keyboard is hidden and whose
        /// focus is cleared differs.
        /// </summary>
        private void LibelleSearch(Object sender, TextView.EditorActionEventArgs e)
        {
            if (!this.isNetworkConnected())
            {
                Toast.MakeText(this, "Veuillez vérifier votre connexion.", ToastLength.Long).Show();
                needToShowToast = false;
                return;
            }

            if (String.IsNullOrWhiteSpace(editLibelle.Text) && String.IsNullOrWhiteSpace(editVille.Text) && String.IsNullOrWhiteSpace(editCP.Text))
            {
                Log.Error("SECURITE : ", "recherche vide");
                return;
            }

            if (editCP.Text.Length > 0 && (editCP.Text.Length < 5))
            {
                Toast.MakeText(this, "Veuillez saisir le code postal complet.", ToastLength.Long).Show();
                return;
            }

            TrackEvent("Search Infos", "Enter pressed");
            
            ViewModel.Name = editLibelle.Text.ToString();
            ViewModel.Zip = editCP.Text.ToString();
            ViewModel.City = editVille.Text.ToString();
            Cts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            ViewModel.Cts = Cts;
            ViewModel.SearchWithInfosCommand.Execute(null);
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(editLibelle.WindowToken, 0);

            editLibelle.ClearFocus();

            layoutToHide.Visibility = Android.Views.ViewStates.Gone;
            layoutToShow.Visibility = Android.Views.ViewStates.Gone;
            noResLayout.Visibility = Android.Views.ViewStates.Gone;
            nbTotalTextView.Visibility = Android.Views.ViewStates.Visible;
            spinnerLayout.Visibility = Android.Views.ViewStates.Visible;
            ViewModel.IsSearching = true;
        }

        /// <summary>
        /// Checks only connectivity and that the agreement is not blank; blank input does nothing
        /// at all, not even a log entry, and there is no length check.
        /// </summary>
        private void AgrementSearch(Object sender, TextView.EditorActionEventArgs e)
        {
            if (!this.isNetworkConnected())
            {
                Toast.MakeText(this, "Veuillez vérifier votre connexion.", ToastLength.Long).Show();
                needToShowToast = false;
                return;
            }

            if (!String.IsNullOrWhiteSpace(editAgrement.Text))
            {
                TrackEvent("Search Agreement", "Enter pressed");
                ViewModel.Agreement = editAgrement.Text.ToString();
                Cts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
                ViewModel.Cts = Cts;
                // Runs SearchAgreementCommand rather than SearchWithInfosCommand, and only
                // Agreement and Cts are set beforehand.
                ViewModel.SearchAgreementCommand.Execute(null);
                InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(editAgrement.WindowToken, 0);

                editAgrement.ClearFocus();

                layoutToHide.Visibility = Android.Views.ViewStates.Gone;
                layoutToShow.Visibility = Android.Views.ViewStates.Gone;
                noResLayout.Visibility = Android.Views.ViewStates.Gone;
                nbTotalTextView.Visibility = Android.Views.ViewStates.Visible;
                spinnerLayout.Visibility = Android.Views.ViewStates.Visible;
                ViewModel.IsSearching = true;
            }

        }

        // Event if the EditText looses the focus.
        private void changeElevationAgrement(object sender, View.FocusChangeEventArgs e)
        {
            // Focusing the agreement field clears name, postal code and city, and focusing any of
            // those three clears the agreement. The handler also runs when a field loses focus,
            // and each run only looks at the current focus.
            if (editAgrement.IsFocused)
            {
                editLibelle.Text = "";
                editCP.Text = "";
                editVille.Text = "";
            }
            if (editLibelle.IsFocused || editCP.IsFocused || editVille.IsFocused)
            {
                editAgrement.Text = "";
            }
        }

        private void changeElevationLibelle(object sender, View.FocusChangeEventArgs e)
        {
        }

        private void changeElevationCP(object sender, View.FocusChangeEventArgs e)
        {
        }

        private void changeElevationVille(object sender, View.FocusChangeEventArgs e)
        {
        }

        private void Back(object sender, EventArgs e)
        {
            // Unlike OnBackPressed this does not check allowFinish; instead the button is disabled
            // while IsSearching is true.
            Finish();
        }
    }

    /// <summary>
    /// Holds one result row's views and opens the detail screen when the row is tapped; viewModel,
    /// parent and position must be set before a tap because OnClick reads all three.
    /// </summary>
    class PoiViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        public SearchViewModel viewModel { get; set; }
        public RechercheView parent { get; set; }
        public LinearLayout container { get; set; }
        public ImageView icon { get; set; }
        public TextView libelle { get; set; }
        public TextView activite { get; set; }
        public TextView adresse { get; set; }
        public TextView adresse2 { get; set; }
        public int position { get; set; }

        public PoiViewHolder(View itemView) : base(itemView)
        {
            // The holder registers itself as the click listener, so a tap on the row calls OnClick
            // below.
            itemView.Clickable = true;
            itemView.SetOnClickListener(this);

            icon = itemView.FindViewById<ImageView>(Resource.Id.imageView1);
            libelle = itemView.FindViewById<TextView>(Resource.Id.PoiTitle);
            activite = itemView.FindViewById<TextView>(Resource.Id.Activity);
            adresse = itemView.FindViewById<TextView>(Resource.Id.Adresse);
            adresse2 = itemView.FindViewById<TextView>(Resource.Id.Adresse2);
        }

        public void OnClick(View v)
        {
            // Reads from the live SearchResults by position, not from the adapter's copied list;
            // position must fall within the current collection or ElementAt throws.
            var activity = viewModel.SearchResults.ElementAt(position);

            // Each string extra below is sent as an empty string when the model value is null, so
            // the detail screen never receives a null for those keys.
            var intent = new Intent(parent, typeof(FicheView));

            if (activity.UACode == null)
            {
                intent.PutExtra("UaCode", "");
            }
            else
            {
                intent.PutExtra("UaCode", activity.UACode);
            }
            // GetImage and GetIcon give the drawables of each of the model's activity types.
            intent.PutExtra("Image", GetImage(activity.Type.Type));
            intent.PutExtra("Icon", GetIcon(activity.Type.Type));
            if (activity.Name == null)
            {
                intent.PutExtra("Name", "");
            }
            else
            {
                intent.PutExtra("Name", activity.Name);
            }

            if (activity.Address == null)
            {
                intent.PutExtra("Adresse", "");
            }
            else
            {
                intent.PutExtra("Adresse", activity.Address);
            }

            if (activity.PostalCode == null)
            {
                intent.PutExtra("CP", "");
            }
            else
            {
                intent.PutExtra("CP", activity.PostalCode);
            }

            if (activity.City == null)
            {
                intent.PutExtra("Ville", "");
            }
            else
            {
                intent.PutExtra("Ville", activity.City);
            }

            if (activity.Activities == null)
            {
                intent.PutExtra("Activités", "");
            }
            else
            {
                // When Activities is null the "Activités" extra is an empty string and otherwise
                // an array, so the receiver finds a different type under that key depending on the
                // case.
                intent.PutExtra("Activités", activity.Activities.ToArray());
            }
            // The rating is sent as 1 for VeryGood, 2 for Good, 3 for ToImprove and 4 for
            // ToFixQuickly, or -1 for any other value. The displayed wording goes separately as
            // NoteText.
            intent.PutExtra("Note", GetNote(activity.Evaluation.Type));
            intent.PutExtra("NoteText", activity.Evaluation.Name);
            // Adds the text built by EvaluationDate, including its "Dernier Contrôle : " prefix.
            intent.PutExtra("Date", EvaluationDate(activity));
            
            parent.StartActivity(intent);
        }

        /// <summary>
        /// Maps each of the fourteen listed types to its hero image and returns -1 for any other
        /// value; its cases follow the same order as GetIcon so a type's image and icon stay
        /// paired.
        /// </summary>
        private int GetImage(UAType type)
        {
            switch (type)
            {
                case UAType.ProductionTransformation:
                    return Resource.Drawable.heroImageMA;
                case UAType.Supermarket:
                    return Resource.Drawable.heroImageSupermarket;
                case UAType.Various:
                    return Resource.Drawable.heroImageMagasin;
                case UAType.GeneralGrocery:
                    return Resource.Drawable.heroImageEpicerie;
                case UAType.Primeur:
                    return Resource.Drawable.heroImageMIN;
                case UAType.Restaurant:
                    return Resource.Drawable.heroImageRestaurants;
                case UAType.CollectiveCatering:
                    return Resource.Drawable.heroImageCantines;
                case UAType.Bakery:
                    return Resource.Drawable.heroImageBakery;
                case UAType.Butchery:
                    return Resource.Drawable.heroImageButchery;
                case UAType.Fishmonger:
                    return Resource.Drawable.heroImageFishmonger;
                case UAType.CheeseDairy:
                    return Resource.Drawable.heroImageCheeseDairy;
                case UAType.Delicatessen:
                    return Resource.Drawable.heroImageDelicatessen;
                case UAType.Glacier:
                    return Resource.Drawable.heroImageGlacier;
                case UAType.Chocolate:
                    return Resource.Drawable.heroImageChocolate;
                default:
                    return -1;
            }
        }

        internal static int GetNote(EvaluationType note)
        {
            switch (note)
            {
                case EvaluationType.VeryGood:
                    return 1;
                case EvaluationType.Good:
                    return 2;
                case EvaluationType.ToImprove:
                    return 3;
                case EvaluationType.ToFixQuickly:
                    return 4;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Maps the same fourteen types as GetImage to their round icons and returns -1 for any
        /// other value.
        /// </summary>
        internal static int GetIcon(UAType type)
        {
            switch (type)
            {
                case UAType.ProductionTransformation:
                    return Resource.Drawable.round_icon_fabriques;
                case UAType.Supermarket:
                    return Resource.Drawable.round_icon_supermarches;
                case UAType.Various:
                    return Resource.Drawable.round_icon_magasins;
                case UAType.GeneralGrocery:
                    return Resource.Drawable.round_icon_epiceries;
                case UAType.Primeur:
                    return Resource.Drawable.round_icon_marches;
                case UAType.Restaurant:
                    return Resource.Drawable.round_icon_restaurants;
                case UAType.CollectiveCatering:
                    return Resource.Drawable.round_icon_cantines;
                case UAType.Bakery:
                    return Resource.Drawable.round_icon_bakery;
                case UAType.Butchery:
                    return Resource.Drawable.round_icon_butchery;
                case UAType.Fishmonger:
                    return Resource.Drawable.round_icon_fishmonger;
                case UAType.CheeseDairy:
                    return Resource.Drawable.round_icon_cheese_dairy;
                case UAType.Delicatessen:
                    return Resource.Drawable.round_icon_delicatessen;
                case UAType.Glacier:
                    return Resource.Drawable.round_icon_glacier;
                case UAType.Chocolate:
                    return Resource.Drawable.round_icon_chocolate;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Builds "Dernier Contrôle : " followed by day/month/year, padding day and month below 10
        /// with a leading zero; the four branches cover each combination of day and month being
        /// below 10 or not. Day 7 with month 3 takes the third branch and gives "07/03/" followed
        /// by the year, while day 15 with month 11 takes the last and gives "15/11/". The year is
        /// not padded, and using Date drops the time of day.
        /// </summary>
        public static string EvaluationDate(UnitOfActivity activity)
        {
            string date = "";

            if (activity.AuditedAt.Date.Day < 10 && activity.AuditedAt.Date.Month >= 10)
            {
                date = "0" + activity.AuditedAt.Date.Day + "/" + activity.AuditedAt.Date.Month + "/" + activity.AuditedAt.Date.Year;
            }
            else if (activity.AuditedAt.Date.Day >= 10 && activity.AuditedAt.Date.Month < 10)
            {
                date = activity.AuditedAt.Date.Day + "/" + "0" + activity.AuditedAt.Date.Month + "/" + activity.AuditedAt.Date.Year;
            }
            else if (activity.AuditedAt.Date.Day < 10 && activity.AuditedAt.Date.Month < 10)
            {
                date = "0" + activity.AuditedAt.Date.Day + "/" + "0" + activity.AuditedAt.Date.Month + "/" + activity.AuditedAt.Date.Year;
            }
            else
            {
                date = activity.AuditedAt.Date.Day + "/" + activity.AuditedAt.Date.Month + "/" + activity.AuditedAt.Date.Year;
            }
            return "Dernier Contrôle : " + date;
        }
    }
}
