// Stand-in for Google Play Services (Android.Gms.Analytics, Android.Gms.Maps and .Model,
// Android.Gms.Location) and Android.Locations: analytics hits go to the device's screen, a map of
// markers, the device's GPS. Only what JalsaVex calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics
    {
        private static readonly GoogleAnalytics instance = new();

        public static GoogleAnalytics GetInstance(Context context) => instance;

        // Hits reach the device at once.
        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds)
        {
        }

        /// <summary>
        /// trackingId is ignored here. The Analytics library tags every hit from the tracker with
        /// it.
        /// </summary>
        public Tracker NewTracker(string trackingId) => new Tracker();
    }

    public class Tracker
    {
        private string screenName;

        public void SetScreenName(string screenName) => this.screenName = screenName;

        /// <summary>
        /// An event hit built without SetCategory or SetAction throws KeyNotFoundException here,
        /// and the label from SetLabel is never shown. The library's Send does not throw on such
        /// hits.
        /// </summary>
        public void Send(IDictionary<string, string> hit) =>
            Phone.Event(hit["&t"] == "screenview" ? "hit: screen " + screenName : "hit: event " + hit["&ec"] + " / " + hit["&ea"]);

        // Only the hits the app sends are shown.
        public void EnableExceptionReporting(bool enable)
        {
        }

        public void EnableAdvertisingIdCollection(bool enable)
        {
        }

        public void EnableAutoActivityTracking(bool enable)
        {
        }
    }

    public class HitBuilders
    {
        public class ScreenViewBuilder
        {
            public IDictionary<string, string> Build() => new Dictionary<string, string> { ["&t"] = "screenview" };
        }

        public class EventBuilder
        {
            private readonly Dictionary<string, string> hit = new() { ["&t"] = "event" };

            public EventBuilder SetCategory(string category) => Set("&ec", category);
            public EventBuilder SetAction(string action) => Set("&ea", action);
            public EventBuilder SetLabel(string label) => Set("&el", label);

            private EventBuilder Set(string key, string value)
            {
                hit[key] = value;
                return this;
            }

            public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);
        }
    }
}

namespace Android.Locations
{
    public class Location
    {
        internal Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context) => new FusedLocationProviderClient();
    }

    public class FusedLocationProviderClient
    {
        // The device's GPS fix, answered on the main thread; null without one.
        public Task<Android.Locations.Location> GetLastLocationAsync()
        {
            var answer = new TaskCompletionSource<Android.Locations.Location>();
            Phone.Post(() => answer.SetResult(Phone.Gps == null ? null : new Android.Locations.Location(Phone.Gps[0], Phone.Gps[1])));
            return answer.Task;
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class CameraPosition
    {
        internal CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public class BitmapDescriptor
    {
        internal string Name;
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { Name = Phone.Name(resourceId, "drawable") };
    }

    public class MarkerOptions
    {
        internal LatLng Position;
        internal string Title;
        internal BitmapDescriptor Icon;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public class Marker
    {
        private readonly GoogleMap map;
        internal readonly BitmapDescriptor Icon;

        internal Marker(GoogleMap map, string id, MarkerOptions options)
        {
            this.map = map;
            Id = id;
            Title = options.Title;
            Position = options.Position;
            Icon = options.Icon;
        }

        public string Id { get; }
        public string Title { get; }
        public LatLng Position { get; }

        public void ShowInfoWindow() => map.ShowInfoWindow(this);
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    // The map is ready once the activity has passed on its OnCreate; shown once it passed on OnResume.
    public class MapView : Android.Views.View
    {
        internal readonly GoogleMap Map = new();
        internal bool Resumed;
        private bool created;
        private readonly List<IOnMapReadyCallback> waiting = new();

        public void OnCreate(Bundle savedInstanceState)
        {
            created = true;
            waiting.ForEach(GetMapAsync);
            waiting.Clear();
        }

        public void OnResume() => Resumed = true;

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (created)
                Phone.Post(() => callback.OnMapReady(Map));
            else
                waiting.Add(callback);
        }
    }

    public class CameraUpdate
    {
        internal CameraPosition Position;
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Position = new CameraPosition(latLng, zoom) };
    }

    public class GoogleMap
    {
        internal readonly List<Marker> Markers = new();
        internal Android.Views.View InfoWindow;
        private IInfoWindowAdapter adapter;
        private int made;

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        // Raised when the person has moved the map, not when the app moves the camera.
        public event EventHandler CameraIdle;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + made++, options);
            Markers.Add(marker);
            return marker;
        }

        public void Clear()
        {
            Markers.Clear();
            InfoWindow = null;
        }

        /// <summary>
        /// Raises no CameraIdle here. The Maps SDK calls its camera idle listener after any camera
        /// move, including one made by MoveCamera.
        /// </summary>
        public void MoveCamera(CameraUpdate update) => CameraPosition = update.Position;

        /// <summary>
        /// Nothing requires this call before a marker's ShowInfoWindow. Without it, ShowInfoWindow
        /// throws NullReferenceException, whereas Google Maps falls back to a default window
        /// showing the marker's title.
        /// </summary>
        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => this.adapter = adapter;

        // The balloon: the adapter's window, else its contents.
        internal void ShowInfoWindow(Marker marker) => InfoWindow = adapter.GetInfoWindow(marker) ?? adapter.GetInfoContents(marker);

        internal void Click(Marker marker) => MarkerClick?.Invoke(this, new MarkerClickEventArgs(marker));

        internal void Pan(LatLng target)
        {
            CameraPosition = new CameraPosition(target, CameraPosition.Zoom);
            CameraIdle?.Invoke(this, EventArgs.Empty);
        }

        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoContents(Marker marker);
            Android.Views.View GetInfoWindow(Marker marker);
        }

        public class MarkerClickEventArgs : EventArgs
        {
            internal MarkerClickEventArgs(Marker marker) => Marker = marker;

            public Marker Marker { get; }
        }
    }
}
