/*
 * Provides colour extension helpers and the app palette as static fields.
 */
using Xamarin.Forms;

namespace WelreNix.Style
{
    public static class WELNOLIOColors
    {
        /// <summary>
        /// The argument replaces the alpha channel, so 1 is opaque. For example, White with 0.9
        /// becomes (1, 1, 1, 0.9).
        /// </summary>
        public static Color ColorWithTrancparency(this Color color, double transparency)
        {
            return new Color(color.R, color.G, color.B, transparency);
        }

        /// <summary>
        /// Each channel c becomes 1 - c, so 0.25 turns into 0.75. The source alpha is not carried
        /// over, and the result uses the constructor's default alpha.
        /// </summary>
        public static Color Inverse(this Color color)
        {
            return new Color(1 - color.R, 1 - color.G, 1 - color.B);
        }

        /// <summary>
        /// Each channel is multiplied by the factor, so 0.5 turns (1, 0.6, 0) into (0.5, 0.3, 0).
        /// Alpha is dropped as in Inverse.
        /// </summary>
        public static Color Shade(this Color color, double factor)
        {
            return new Color(color.R * factor, color.G * factor, color.B * factor);
        }

        public static Color LightOrange = Color.FromHex("ffc600");
        public static Color Orange = Color.FromHex("ff9c00");
        public static Color DarkOrange = Color.FromHex("ff7200");
      
        public static Color IgnitionOnColor= Color.FromHex("0D6F1A");
        public static Color IgnitionOffColor = Color.FromHex("0C6ED1");
        public static Color NoIgnitionColor = Color.FromRgb((double)232 / 255, (double)232 / 255, (double)232 / 255);
        public static Color ProblemColor = Color.Red;
        public static Color StatusOKColor = Color.FromHex("0D6F1A");

        public static Color LightGrey =  Color.FromRgb((double)232 / 255, (double)232 / 255, (double)232 / 255);
        public static Color DarkGrey = Color.FromRgb((double)59 / 255, (double)59 / 255, (double)59 / 255);
        public static Color BackgroundGrey = Color.FromHex("FAFAFA");
        /// <summary>
        /// This field is built with the extension method above when the static fields are first
        /// initialised.
        /// </summary>
        public static Color HighlightGrey = ColorWithTrancparency(Color.FromHex("E1E1E1"), 0.9);
    }
}
