// Stand-in for Mapbox Android SDK: Com.Mapbox.Mapboxsdk.Camera (CameraPosition and its builder, CameraUpdateFactory);
// a value the builder leaves unset keeps the map's current one; bounds with their padding fit a view 1000 px wide.
using System;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Maps;

namespace Com.Mapbox.Mapboxsdk.Camera
{
	public sealed class CameraPosition : Java.Lang.Object
	{
		internal CameraPosition(LatLng target, double zoom)
		{
			Target = target;
			Zoom = zoom;
		}

		public LatLng Target { get; }
		public double Zoom { get; }

		public class Builder : Java.Lang.Object
		{
			LatLng _target;
			double _zoom = -1;

			public Builder Target(LatLng target)
			{
				_target = target;
				return this;
			}

			public Builder Zoom(double zoom)
			{
				_zoom = zoom;
				return this;
			}

			public CameraPosition Build()
			{
				return new CameraPosition(_target, _zoom);
			}
		}
	}

	public interface ICameraUpdate
	{
		CameraPosition GetCameraPosition(MapboxMap mapboxMap);
	}

	public static class CameraUpdateFactory
	{
		sealed class CameraUpdate : ICameraUpdate
		{
			readonly Func<CameraPosition, CameraPosition> _move;

			public CameraUpdate(Func<CameraPosition, CameraPosition> move)
			{
				_move = move;
			}

			public CameraPosition GetCameraPosition(MapboxMap mapboxMap)
			{
				return _move(mapboxMap.CameraPosition);
			}
		}

		public static ICameraUpdate NewCameraPosition(CameraPosition cameraPosition)
		{
			return new CameraUpdate(current => new CameraPosition(cameraPosition.Target ?? current.Target, cameraPosition.Zoom < 0 ? current.Zoom : cameraPosition.Zoom));
		}

		public static ICameraUpdate NewLatLng(LatLng latLng)
		{
			return new CameraUpdate(current => new CameraPosition(latLng, current.Zoom));
		}

		public static ICameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
		{
			return new CameraUpdate(current =>
			{
				// Unlike the real SDK, which fits the bounds to the view's actual size, this uses
				// a fixed width: 10 degrees with padding 50 gives span 11 and zoom log2(360/11) ≈
				// 5.03.
				var span = Math.Max(bounds.LatNorth - bounds.LatSouth, bounds.LonEast - bounds.LonWest) * (1 + 2 * padding / 1000.0);
				return new CameraPosition(bounds.Center, span <= 0 ? current.Zoom : Math.Clamp(Math.Log2(360 / span), 0, 20));
			});
		}
	}
}
