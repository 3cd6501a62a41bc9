/*
 * Builds the Google Maps info window for a marker from the baloon layout and writes the marker's
 * title into its text view. Both interface callbacks run the same steps, so whichever one the map
 * calls returns an identical view. A fresh view is inflated on every call, and none is cached.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace JalsaVex.Droid
{
    public class PointClickInfoWindowAdapter : Object, Android.Gms.Maps.GoogleMap.IInfoWindowAdapter
    {
        private LayoutInflater _layoutInflater;
           
        public PointClickInfoWindowAdapter(LayoutInflater inflater)
        {
            _layoutInflater = inflater;
        }

        public View GetInfoContents(Marker marker)
        {
            View baloonView = _layoutInflater.Inflate(Resource.Layout.baloon,null);
            TextView textDescription = baloonView.FindViewById<TextView>(Resource.Id.textBaloon);

            // If the layout has no textBaloon view, the balloon is still returned, just without
            // text.
            if (textDescription != null)
            {
                textDescription.Text = marker.Title;
            }

            return baloonView;
        }

        public View GetInfoWindow(Marker marker)
        {
            View baloonView = _layoutInflater.Inflate(Resource.Layout.baloon, null);
            TextView textDescription = baloonView.FindViewById<TextView>(Resource.Id.textBaloon);

            if (textDescription != null)
            {
                textDescription.Text = marker.Title;
            }

            return baloonView;
        }
    }
}
