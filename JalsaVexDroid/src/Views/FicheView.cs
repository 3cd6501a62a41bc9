/*
 * Shows a detail card for one place whose data arrives entirely as Intent extras. OnCreate reads
 * the extras, binds them to the layout's views with custom fonts and sets up a Google Analytics
 * tracker. It then asynchronously looks up coordinates for the UA code through the resolved
 * IPoiService. The navigation button stays hidden until that lookup returns non-null coordinates.
 * Tapping it opens a confirmation dialog whose positive button logs an analytics event and
 * launches a maps URL built from those coordinates, while Back finishes the activity.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Analytics;
using static Android.Gms.Analytics.HitBuilders;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using JalsaVex.Helpers;
using JalsaVex.Services;
using JalsaVexModel;
using MvvmCross.Platform;

namespace JalsaVex.Droid.Views
{
    /// <summary>
    /// The attribute fixes portrait, but OnCreate switches to landscape when the smallest screen
    /// width is at least 590dp.
    /// </summary>
    [Activity(Label = "FicheView", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme.NoTitle")]
    public class FicheView : Android.App.Activity
    {
        private LinearLayout image;
        private ImageView icon;
        private ImageButton back;
        private ImageButton navigation;
        private TextView libelle;
        private TextView adresse;
        private TextView cpVille;
        private TextView activite;
        private TextView textNote;
        private TextView date;
        public string TrackingId = Settings.GoogleAnalyticsId;
        private IPoiService poiService;
        /// <summary>
        /// Null until GetLocationFromUACode returns a result; OkClicked reads its Coordinates, and
        /// that handler is only reachable once the navigation button has been made visible.
        /// </summary>
        private Geometry coordToGo;

        private AlertDialog dialog;

        /// <summary>
        /// Static, so shared by every instance; each OnCreate replaces them, and TrackEvent uses
        /// whichever tracker was created last.
        /// </summary>
        private static GoogleAnalytics GAInstance;
        private static Tracker GATracker;

        /// <summary>
        /// async void: everything after the awaited lookup runs later, so the screen is already
        /// shown, with the navigation button hidden, while the coordinates load.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (this.Resources.Configuration.SmallestScreenWidthDp >= 590)
            {
                RequestedOrientation = ScreenOrientation.Landscape; 
            }

            SetContentView(Resource.Layout.FicheView);

            // Hits are batched locally and dispatched every 10 seconds. Automatic activity
            // tracking and exception reporting are off, so only TrackEvent sends hits.
            GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
            GAInstance.SetLocalDispatchPeriod(10);
            GATracker = GAInstance.NewTracker(TrackingId);
            GATracker.EnableExceptionReporting(false);
            GATracker.EnableAdvertisingIdCollection(true);
            GATracker.EnableAutoActivityTracking(false);

            Typeface FontSemiBold = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-SemiBold.ttf");
            Typeface FontRegular = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-Regular.ttf");
            
            //GetString
            string UACode  = Intent.GetStringExtra("UaCode");
            // -1 is the fallback when an extra is absent; a note of -1 matches no case in
            // SetNoteIcon, so no rating icon changes.
            int drawableImage = Intent.GetIntExtra("Image", -1);
            int drawableIcon = Intent.GetIntExtra("Icon", -1);
            string name = Intent.GetStringExtra("Name");
            string adresseString = Intent.GetStringExtra("Adresse");
            string cp = Intent.GetStringExtra("CP");
            string ville = Intent.GetStringExtra("Ville");
            string[] activitésString = Intent.GetStringArrayExtra("Activités");
            int note = Intent.GetIntExtra("Note", -1);
            string noteText = Intent.GetStringExtra("NoteText");
            string dateString = Intent.GetStringExtra("Date");
            
            //FindViewByID
            image = FindViewById<LinearLayout>(Resource.Id.ImagePoi);
            icon = FindViewById<ImageView>(Resource.Id.IconePoi);
            libelle = FindViewById<TextView>(Resource.Id.NamePoi);
            adresse = FindViewById<TextView>(Resource.Id.AdressePoi);
            cpVille = FindViewById<TextView>(Resource.Id.CpVillePoi);
            activite = FindViewById<TextView>(Resource.Id.ActivitésPoi);
            textNote = FindViewById<TextView>(Resource.Id.NoteText);
            date = FindViewById<TextView>(Resource.Id.DernierControl);
            back = FindViewById<ImageButton>(Resource.Id.Back);
            navigation = FindViewById<ImageButton>(Resource.Id.Navigation);
            // Hidden first so the button can't be tapped before coordToGo is set.
            navigation.Visibility = ViewStates.Gone;

            libelle.SetTypeface(FontSemiBold, TypefaceStyle.Normal);
            adresse.SetTypeface(FontRegular, TypefaceStyle.Normal);
            cpVille.SetTypeface(FontRegular, TypefaceStyle.Normal);
            activite.SetTypeface(FontRegular, TypefaceStyle.Normal);
            textNote.SetTypeface(FontRegular, TypefaceStyle.Normal);
            date.SetTypeface(FontRegular, TypefaceStyle.Normal);

            image.SetBackgroundResource(drawableImage);
            icon.SetImageResource(drawableIcon);
            libelle.Text = name;
            adresse.Text = adresseString;
            cpVille.Text = cp + " " + ville;
            // Activités must hold at least one entry, since GetActivities reads its first element
            // unconditionally.
            activite.Text = GetActivities(activitésString);
            date.Text = OldControls.MaskOldControl(dateString);

            SetNoteIcon(note);
            textNote.Text = noteText;
            navigation.SetImageResource(Resource.Drawable.navigation_icon);

            navigation.Click += Navigation;
            back.Click += Back;

            poiService = Mvx.Resolve<IPoiService>();
            coordToGo = await poiService.GetLocationFromUACode(UACode);

            if (coordToGo != null)
            {
                 navigation.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Builds one event hit with the given category and action and the fixed label AppEvent;
        /// GATracker must already have been created by OnCreate.
        /// </summary>
        public void TrackEvent(string GAEventCategory, string EventToTrack)
        {
            EventBuilder builder = new EventBuilder();
            builder.SetCategory(GAEventCategory);
            builder.SetAction(EventToTrack);
            builder.SetLabel("AppEvent");
            GATracker.Send(builder.Build());
        }

        /// <summary>
        /// Asks for confirmation before leaving the app for GPS navigation; the button that
        /// triggers it is only shown once coordinates are known.
        /// </summary>
        private void Navigation(object sender, EventArgs e)
        {
            Typeface FontSemiBold = Typeface.CreateFromAsset(BaseContext.Assets, "Fonts/Dosis-SemiBold.ttf");

            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle("Itinéraire vers ce lieu");
            builder.SetMessage(Html.FromHtml("<font color='#9B9B9B'>Vous allez être redirigé vers votre application de navigation GPS. Êtes-vous sûr de vouloir quitter Alim’confiance ?</font> "));

            builder.SetPositiveButton("Y ALLER !", OkClicked);
            builder.SetNegativeButton("Annuler", AnnulClicked);

            dialog = builder.Create();
            dialog.Show();

            // The buttons are fetched after Show because AlertDialog creates them only when shown;
            // before that, GetButton returns null.
            Button yes = dialog.GetButton((int)DialogButtonType.Positive);
            yes.SetTextColor(new Color(0, 20, 137));
            yes.SetTypeface(FontSemiBold, TypefaceStyle.Normal);
            Button no = dialog.GetButton((int)DialogButtonType.Negative);
            no.SetTextColor(new Color(155, 155, 155));
            no.SetTypeface(FontSemiBold, TypefaceStyle.Normal);
        }

        private void AnnulClicked(object sender, DialogClickEventArgs e)
        {
            dialog.Cancel();
        }

        private void OkClicked(object sender, Android.Content.DialogClickEventArgs e)
        {
            TrackEvent("Route Searched", "Button Route Pressed");

            //Fermeture du poUp
            dialog.Cancel();

            // Index 1 is used as latitude and index 0 as longitude.
            string coordLat = coordToGo.Coordinates[1].ToString();
            string coordLong = coordToGo.Coordinates[0].ToString();

            // ToString follows the current culture, which may use a comma as decimal separator.
            // For example, 45,764 becomes 45.764, so the URL keeps a comma only between the two
            // values.
            string latitude = coordLat.Replace(",", ".");
            string longitude = coordLong.Replace(",", ".");

            // The daddr query sets the destination, and the ActionView intent lets the system pick
            // an app that handles the URL.
            Android.Net.Uri geoUri = Android.Net.Uri.Parse("http://maps.google.com/maps?daddr=+" + latitude + "," + longitude);
            Intent mapIntent = new Intent(Intent.ActionView, geoUri);
            this.StartActivity(mapIntent);
        }

        private void Back(object sender, EventArgs e)
        {
            this.Finish();
        }

        /// <summary>
        /// Joins entries with a pipe separator: ["A", "B", "C"] gives "A | B | C", and a single
        /// entry is returned as is.
        /// </summary>
        private string GetActivities(string[] activities)
        {
            string activitiesReturn = activities[0];

            for (int i = 1; i < activities.Length; i++)
            {
                activitiesReturn += " | " + activities[i];
            }

            return activitiesReturn;
        }

        /// <summary>
        /// Each rating from 1 to 4 updates the image of its own view; any other value leaves every
        /// view untouched.
        /// </summary>
        private void SetNoteIcon(int note)
        {

            if (note == 1)
            {
                this.FindViewById<ImageView>(Resource.Id.White).SetImageResource(Resource.Drawable.one);
            }
            if (note == 2)
            {
                this.FindViewById<ImageView>(Resource.Id.Yellow).SetImageResource(Resource.Drawable.two);
            }
            if (note == 3)
            {
                this.FindViewById<ImageView>(Resource.Id.Orange).SetImageResource(Resource.Drawable.trhee);
            }
            if (note == 4)
            {
                this.FindViewById<ImageView>(Resource.Id.Green).SetImageResource(Resource.Drawable.four);
            }

        }

        /// <summary>
        /// Maps ratings 1 to 4 to their French labels; any other value gives an empty string.
        /// </summary>
        private string GetTextNote(int note)
        {
            if (note == 1)
            {
                return "A corriger";
            }
            if (note == 2)
            {
                return "A améliorer";
            }
            if (note == 3)
            {
                return "Satisfaisant";
            }
            if (note == 4)
            {
                return "Très satisfaisant";
            }

            return "";
        }

        /// <summary>
        /// Parses the last 10 characters of the text with French culture rules and returns Contrôle
        /// dépassé when that date is more than one year before today. A failed parse leaves
        /// DateTime.MinValue, which also counts as older, and text shorter than 10 characters makes
        /// Substring throw.
        /// </summary>
        private string MaskOldControl(string date)
        {
            DateTime dateTimeInput;
            DateTime DateToCompare = DateTime.Today.AddYears(-1);

            DateTime.TryParse(date.Substring((date.Length - 10)), new CultureInfo("fr-FR"),DateTimeStyles.None, out dateTimeInput);

            if (dateTimeInput < DateToCompare)
            {
                return "Contrôle dépassé";
            }

            return date;
        }
    }
}
