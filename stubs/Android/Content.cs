// Stand-in for Mono.Android (Java.Lang, Android.Content and .PM/.Res, Android.OS, Android.Net): the
// context, intents, bundles, shared preferences, the package and the network. Only what JalsaVex calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views.InputMethods;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Bundle
    {
        internal readonly Dictionary<string, object> Map = new();

        internal T Get<T>(string key, T defaultValue = default) => Map.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        public void PutInt(string key, int value) => Map[key] = value;
        public void PutString(string key, string value) => Map[key] = value;
        public void PutBooleanArray(string key, bool[] value) => Map[key] = value;
        public int GetInt(string key) => Get<int>(key);
        public string GetString(string key) => Get<string>(key);
        public bool[] GetBooleanArray(string key) => Get<bool[]>(key);
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string text;

        private Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        // Null while the device's network is off.
        public NetworkInfo ActiveNetworkInfo => Phone.Online ? new NetworkInfo() : null;
    }

    public class NetworkInfo
    {
        public bool IsConnected => Phone.Online;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public class PackageManager
    {
        /// <summary>
        /// Both arguments are ignored, so any package name gives this app's version. Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { VersionName = Phone.Manifest("versionName") };
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        // The app's resource of that type and name.
        public int GetIdentifier(string name, string defType, string defPackage) => Phone.Id(defType, name);

        public class NotFoundException : Exception
        {
            internal NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public class Configuration
    {
        /// <summary>
        /// Only two values come back: 600 on a tablet and 360 otherwise. Android reports the
        /// device's actual smallest width in dp.
        /// </summary>
        public int SmallestScreenWidthDp => Phone.Tablet ? 600 : 360;
    }

    public class AssetManager
    {
        internal string Path(string name) => Phone.Asset(name);
    }
}

namespace Android.Content
{
    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public enum FileCreationMode { Private = 0 }

    public abstract class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";

        public Context ApplicationContext => Android.App.Application.Context;
        public Context BaseContext => this;
        public AssetManager Assets { get; } = new AssetManager();
        public Resources Resources { get; } = new Resources();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => Phone.Manifest("package");

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            ConnectivityService => new Android.Net.ConnectivityManager(),
            InputMethodService => new InputMethodManager(),
            _ => null,
        };

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        // An activity of the app comes on top once the current work is done; any other intent is
        // handed to the phone's other apps.
        public void StartActivity(Intent intent)
        {
            if (intent.Component != null)
                Phone.Post(() => Phone.Launch(intent));
            else
                Phone.Event("opened: " + intent.Describe());
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            new SharedPreferences(Path.Combine(Phone.DataDir, "shared_prefs", name + ".xml"));
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        private const string ActionChooser = "android.intent.action.CHOOSER";
        private const string ExtraIntent = "android.intent.extra.INTENT";
        private const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Bundle extras = new();
        private string action, type;
        private Android.Net.Uri data;
        internal Type Component;
        internal MvvmCross.Core.ViewModels.MvxViewModelRequest Request; // set by the view dispatcher

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type) => Component = type;

        public Intent(string action, Android.Net.Uri uri)
        {
            this.action = action;
            data = uri;
        }

        public Intent SetAction(string action)
        {
            this.action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            this.type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, int[] value) => Put(name, value);
        public Intent PutExtra(string name, double[] value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            extras.Map[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.Get<string>(name);
        public int GetIntExtra(string name, int defaultValue) => extras.Get(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => extras.Get<string[]>(name);
        public int[] GetIntArrayExtra(string name) => extras.Get<int[]>(name);
        public double[] GetDoubleArrayExtra(string name) => extras.Get<double[]>(name);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent().SetAction(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

        internal string Describe() => action == ActionChooser
            ? "chooser \"" + extras.Get<string>(ExtraTitle) + "\" " + extras.Get<Intent>(ExtraIntent).Describe()
            : string.Join(" ", new[] { action, data?.ToString(), type, extras.Get<string>(ExtraText) is string text ? "\"" + text + "\"" : null }.Where(s => s != null));
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    // Kept as Android keeps them: <map><int name="..." value="..."/><boolean .../></map>.
    internal class SharedPreferences : ISharedPreferences
    {
        private readonly string path;

        internal SharedPreferences(string path) => this.path = path;

        private Dictionary<string, XElement> Read() =>
            File.Exists(path) ? XElement.Load(path).Elements().ToDictionary(e => (string)e.Attribute("name")) : new();

        private string Value(string key) => Read().TryGetValue(key, out var e) ? (string)e.Attribute("value") : null;

        public int GetInt(string key, int defValue) => Value(key) is string v ? int.Parse(v) : defValue;

        public bool GetBoolean(string key, bool defValue) => Value(key) is string v ? bool.Parse(v) : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences preferences;
            private readonly List<XElement> changes = new();

            internal Editor(SharedPreferences preferences) => this.preferences = preferences;

            public ISharedPreferencesEditor PutInt(string key, int value) => Put("int", key, value.ToString());

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put("boolean", key, value ? "true" : "false");

            private ISharedPreferencesEditor Put(string type, string key, string value)
            {
                changes.Add(new XElement(type, new XAttribute("name", key), new XAttribute("value", value)));
                return this;
            }

            /// <summary>
            /// A failed write throws an IO exception here. Android's commit returns false instead.
            /// </summary>
            public bool Commit()
            {
                var all = preferences.Read();
                foreach (var change in changes)
                    all[(string)change.Attribute("name")] = change;
                Directory.CreateDirectory(Path.GetDirectoryName(preferences.path));
                new XElement("map", all.Values).Save(preferences.path);
                return true;
            }
        }
    }
}
