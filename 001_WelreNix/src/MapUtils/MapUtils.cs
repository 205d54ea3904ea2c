/*
 * Checks a point against a MapSpan, edges included: a centre latitude of 60 with 2 degrees accepts
 * 59 to 61. A null span gives false.
 */
using System;
using Xamarin.Forms.Maps;

namespace WelreNix.MapUtils
{
    public static class MapUtils
    {
        public static bool MapSpanContatainsPoint(MapSpan span, double lat, double lon)
        {
            if (span == null)
                return false;

            var halfLat = span.LatitudeDegrees / 2;
            var halfLon = span.LongitudeDegrees / 2;

            return Math.Abs(lat - span.Center.Latitude) <= halfLat && Math.Abs(lon - span.Center.Longitude) <= halfLon;
        }
    }
}
