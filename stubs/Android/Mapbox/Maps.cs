// Stand-in for Mapbox Android SDK: Com.Mapbox.Mapboxsdk.Maps (MapView, MapboxMap keeping its markers, polylines,
// style URL and camera, IOnMapReadyCallback). MapView.Map and MapboxMap.PerformInfoWindowClick are the host's side.
using System;
using System.Collections.Generic;
using Android.Content;
using Com.Mapbox.Mapboxsdk.Annotations;
using Com.Mapbox.Mapboxsdk.Camera;
using Com.Mapbox.Mapboxsdk.Geometry;

namespace Com.Mapbox.Mapboxsdk.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(MapboxMap p0);
	}

	public class MapView : global::Android.Views.ViewGroup
	{
		public MapView(Context context) : base(context)
		{
		}

		public MapboxMap Map { get; } = new MapboxMap();

		public void SetStyleUrl(string url)
		{
			Map.StyleUrl = url;
		}

		/// <summary>
		/// Calls back at once on the caller's thread, before this method returns; the real MapView
		/// hands the map over asynchronously once it is ready.
		/// </summary>
		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			callback.OnMapReady(Map);
		}
	}

	public class UiSettings : Java.Lang.Object
	{
		public bool CompassEnabled { get; set; } = true;
		public bool RotateGesturesEnabled { get; set; } = true;
	}

	public class Projection : Java.Lang.Object
	{
		readonly MapboxMap _map;

		internal Projection(MapboxMap map)
		{
			_map = map;
		}

		public VisibleRegion VisibleRegion
		{
			get
			{
				var camera = _map.CameraPosition;
				// The real projection works from the view's pixels; here the region is a square of
				// 180/2^zoom degrees either side of the target, so zoom 2 gives ±45.
				var half = 180 / Math.Pow(2, camera.Zoom);
				return new VisibleRegion(new LatLngBounds(camera.Target.Latitude + half, camera.Target.Longitude + half, camera.Target.Latitude - half, camera.Target.Longitude - half));
			}
		}
	}

	public class MapboxMap : Java.Lang.Object
	{
		readonly List<Marker> _markers = new List<Marker>();
		readonly List<Polyline> _polylines = new List<Polyline>();
		long _nextMarkerId;

		internal MapboxMap()
		{
		}

		public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

		public UiSettings UiSettings { get; } = new UiSettings();

		public Projection Projection => new Projection(this);

		public string StyleUrl { get; internal set; }

		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 0);

		public IList<Marker> Markers
		{
			get { lock (_markers) return new List<Marker>(_markers); }
		}

		public IList<Polyline> Polylines
		{
			get { lock (_polylines) return new List<Polyline>(_polylines); }
		}

		public void MoveCamera(ICameraUpdate update)
		{
			CameraPosition = update.GetCameraPosition(this);
		}

		/// <summary>
		/// Jumps at once just as MoveCamera does, where the real method animates the camera over
		/// time.
		/// </summary>
		public void EaseCamera(ICameraUpdate update)
		{
			CameraPosition = update.GetCameraPosition(this);
		}

		public Marker AddMarker(MarkerOptions options)
		{
			lock (_markers)
			{
				var marker = new Marker(_nextMarkerId++, options);
				_markers.Add(marker);
				return marker;
			}
		}

		public void RemoveMarker(Marker marker)
		{
			lock (_markers)
				_markers.Remove(marker);
		}

		public void SelectMarker(Marker marker)
		{
			lock (_markers)
				foreach (var other in _markers)
					other.IsInfoWindowShown = false;
			marker.IsInfoWindowShown = true;
		}

		public void DeselectMarker(Marker marker)
		{
			marker.IsInfoWindowShown = false;
		}

		public Polyline AddPolyline(PolylineOptions options)
		{
			lock (_polylines)
				_polylines.Add(options.Polyline);
			return options.Polyline;
		}

		public void RemovePolyline(Polyline polyline)
		{
			lock (_polylines)
				_polylines.Remove(polyline);
		}

		public void PerformInfoWindowClick(Marker marker)
		{
			InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(true, marker));
		}

		public class InfoWindowClickEventArgs : EventArgs
		{
			public InfoWindowClickEventArgs(bool handled, Marker p0)
			{
				Handled = handled;
				P0 = p0;
			}

			public bool Handled { get; set; }
			public Marker P0 { get; }
		}
	}
}
