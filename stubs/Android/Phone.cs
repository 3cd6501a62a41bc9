// Stand-in for the Android runtime under Mono.Android (Android.Runtime): the main thread's loop, the
// installed app's files and resources, and what the device sets (network, GPS, screen). Only what
// JalsaVex calls; the device (stubs/Device) drives it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;

[assembly: InternalsVisibleTo("Device")]

namespace Android.Runtime
{
    /// <summary>
    /// Holds the emulated phone's shared state: a main-thread queue that the device drains, the
    /// activity stack, event lines waiting to be printed, and the app's resource ids, strings and
    /// layouts, which Install must load before any lookup. JniHandleOwnership has only
    /// DoNotTransfer here, while Mono.Android also has the transfer values.
    /// </summary>
    public enum JniHandleOwnership { DoNotTransfer }

    // The main thread's queue: the device pumps it, so awaits on the main thread come back to it.
    internal sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
        internal int Operations; // async void methods still running

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
        public override void OperationStarted() => Interlocked.Increment(ref Operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
        public override SynchronizationContext CreateCopy() => this;

        internal bool RunOne(int timeoutMs)
        {
            if (!queue.TryTake(out var work, timeoutMs))
                return false;
            work.Callback(work.State);
            return true;
        }
    }

    internal static class Phone
    {
        internal static readonly MainLoop Loop = new();
        internal static readonly List<Activity> Stack = new();
        internal static readonly List<string> Events = new(); // shown on the next screen, then cleared
        internal static string AppDir, DataDir;
        internal static bool Online = true, Tablet;
        internal static double[] Gps; // latitude, longitude; null without a fix
        internal static Assembly App;
        internal static View Focused;

        private static readonly Dictionary<int, (string Type, string Name)> names = new();
        private static readonly Dictionary<(string Type, string Name), int> ids = new();
        private static readonly Dictionary<int, XElement> layouts = new();
        private static Dictionary<string, string> strings;

        internal static Activity Top => Stack.Count == 0 ? null : Stack[^1];

        internal static void Post(Action action) => Loop.Post(_ => action(), null);

        internal static void Event(string line)
        {
            lock (Events)
                Events.Add(line.Replace("\r", "").Replace("\n", "\\n"));
        }

        // The app's generated Resource class gives every resource id and name (nested class = type).
        internal static void Install(Assembly app, string appDir, string dataDir)
        {
            App = app;
            AppDir = appDir;
            DataDir = dataDir;
            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            foreach (var type in resource.GetNestedTypes())
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var key = (type.Name.ToLowerInvariant(), field.Name);
                    var id = (int)field.GetValue(null);
                    names[id] = key;
                    ids[key] = id;
                }
            strings = Directory.GetFiles(Path.Combine(appDir, "Resources", "values"), "*.xml")
                .SelectMany(f => XElement.Load(f).Elements("string"))
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }

        internal static string Name(int id, string type)
        {
            if (names.TryGetValue(id, out var name) && name.Type == type)
                return name.Name;
            throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        internal static int Id(string type, string name) =>
            ids.TryGetValue((type, name), out var id) ? id : throw new Resources.NotFoundException("No resource " + type + "/" + name);

        internal static string String(string name) =>
            strings.TryGetValue(name, out var text) ? text : throw new Resources.NotFoundException("No resource string/" + name);

        // A layout file is matched case-insensitively, as aapt saw it in lower case.
        internal static XElement Layout(int id)
        {
            if (!layouts.TryGetValue(id, out var layout))
            {
                var name = Name(id, "layout");
                var file = Directory.GetFiles(Path.Combine(AppDir, "Resources", "layout"), "*.xml")
                    .First(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
                layouts[id] = layout = XElement.Load(file, LoadOptions.SetLineInfo);
            }
            return layout;
        }

        internal static string Asset(string path) => Path.Combine(AppDir, "Assets", path);

        internal static string Manifest(string attribute)
        {
            var manifest = XElement.Load(Path.Combine(AppDir, "AndroidManifest.xml"));
            return (string)manifest.Attribute(attribute) ?? (string)manifest.Attribute(LayoutInflater.Android + attribute);
        }

        // Creates the intent's activity on top; a NoHistory activity below it goes.
        internal static void Launch(Intent intent)
        {
            // On Android, startActivity is queued and the previous activity is paused and stopped;
            // here the new activity is created and resumed at once, and the one below gets no
            // pause.
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            var previous = Top;
            activity.Intent = intent;
            activity.RequestedOrientation = intent.Component.GetCustomAttribute<ActivityAttribute>()?.ScreenOrientation ?? ScreenOrientation.Unspecified;
            Stack.Add(activity);
            activity.Create();
            activity.Resume();
            if (previous?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                previous.Finish();
        }
    }
}
