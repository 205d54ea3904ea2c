// Stand-in for Xamarin.Forms.Maps: Position, Distance, MapSpan (spherical earth, as the library computes them).
using System;

namespace Xamarin.Forms.Maps
{
	public struct Position
	{
		/// <summary>
		/// Longitude is stored without clamping here, whereas Xamarin.Forms.Maps clamps it to -180
		/// through 180, as it clamps latitude to -90 through 90.
		/// </summary>
		public Position(double latitude, double longitude)
		{
			Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public struct Distance
	{
		public Distance(double meters)
		{
			Meters = meters;
		}

		public double Meters { get; }
		public double Kilometers => Meters / 1000.0;

		public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000.0);
		public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
	}

	public sealed class MapSpan
	{
		const double EarthCircumferenceKm = 6371.0 * 2 * Math.PI;
		const double MinimumRangeDegrees = 0.001 / EarthCircumferenceKm * 360;

		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, MinimumRangeDegrees), 90.0);
			LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, MinimumRangeDegrees), 180.0);
		}

		public Position Center { get; }
		public double LatitudeDegrees { get; }
		public double LongitudeDegrees { get; }

		public Distance Radius
		{
			get
			{
				var latitudeKm = EarthCircumferenceKm * LatitudeDegrees / 360;
				var longitudeKm = LatitudeCircumferenceKm(Center) * LongitudeDegrees / 360;
				return new Distance(1000 * Math.Min(latitudeKm, longitudeKm) / 2);
			}
		}

		public static MapSpan FromCenterAndRadius(Position center, Distance radius)
		{
			return new MapSpan(center, 2 * radius.Kilometers / EarthCircumferenceKm * 360, 2 * radius.Kilometers / LatitudeCircumferenceKm(center) * 360);
		}

		static double LatitudeCircumferenceKm(Position position)
		{
			return EarthCircumferenceKm * Math.Cos(position.Latitude * Math.PI / 180.0);
		}
	}
}
