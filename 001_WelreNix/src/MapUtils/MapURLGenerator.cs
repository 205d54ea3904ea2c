/*
 * Builds an OpenStreetMap link with a marker at the point, centred at that zoom; the invariant
 * culture writes 60.17, never 60,17.
 */
using System.Globalization;

namespace WelreNix.MapUtils
{
    public static class MapURLGenerator
    {
        public static string GeneratePinOSMURL(double lat, double lon, int zoom)
        {
            var latString = lat.ToString(CultureInfo.InvariantCulture);
            var lonString = lon.ToString(CultureInfo.InvariantCulture);
            return $"https://www.openstreetmap.org/?mlat={latString}&mlon={lonString}#map={zoom}/{latString}/{lonString}";
        }
    }
}
