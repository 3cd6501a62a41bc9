/*
 * An MvvmCross activity whose OnCreate inflates the tuto layout, creates a Google Analytics
 * tracker, puts each text of TutorialViewModel.Texts into one of five title views in a bold Dosis
 * font, hooks the back button, and then sends one screen view for "TutorialPage". TrackPage uses
 * the tracker that OnCreate creates, so it works only after OnCreate has run.
 */
using System;
using Android.App;
using Android.Gms.Analytics;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using JalsaVex.Helpers;
using JalsaVex.ViewModels;
using MvvmCross.Droid.Views;

namespace JalsaVex.Droid.Views
{
    /// <summary>
    /// Tutorial screen: the titles of TutorialViewModel in order; back runs its BackCommand.
    /// </summary>
    [Activity(Label = "ViewTutoFragment", Theme = "@style/MyTheme.NoTitle")]
    public class ViewTutoFragment : MvxActivity
    {
        /// <summary>
        /// Hides the untyped ViewModel of MvxActivity. The getter casts, so a view model of any
        /// other type throws InvalidCastException here.
        /// </summary>
        public new TutorialViewModel ViewModel
        {
            get { return (TutorialViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        TextView[] titres;
        ImageButton back;

        /// <summary>
        /// These fields are static, so each OnCreate replaces the tracker that TrackPage uses in
        /// every instance.
        /// </summary>
        static GoogleAnalytics GAInstance;
        static Tracker GATracker;
        public string TrackingId = Settings.GoogleAnalyticsId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.tuto);

            GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
            GAInstance.SetLocalDispatchPeriod(10);
            GATracker = GAInstance.NewTracker(TrackingId);
            GATracker.EnableExceptionReporting(false);
            GATracker.EnableAdvertisingIdCollection(true);
            GATracker.EnableAutoActivityTracking(false);

            var font = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-SemiBold.ttf");

            titres = new TextView[]
            {
                FindViewById<TextView>(Resource.Id.tutoTitre0),
                FindViewById<TextView>(Resource.Id.tutoTitre1),
                FindViewById<TextView>(Resource.Id.tutoTitre2),
                FindViewById<TextView>(Resource.Id.tutoTitre3),
                FindViewById<TextView>(Resource.Id.tutoTitre4)
            };
            back = FindViewById<ImageButton>(Resource.Id.backTuto);

            // The texts come in the order of the title views.
            int i = 0;
            // There are only five title views. A sixth text throws IndexOutOfRangeException, and
            // with fewer than five texts the remaining views keep their layout text.
            foreach (var text in ViewModel.Texts)
            {
                titres[i].Text = text.Text;
                titres[i].SetTypeface(font, TypefaceStyle.Bold);
                i++;
            }

            back.Click += Back;
            TrackPage("TutorialPage");
        }

        #region Analytics
        public void TrackPage(string PageNameToTrack)
        {
            GATracker.SetScreenName(PageNameToTrack);
            GATracker.Send((new HitBuilders.ScreenViewBuilder()).Build());
        }
        #endregion

        // Back button android physique
        public override void OnBackPressed()
        {
            // Base is not called, so the device key does not finish the activity by itself; any
            // closing is left to the command.
            ViewModel.BackCommand.Execute(null);
        }

        private void Back(object sender, EventArgs e)
        {
            ViewModel.BackCommand.Execute(null);
        }
    }
}
