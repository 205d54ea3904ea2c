/*
 * Wraps a Mapbox MapView, created from the given context, in a support fragment.
 */
using Android.Content;
using Android.Support.V4.App;
using Com.Mapbox.Mapboxsdk.Maps;

namespace WelreNix.Droid.Renderers
{
    public class MapViewFragment : Fragment
    {
        public MapViewFragment(Context context)
        {
            MapView = new MapView(context);
        }

        public MapView MapView { get; }
    }
}
