/*
 * Shows a pop-up activity that pages through one or more establishments, passed in the launching
 * intent as parallel arrays with one entry per page. OnCreate reads the arrays, hands the texts
 * and notes to UnitOfActivityAdapter for the ViewPager, and builds one dot per page. As the user
 * swipes, OnPageSelected swaps the header icon and highlights the matching dot. The navigation
 * button asks for confirmation; on acceptance it records an Analytics event and opens a geo URI
 * built from the Position array, formatted through the class's own IFormatProvider.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Text;
using Android.Util;
using Android.Widget;
using System;
using PagerAdapter = Android.Support.V4.View.PagerAdapter;
using Android.Gms.Analytics;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Graphics;
using JalsaVex.Helpers;
using JalsaVex.Droid.Core;
using Android.App;

namespace JalsaVex.Droid.Views
{
    using Android.Support.V4.App;
    using JalsaVex.Droid;

    [Activity(Theme = "@style/MyTheme.Popup")]
    public class PoiCustomDialogFragment: FragmentActivity, ViewPager.IOnPageChangeListener, IFormatProvider
    {
        ViewPager viewPager;
        ImageView icon;
        ImageButton navigation;
        LinearLayout indicator;
        /// <summary>
        /// One dot per page: AddIndicators fills the array and OnPageSelected recolors it. The
        /// array length comes from the notes array.
        /// </summary>
        ImageView[] indicators;
        /// <summary>
        /// Drawable resource ids, one per page, used for the header icon. OnCreate shows entry 0,
        /// and OnPageSelected shows the entry for the selected page.
        /// </summary>
        int[] iconIds;
        /// <summary>
        /// Position from the intent: entries 0 and 1 are joined as the two coordinates of the geo
        /// query in OkClicked.
        /// </summary>
        double[] coords;
        static GoogleAnalytics GAInstance;
        static Tracker GATracker;
        public string TrackingId = Settings.GoogleAnalyticsId;
        AlertDialog dialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.poi_custom_popup);
            GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
            GAInstance.SetLocalDispatchPeriod(10);
            GATracker = GAInstance.NewTracker(TrackingId);
            GATracker.EnableExceptionReporting(false);
            GATracker.EnableAdvertisingIdCollection(true);
            GATracker.EnableAutoActivityTracking(false);
            

            // The arrays below are read by position, so the caller must supply them with matching
            // lengths. iconIds needs at least one entry because entry 0 is shown immediately.
            iconIds = Intent.GetIntArrayExtra("IconIds");

            Android.Util.Log.Debug("dialogFragment", iconIds.Length.ToString());

            var name = Intent.GetStringArrayExtra("UnitOfActivityNames");
            var typeName = Intent.GetStringArrayExtra("UnitOfActivityTypeNames");
            var adresse = Intent.GetStringArrayExtra("UnitOfActivityAdresses");
            var cpVille = Intent.GetStringArrayExtra("UnitOfActivityCPVilles");
            var note = Intent.GetIntArrayExtra("Notes");
            var noteText = Intent.GetStringArrayExtra("NotesTexts");
            var date = Intent.GetStringArrayExtra("EvaluationDates");
            coords = Intent.GetDoubleArrayExtra("Position");

            viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            icon = FindViewById<ImageView>(Resource.Id.icon);
            indicator = FindViewById<LinearLayout>(Resource.Id.containerIndicator);
            navigation = FindViewById<ImageButton>(Resource.Id.navigation);

            icon.Background = ContextCompat.GetDrawable(this.ApplicationContext, iconIds[0]);
            navigation.Click += StartNavigation;

            // The activity listens for page changes itself, which is why it implements
            // IOnPageChangeListener.
            viewPager.AddOnPageChangeListener(this);
            viewPager.Adapter = new UnitOfActivityAdapter(this.SupportFragmentManager, this, name, typeName, adresse, cpVille, note, noteText, date);

            // The number of dots is taken from the notes array, while the adapter's page count
            // comes from the names array.
            AddIndicators(this, indicator, note.Length);
        }


        #region Analytics
        public void TrackEvent(string GAEventCategory, string EventToTrack)
        {
            var GAEvent = new HitBuilders.EventBuilder();
            GAEvent.SetCategory(GAEventCategory);
            GAEvent.SetAction(EventToTrack);
            GAEvent.SetLabel("AppEvent");
            GATracker.Send(GAEvent.Build());
        }
        #endregion

        private void StartNavigation(object sender, EventArgs e)
        {
            var font = Typeface.CreateFromAsset(BaseContext.Assets, "Fonts/Dosis-SemiBold.ttf");
            AlertDialog.Builder builderSingle = new AlertDialog.Builder(this);
            builderSingle.SetTitle("Itinéraire vers ce lieu");
            builderSingle.SetMessage(Html.FromHtml("<font color='#9B9B9B'>Vous allez être redirigé vers votre application de navigation GPS. Êtes-vous sûr de vouloir quitter Alim’confiance ?</font>"));
            builderSingle.SetPositiveButton("Y ALLER !", OkClicked);
            builderSingle.SetNegativeButton("Annuler", AnnulClicked);
            dialog = builderSingle.Create();
            dialog.Show();

            // The buttons are fetched only after Show, because an AlertDialog creates its button
            // views when it is shown. Before that, GetButton returns null.
            Button b = dialog.GetButton((int)DialogButtonType.Positive);
            // The confirm button is drawn dark blue and the cancel button grey, both in the
            // semi-bold font loaded above.
            b.SetTextColor(new Color(0, 20, 137));
            b.SetTypeface(font, Android.Graphics.TypefaceStyle.Normal);


            Button b2 = dialog.GetButton((int)DialogButtonType.Negative);
            b2.SetTextColor(new Color(155, 155, 155));
            b2.SetTypeface(font, Android.Graphics.TypefaceStyle.Normal);
        }

        private void AnnulClicked(object sender, DialogClickEventArgs e)
        {
            dialog.Cancel();
        }

        private void OkClicked(object sender, DialogClickEventArgs e)
        {
            TrackEvent("Route Searched", "Button Route Pressed");
            dialog.Cancel();
            // Passing this as the format provider makes GetFormat supply the invariant number
            // format. A latitude of 48.85 then stays 48.85 instead of becoming 48,85 under a
            // French locale, which would add a stray comma to the comma-separated pair.
            var uri = Android.Net.Uri.Parse("geo:0,0?q=" + coords[0].ToString("G", this) + "," + coords[1].ToString("G", this));
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        #region indicateurs
        /// <summary>
        /// Inflates one indicator view per page into the layout and colors only the first as
        /// selected. With a single page, the loop exits on its first pass, so no dots are added.
        /// </summary>
        public void AddIndicators(Context context, LinearLayout layout, int length)
        {
            indicators = new ImageView[length];
            for (int i = 0; i < length; i++)
            {
                if (length == 1)
                    break;
                View view = LayoutInflater.Inflate(Resource.Layout.indicator, layout, false);

                ImageView indicator = view.FindViewById<ImageView>(Resource.Id.indicationColor);

                if (i == 0)
                {
                    indicator.Background = ContextCompat.GetDrawable(this, Resource.Drawable.black_more_light);
                }

                indicators[i] = indicator;
                layout.AddView(view);
            }
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// Shows the icon for the new page and makes its dot the only light one. Any exception
        /// thrown during the update is logged and swallowed, so a page change does not bring the
        /// pop-up down.
        /// </summary>
        public void OnPageSelected(int position)
        {
            try
            {
                icon.Background = ContextCompat.GetDrawable(this, iconIds[position]);

                for (int i = 0; i < indicators.Length; i++)
                {
                    if (i == position)
                    {
                        indicators[i].Background = ContextCompat.GetDrawable(this, Resource.Drawable.black_more_light);
                    }
                    else
                    {
                        indicators[i].Background = ContextCompat.GetDrawable(this, Resource.Drawable.black_less_light);
                    }
                }
            } catch (Exception ex)
            {
                Android.Util.Log.Error("BUG SYDEVEX", ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Used by OkClicked as the IFormatProvider; it returns the invariant number format
        /// whatever type is requested.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            return System.Globalization.NumberFormatInfo.InvariantInfo;
        }
    }   
}
