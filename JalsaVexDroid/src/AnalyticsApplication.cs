/*
 * Android application class that lazily creates a Google Analytics tracker on the first read of
 * DefaultTracker, then returns that same cached tracker on later reads.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using System.Net.Http;
using Android.Gms.Analytics;
using Android.Content;

namespace JalsaVex.Droid
{
    [Application(
        Label = "@string/app_name",
        Icon = "@mipmap/ic_launcher",
        Theme = "@style/MyTheme.NoTitle",
        AllowBackup = true)]
    public class AnalyticsApplication : Application
    {
        Tracker mTracker;

        /// <summary>
        /// Runtime-required constructor that wraps the existing Java application object from its
        /// JNI handle.
        /// </summary>
        public AnalyticsApplication(IntPtr handle, JniHandleOwnership ownerShip)
           : base(handle, ownerShip) { }

        public Tracker DefaultTracker
        {
            get
            {
                // Null only until the first read.
                if (mTracker == null)
                {
                    GoogleAnalytics analytics = GoogleAnalytics.GetInstance(this);
                    mTracker = analytics.NewTracker("UA-XXXXXXXX-X");
                }

                return mTracker;
            }
        }
    }
}
