// Stand-in for the phone and the person holding it: loads the built Android app, creates its
// [Application] and its MainLauncher activity, runs everything on one main thread, reads one command
// a line and, once the app is idle, prints the screen as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

/// <summary>
/// Drives the app as a person would: Main reads the options, makes Phone.Loop the main thread's
/// context, then runs the app's start and each line read from standard input through Step, which
/// posts the work, pumps the loop until idle and prints the screen. Commands that touch or find
/// views see only the top window, so they fail while an alert is open. A DeviceError from a command
/// becomes a "device:" line; any other exception prints its crash lines and ends the process, as
/// does the last activity finishing.
/// </summary>
static class Program
{
    const string Usage = "usage: Device [--gps LAT,LON] [--offline] [--tablet] [--data DIR]";
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    static Exception crash;

    static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        var root = Root();
        string app = Path.Combine(root, "JalsaVexDroid", "bin", "Debug", "net10.0"), data = Path.Combine(root, ".device-data");
        for (var i = 0; i < args.Length; i++)
        {
            var value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--gps" when value != null: Phone.Gps = value.Split(',').Select(d => double.Parse(d, Invariant)).ToArray(); i++; break;
                case "--offline": Phone.Online = false; break;
                case "--tablet": Phone.Tablet = true; break;
                case "--data" when value != null: data = Path.GetFullPath(value); i++; break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }

        SynchronizationContext.SetSynchronizationContext(Phone.Loop);
        DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        AppDomain.CurrentDomain.UnhandledException += (_, e) => Console.WriteLine(CrashLines((Exception)e.ExceptionObject));

        Step("start", () =>
        {
            Directory.CreateDirectory(data);
            Phone.Install(Assembly.LoadFrom(Path.Combine(app, "JalsaVexDroid.dll")), app, data);
            var types = Phone.App.GetTypes();
            Activator.CreateInstance(types.First(t => t.IsDefined(typeof(ApplicationAttribute))), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            var launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("The app has no MainLauncher activity");
            Phone.Launch(new Intent(Android.App.Application.Context, launcher));
        });
        while (Console.ReadLine() is string line)
        {
            line = line.Trim();
            if (line == "quit")
                break;
            if (line != "")
                Step(line, () => Command(line));
        }
        return 0;
    }

