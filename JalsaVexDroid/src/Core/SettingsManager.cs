using Android.App;
using Android.Content;
using JalsaVex.Interfaces;

namespace JalsaVex.Droid.Core
{
    /// <summary>
    /// Keeps the settings in the app's shared preferences, so they outlive the app.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        private const string RadiusKey = "Radius";
        private const string ControlsKey = "NumberOfControls";
        private const string FirstStartKey = "FirstStartPassed";

        private ISharedPreferences preferences = Application.Context.GetSharedPreferences("JalsaVexSettings", FileCreationMode.Private);

        public void SaveRadius(int Radius)
        {
            preferences.Edit().PutInt(RadiusKey, Radius).Commit();
        }

        /// <summary>
        /// 5000 m, the radius dialog's first choice, until a radius is saved.
        /// </summary>
        public int RetrieveRadius()
        {
            return preferences.GetInt(RadiusKey, 5000);
        }

        public void SaveControls(int NumberOfControls)
        {
            preferences.Edit().PutInt(ControlsKey, NumberOfControls).Commit();
        }

        public int RetrieveControls()
        {
            return preferences.GetInt(ControlsKey, 0);
        }

        public void FirstStartPassed()
        {
            preferences.Edit().PutBoolean(FirstStartKey, true).Commit();
        }

        public bool CheckFirstStart()
        {
            return !preferences.GetBoolean(FirstStartKey, false);
        }
    }
}
