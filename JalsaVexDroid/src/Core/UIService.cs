/*
 * Routes all three message kinds to one alert helper, so warnings and connection messages look the
 * same as plain ones.
 */
using Android.App;
using Android.Content;
using JalsaVex.Services;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;

namespace JalsaVex.Droid.Core
{
    /// <summary>
    /// Shows the view models' messages in an alert dialog over the activity on top.
    /// </summary>
    public class UIService : IUIService
    {
        public void ShowPopUp(string message)
        {
            ShowAlert(message);
        }

        public void ShowPopUpWarning(string message)
        {
            ShowAlert(message);
        }

        public void ShowConnectionPopup(string message)
        {
            ShowAlert(message);
        }

        private void ShowAlert(string message)
        {
            // The top activity is looked up on each call, so the alert attaches to whatever screen
            // is showing at that moment; the dialog closes itself when OK is pressed.
            Activity activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            builder.SetMessage(message);
            builder.SetPositiveButton("OK", OkClicked);
            builder.Create().Show();
        }

        private void OkClicked(object sender, DialogClickEventArgs e)
        {
        }
    }
}
