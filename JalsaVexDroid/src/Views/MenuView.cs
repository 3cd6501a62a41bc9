/*
 * Shows the app's menu screen and the two content screens it opens. MenuView gives each text label
 * and its icon button the same handler, so either one opens the tutorial, the terms page, the info
 * page, a store link or a share chooser; the close button finishes the activity. ViewCGU and
 * ViewInfos each load a bundled HTML asset into a WebView and switch to landscape on wide screens.
 * MenuView and ViewInfos each build a Google Analytics tracker in OnCreate. Sharing from the menu
 * sends an event, and opening the info screen sends a screen view.
 */
using Android.App;
using JalsaVex.ViewModels;
using JalsaVex.Helpers;
using Android.Widget;
using MvvmCross.Platform;
using JalsaVex.Droid.Core;
using Android.Gms.Location;
using Android.Graphics;
using Android.Net;
using Android.Content;
using Android.Gms.Analytics;
using Android.Content.PM;

using System;

namespace JalsaVex.Droid.Views
{
    [Activity(Label = "View_Menu", Theme = "@style/MyTheme.Menu")]
    public class MenuView : Activity
    {
        /// <summary>
        /// Icon buttons and their text labels; OnCreate gives each label and its matching button
        /// the same click handler.
        /// </summary>
        ImageButton buttonFermer;
        ImageButton buttonInfos;
        ImageButton buttonPartager;
        ImageButton buttonNoter;
        ImageButton buttonCGU;
        ImageButton buttonTuto;
        TextView tvInfos;
        TextView tvPartager;
        TextView tvNoter;
        TextView tvCGU;
        TextView tvVersion;
        TextView tvTuto;

        /// <summary>
        /// Static, so every MenuView instance shares one tracker, and each OnCreate replaces it
        /// with a new one. TrackEvent sends through whichever tracker was built last.
        /// </summary>
        static GoogleAnalytics GAInstance;
        static Tracker GATracker;
        public string TrackingId = Settings.GoogleAnalyticsId;



        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
             SetContentView(Resource.Layout.menu);

            // The tracker must exist before any handler runs, because Partager calls TrackEvent,
            // which uses GATracker. Hits are queued locally and dispatched every 10 seconds.
            // Exception reporting and automatic screen tracking are off, so only events sent
            // explicitly reach Analytics.
            GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
            GAInstance.SetLocalDispatchPeriod(10);
            GATracker = GAInstance.NewTracker(TrackingId);
            GATracker.EnableExceptionReporting(false);
            GATracker.EnableAdvertisingIdCollection(true);
            GATracker.EnableAutoActivityTracking(false);
        
            var font = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-SemiBold.ttf");
            buttonFermer = FindViewById<ImageButton>(Resource.Id.buttonMenuFermer); 
            buttonInfos = FindViewById<ImageButton>(Resource.Id.buttonInfos);
            buttonPartager = FindViewById<ImageButton>(Resource.Id.buttonPartager);
            buttonNoter = FindViewById<ImageButton>(Resource.Id.buttonNoter);
            buttonCGU = FindViewById<ImageButton>(Resource.Id.buttonCGU);
            buttonTuto = FindViewById<ImageButton>(Resource.Id.buttonTuto);
            tvInfos = FindViewById<TextView>(Resource.Id.tvInfos);
            tvPartager = FindViewById<TextView>(Resource.Id.tvPartager);
            tvNoter = FindViewById<TextView>(Resource.Id.tvNoter);
            tvCGU = FindViewById<TextView>(Resource.Id.tvCGU);
            tvVersion = FindViewById<TextView>(Resource.Id.tvVersion);
            tvTuto = FindViewById<TextView>(Resource.Id.tvTuto);


            // Labels and buttons share handlers, so tapping either the words or the icon of an
            // entry does the same thing.
            tvInfos.Click += Infos;
            tvPartager.Click += Partager;
            tvNoter.Click += Noter;
            tvCGU.Click += CGU;
            tvTuto.Click += Tuto;


            buttonFermer.Click += FermerMenu;
            buttonInfos.Click += Infos;
            buttonPartager.Click += Partager;
            buttonNoter.Click += Noter;
            buttonCGU.Click += CGU;
            buttonTuto.Click += Tuto;


            // VersionName is read from the installed package, so the label follows the build; for
            // example, a package versioned 2.1 shows Version 2.1.
            var Version = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;
            var VersionFormat = "Version " + Version;

            tvInfos.SetTypeface(font, TypefaceStyle.Normal);
            tvPartager.SetTypeface(font, TypefaceStyle.Normal);
            tvNoter.SetTypeface(font, TypefaceStyle.Normal);
            tvCGU.SetTypeface(font, TypefaceStyle.Normal);
            tvTuto.SetTypeface(font, TypefaceStyle.Normal);
            tvVersion.SetTypeface(font, TypefaceStyle.Normal);

            tvVersion.Text = VersionFormat;
        }

        #region Analytics
        /// <summary>
        /// Builds one event hit with the given category and action and the fixed label AppEvent. It
        /// relies on OnCreate having already set GATracker.
        /// </summary>
        public void TrackEvent(string GAEventCategory, string EventToTrack)
        {
            var GAEvent = new HitBuilders.EventBuilder();
            GAEvent.SetCategory(GAEventCategory);
            GAEvent.SetAction(EventToTrack);
            GAEvent.SetLabel("AppEvent");
            GATracker.Send(GAEvent.Build());
        }
        #endregion

