// Stand-in for Mapbox Plugins (location layer): LocationLayerPlugin, switched on or off.
using Com.Mapbox.Mapboxsdk.Maps;

namespace Com.Mapbox.Mapboxsdk.Plugins.Locationlayer
{
	public class LocationLayerPlugin : Java.Lang.Object
	{
		public LocationLayerPlugin(MapView mapView, MapboxMap mapboxMap)
		{
		}

		public bool LocationLayerEnabled { get; set; }
	}
}
