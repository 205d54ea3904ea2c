// Stand-in for Mapbox Android SDK: Com.Mapbox.Mapboxsdk.Geometry (LatLng, LatLngBounds and its builder, VisibleRegion).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Com.Mapbox.Mapboxsdk.Geometry
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.#####}, {1:0.#####}", Latitude, Longitude);
		}
	}

	public class LatLngBounds : Java.Lang.Object
	{
		internal LatLngBounds(double north, double east, double south, double west)
		{
			LatNorth = north;
			LonEast = east;
			LatSouth = south;
			LonWest = west;
		}

		public double LatNorth { get; }
		public double LonEast { get; }
		public double LatSouth { get; }
		public double LonWest { get; }

		public LatLng Center => new LatLng((LatNorth + LatSouth) / 2, (LonEast + LonWest) / 2);

		public bool Contains(LatLng point)
		{
			return point.Latitude <= LatNorth && point.Latitude >= LatSouth && point.Longitude <= LonEast && point.Longitude >= LonWest;
		}

		public class Builder : Java.Lang.Object
		{
			readonly List<LatLng> _points = new List<LatLng>();

			public Builder Includes(IList<LatLng> latLngs)
			{
				_points.AddRange(latLngs);
				return this;
			}

			/// <summary>
			/// Accepts a single point and throws only on none, whereas the real builder refuses
			/// fewer than two points.
			/// </summary>
			public LatLngBounds Build()
			{
				return new LatLngBounds(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude), _points.Min(p => p.Latitude), _points.Min(p => p.Longitude));
			}
		}
	}

	public class VisibleRegion : Java.Lang.Object
	{
		internal VisibleRegion(LatLngBounds bounds)
		{
			LatLngBounds = bounds;
		}

		public LatLngBounds LatLngBounds { get; }
	}
}