        private void Tuto(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ViewTutoFragment));
        }


        private void CGU(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ViewCGU));
        }

        private void Noter(object sender, System.EventArgs e)
        {
            // The link is opened with ACTION_VIEW, so the system chooses which browser or store
            // app handles it.
            var uri = Android.Net.Uri.Parse("http://onelink.to/alimconfiance");
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }


        private void Partager(object sender, System.EventArgs e)
        {
            // The shared text ends with the same link that Noter opens, placed after a line break.
            string sharedLink = "Découvrez  l’application « Alim’confiance » pour connaître le niveau d’hygiène de votre restaurant, boucher ou encore supermarché préféré !\r\nhttp://onelink.to/alimconfiance";
            Intent sendIntent = new Intent();
            sendIntent.SetAction(Intent.ActionSend);
            sendIntent.SetType("text/plain");
            sendIntent.PutExtra(Intent.ExtraText, sharedLink);
            // A chooser is shown instead of sending the intent directly, so the user picks the
            // target app each time. The event is tracked as soon as the chooser is started,
            // whether or not the user completes the share.
            StartActivity(Intent.CreateChooser(sendIntent, "Partager via"));
            TrackEvent("App Shared", "Button Shared Pressed");
        }


        private void Infos(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ViewInfos));
        }

        private void FermerMenu(object sender, System.EventArgs e)
        {
            // Finishing returns to whichever activity opened the menu.
            this.Finish();
           
        }


    }

    [Activity(Label = "ViewCGU", Theme = "@style/MyTheme.NoTitle", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ViewCGU : Activity
    {
        TextView title;
        ImageButton back;
        Android.Webkit.WebView webviewCGU;
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Screens whose smallest width is at least 590 dp are treated as tablets. Setting
            // RequestedOrientation at runtime overrides the portrait orientation declared in the
            // Activity attribute.
            if (this.Resources.Configuration.SmallestScreenWidthDp >= 590)
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
             
            }
            SetContentView(Resource.Layout.cgu);
            var font = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-Regular.ttf");
            title = FindViewById<TextView>(Resource.Id.titleCGU);
            title.SetTypeface(font, TypefaceStyle.Bold);
            webviewCGU = FindViewById<Android.Webkit.WebView>(Resource.Id.webviewCGU);
            // The terms are a local asset, so the page loads without network access.
            webviewCGU.LoadUrl("file:///android_asset/Content/cgu.html");

            back = FindViewById<ImageButton>(Resource.Id.backCGU);
            back.Click += Close;
        }

        private void Close(object sender, System.EventArgs e)
        {
            this.Finish();
        }
    }

    [Activity(Label = "ViewInfos", Theme = "@style/MyTheme.NoTitle", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ViewInfos : Activity
    {
        ImageButton back;
        Android.Webkit.WebView webviewInfo;
        /// <summary>
        /// Null on phones and "Tab" on tablets; it is appended to the asset name when the info page
        /// is loaded.
        /// </summary>
        string TabletExt;
        TextView titleInfos;
        static GoogleAnalytics GAInstance;
        static Tracker GATracker;
        public string TrackingId = Settings.GoogleAnalyticsId;




        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (this.Resources.Configuration.SmallestScreenWidthDp >= 590)
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
                TabletExt = "Tab";

            }
            SetContentView(Resource.Layout.infos);

            // Same tracker setup as MenuView. GATracker is static per class, so ViewInfos keeps a
            // tracker separate from MenuView's.
            GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
            GAInstance.SetLocalDispatchPeriod(10);
            GATracker = GAInstance.NewTracker(TrackingId);
            GATracker.EnableExceptionReporting(false);
            GATracker.EnableAdvertisingIdCollection(true);
            GATracker.EnableAutoActivityTracking(false);

            var font = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Dosis-Regular.ttf");

            back = FindViewById<ImageButton>(Resource.Id.backInfos);
            webviewInfo = FindViewById<Android.Webkit.WebView>(Resource.Id.webviewInfo);
            // string.Format turns a null TabletExt into an empty string. Phones therefore load
            // infos.html, and tablets, where TabletExt is Tab, load infosTab.html.
            webviewInfo.LoadUrl(string.Format("file:///android_asset/Content/infos{0}.html", TabletExt));
            titleInfos = FindViewById<TextView>(Resource.Id.titleRenseignements);
            back.Click += backInfos;
            titleInfos.SetTypeface(font, TypefaceStyle.Bold);
            // The screen view is sent each time the activity is created, so a recreated activity
            // records another view.
            TrackPage("InformationsPage");
        }

        #region Analytics
        /// <summary>
        /// Sets the screen name on the tracker before sending, so this hit and later hits from the
        /// same tracker carry that name.
        /// </summary>
        public void TrackPage(string PageNameToTrack)
        {
            GATracker.SetScreenName(PageNameToTrack);
            GATracker.Send((new HitBuilders.ScreenViewBuilder()).Build());
        }
        #endregion

        private void backInfos(object sender, System.EventArgs e)
        {
            this.Finish();
        }
    }
     
}
