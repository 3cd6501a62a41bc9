using JalsaVex.Interfaces;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;

namespace JalsaVex.Droid.Core
{
    /// <summary>
    /// Finishes the top activity and every activity of the app below it.
    /// </summary>
    public class CloseApplication : ICloseApplication
    {
        public void closeApplication()
        {
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.FinishAffinity();
        }
    }
}
