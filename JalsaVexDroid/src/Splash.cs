/*
 * Launcher splash screen that shows the Splash layout through MvvmCross. Because of NoHistory, it
 * leaves the back stack once the user moves on. It also locks the orientation according to screen
 * size.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Droid.Views;

namespace JalsaVex.Droid
{
    [Activity(
        Theme = "@style/MyTheme.Splash",
        MainLauncher = true,
        NoHistory = true,
        Icon = "@mipmap/ic_launcher")]
    public class Splash : MvxSplashScreenActivity
    {
        public Splash()
            : base(Resource.Layout.Splash)
        {
        }

        override protected void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The threshold is inclusive: a smallest width of 590dp or 600dp locks landscape,
            // while 480dp locks portrait.
            if (this.Resources.Configuration.SmallestScreenWidthDp >= 590)
            {
                RequestedOrientation = ScreenOrientation.Landscape; 
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Portrait; 
            }
        }
    }
}
