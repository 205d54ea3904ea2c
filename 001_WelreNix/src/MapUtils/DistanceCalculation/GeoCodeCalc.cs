/*
 * Computes the great-circle distance between two points given in degrees, using the haversine
 * formula, in miles or, for any other measurement value, kilometres.
 */
using System;

namespace WelreNix.MapUtils.DistanceCalculation
{
    public enum GeoCodeCalcMeasurement
    {
        Miles,
        Kilometers
    }

    public static class GeoCodeCalc
    {
        const double EarthRadiusInMiles = 3958.8;
        const double EarthRadiusInKilometers = 6371.0;

        public static double CalcDistance(double lat1, double lon1, double lat2, double lon2, GeoCodeCalcMeasurement measurement)
        {
            var radius = measurement == GeoCodeCalcMeasurement.Miles ? EarthRadiusInMiles : EarthRadiusInKilometers;

            var dLat = ToRadian(lat2 - lat1);
            var dLon = ToRadian(lon2 - lon1);
            var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) * Math.Pow(Math.Sin(dLon / 2), 2);

            // Math.Min(1, …) keeps rounding from pushing the Asin argument past 1, which would
            // give NaN; e.g. (0,0) to (0,1) gives a≈7.62e-5 and about 111.19 km.
            return radius * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        static double ToRadian(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