    static string Root()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "JalsaVex.sln")))
                return dir.FullName;
        return Directory.GetCurrentDirectory();
    }

    // Runs one command on the main thread, waits until the app is idle, prints the screen; a crash or
    // the app's last activity going ends the device.
    static void Step(string command, Action action)
    {
        Phone.Post(action);
        WaitIdle();
        Print(command);
        if (crash != null)
        {
            Console.WriteLine(CrashLines(crash));
            Environment.Exit(1);
        }
        if (Phone.Stack.Count == 0)
            Environment.Exit(0);
    }

    // Idle: nothing posted for 300 ms while no async void method and no HTTP request is pending
    // (those are waited for up to 10 s).
    static void WaitIdle()
    {
        var total = Stopwatch.StartNew();
        var quiet = Stopwatch.StartNew();
        while (crash == null)
        {
            var ran = false;
            try
            {
                ran = Phone.Loop.RunOne(20);
            }
            catch (DeviceError e)
            {
                Phone.Event("device: " + e.Message);
            }
            catch (Exception e)
            {
                crash = e;
            }
            var busy = total.Elapsed.TotalSeconds < 10 && (ran || Phone.Loop.Operations > 0 || HttpWatch.Pending > 0);
            if (busy)
                quiet.Restart();
            else if (quiet.ElapsedMilliseconds >= 300)
                return;
        }
    }

    static string CrashLines(Exception e) => string.Join("\n", e.ToString().Split('\n').Select(l => "crash: " + l.TrimEnd('\r')));

    class DeviceError : Exception
    {
        public DeviceError(string message) : base(message)
        {
        }
    }

    static void Command(string line)
    {
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string Word(int i) => i < words.Length ? words[i] : throw new DeviceError("missing argument: " + line);
        int Index(int count) => int.TryParse(Word(1), out var n) && n >= 0 && n < count ? n : throw new DeviceError("no " + Word(1) + " among " + count);
        switch (words[0])
        {
            case "tap":
                var view = Touch<View>(Word(1));
                if (view is EditText)
                    view.Focus();
                view.PerformClick();
                break;
            case "type":
                var field = Touch<TextView>(Word(1));
                field.Focus();
                // The new text replaces the field's text at once, with no key events, unlike
                // typing on a phone.
                field.Text = words.Length > 2 ? words[2] : "";
                break;
            case "enter":
                Touch<TextView>(Word(1)).PressAction();
                break;
            case "item":
                var list = Find<RecyclerView>(null);
                list.Children[Index(list.Children.Count)].PerformClick();
                break;
            case "swipe":
                var pager = Find<ViewPager>(null);
                // Jumps straight to any page, where a finger swipe on a phone moves one page over.
                pager.Swipe(Index(pager.Adapter?.Count ?? 0));
                break;
            case "marker":
                var map = Find<MapView>(null).Map;
                map.Click(map.Markers[Index(map.Markers.Count)]);
                break;
            case "pan":
                Find<MapView>(null).Map.Pan(new LatLng(Number(Word(1)), Number(Word(2))));
                break;
            case "ok":
            case "cancel":
                var alert = Phone.Top?.Dialogs.LastOrDefault() as AlertDialog ?? throw new DeviceError("no alert open");
                var which = (int)(words[0] == "ok" ? DialogButtonType.Positive : DialogButtonType.Negative);
                if (!alert.Buttons.ContainsKey(which))
                    throw new DeviceError("the alert has no " + words[0] + " button");
                alert.Click(which);
                break;
            case "back":
                var top = Phone.Top ?? throw new DeviceError("no activity");
                if (top.Dialogs.Count > 0)
                    top.Dialogs[^1].Cancel();
                else
                    top.OnBackPressed();
                break;
            case "gps":
                Phone.Gps = Word(1) == "off" ? null : new[] { Number(Word(1)), Number(Word(2)) };
                break;
            case "network":
                Phone.Online = Word(1) == "on";
                break;
            case "screen":
                break;
            default:
                throw new DeviceError("unknown command: " + line);
        }
    }

    static double Number(string text) => double.TryParse(text, NumberStyles.Float, Invariant, out var d) ? d : throw new DeviceError("not a number: " + text);

    // The person reaches only the window on top: the open dialog fragment, else the activity.
    static IEnumerable<View> Reachable()
    {
        var top = Phone.Top ?? throw new DeviceError("no activity");
        var dialog = top.Dialogs.LastOrDefault();
        if (dialog is AlertDialog)
            throw new DeviceError("an alert is open: ok, cancel or back");
        return Visible(dialog != null ? dialog.Content : top.Content);
    }

    static IEnumerable<View> Visible(View view) =>
        view == null || view.Visibility != ViewStates.Visible ? Enumerable.Empty<View>()
            : new[] { view }.Concat((view as ViewGroup)?.Children.SelectMany(Visible) ?? Enumerable.Empty<View>());

    static View Find(string id) => Reachable().FirstOrDefault(v => v.Id != 0 && Phone.Name(v.Id, "id") == id) ?? throw new DeviceError("no visible view " + id);

    // A disabled view does not answer the person's touch.
    static T Touch<T>(string id) where T : View
    {
        var view = Find<T>(id);
        return view.Enabled ? view : throw new DeviceError(id + " is disabled");
    }

    // By id, or the first visible view of that kind.
    static T Find<T>(string id) where T : View =>
        (id == null ? Reachable().OfType<T>().FirstOrDefault() : Find(id) as T) ?? throw new DeviceError("no visible " + typeof(T).Name + " " + id);

    static void Print(string command)
    {
        var lines = new List<string> { "> " + command };
        var top = Phone.Top;
        lines.Add("activity: " + (top == null ? "none" : top.GetType().Name + (top.RequestedOrientation == Android.Content.PM.ScreenOrientation.Unspecified ? "" : " " + top.RequestedOrientation.ToString().ToLowerInvariant())));
        if (top != null)
        {
            Render(top.Content, lines);
            foreach (var dialog in top.Dialogs)
                if (dialog is AlertDialog alert)
                    lines.Add("alert: title " + Quote(alert.Title) + " message " + Quote(alert.Message) + " buttons " + string.Join(" ", alert.Buttons.Values.Reverse().Select(b => "[" + b.Button.Text + "]")));
                else
                {
                    lines.Add("dialog: " + dialog.Fragment?.GetType().Name + (dialog.Window.Width > 0 ? " " + dialog.Window.Width + "x" + dialog.Window.Height : ""));
                    Render(dialog.Content, lines);
                }
        }
        lock (Phone.Events)
        {
            lines.AddRange(Phone.Events);
            Phone.Events.Clear();
        }
        Console.WriteLine(string.Join("\n", lines) + "\n");
    }

    static string Quote(string text) => "\"" + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

    static string Format(double d) => d.ToString(Invariant);

    static string Id(View view) => view.Id == 0 ? "-" : Phone.Name(view.Id, "id");

    static void Render(View view, List<string> lines)
    {
        if (view == null || view.Visibility != ViewStates.Visible)
            return;
        switch (view)
        {
            case WebView web:
                lines.Add("web: " + Id(web) + " " + web.Url + " " + Quote(web.Page));
                return;
            case RecyclerView list:
                lines.Add("list: " + Id(list) + " " + list.Children.Count + " rows");
                for (var i = 0; i < list.Children.Count; i++)
                    lines.Add("row: " + i + " " + Content(list.Children[i]));
                return;
            case ViewPager pager:
                lines.Add("pager: " + Id(pager) + " page " + pager.Current + " of " + (pager.Adapter?.Count ?? 0));
                pager.Children.ForEach(page => Render(page, lines));
                return;
            case MapView mapView:
                var map = mapView.Map;
                if (!mapView.Resumed)
                {
                    lines.Add("map: " + Id(mapView) + " blank");
                    return;
                }
                lines.Add("map: " + Id(mapView) + " camera " + Format(map.CameraPosition.Target.Latitude) + "," + Format(map.CameraPosition.Target.Longitude) + " zoom " + Format(map.CameraPosition.Zoom));
                for (var i = 0; i < map.Markers.Count; i++)
                {
                    var marker = map.Markers[i];
                    lines.Add("marker: " + i + " " + Quote(marker.Title) + " " + Format(marker.Position.Latitude) + "," + Format(marker.Position.Longitude) + " icon=" + marker.Icon?.Name);
                }
                if (map.InfoWindow != null)
                    lines.Add("balloon: " + Content(map.InfoWindow));
                return;
        }
        var state = State(view);
        if (view.Id != 0 || state != "")
            lines.Add(("view: " + Id(view) + " " + view.Kind + " " + state).TrimEnd());
        if (view is ViewGroup group)
            foreach (var child in group.Children)
                Render(child, lines);
    }

    static string State(View view)
    {
        var parts = new List<string>();
        if (view is TextView text && (view.Id != 0 || text.Text != ""))
            parts.Add(Quote(text.Text));
        if (view is CompoundButton button)
            parts.Add(button.Checked ? "checked" : "unchecked");
        if (!view.Enabled)
            parts.Add("disabled");
        if (view.IsFocused)
            parts.Add("focused");
        if (view is ImageView image && image.Image != null)
            parts.Add("image=" + image.Image.Name);
        if (view.Background != null)
            parts.Add("background=" + view.Background.Name);
        return string.Join(" ", parts);
    }

    // A row or a balloon on one line: its visible texts and images.
    static string Content(View view) => string.Join(" ", Visible(view).Select(State).Where(s => s != ""));

    // Counts the HTTP requests in flight (the database's), so the screen waits for their answers.
    class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        internal static int Pending;

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref Pending);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref Pending);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
