using WelreNix.DependencyServices;
using System.Globalization;
using Xamarin.Forms;

[assembly: Dependency(typeof(WelreNix.Droid.Localize))]
namespace WelreNix.Droid
{
	/// <summary>
	/// Localize.
	/// </summary>
	public class Localize : ILocalize
	{
		/// <summary>
		/// Gets the current culture info.
		/// </summary>
		/// <returns>The current culture info.</returns>
		public CultureInfo GetCurrentCultureInfo()
		{
			var androidLocale = Java.Util.Locale.Default;
			// The hyphenated language tag is the form CultureInfo parses. A tag that .NET does not
			// know makes the constructor below throw.
			var netLanguage = androidLocale.ToLanguageTag();  // pt-BR, sr-Latn-RS (ToString gives sr_RS_#Latn)
			var ci = new CultureInfo(netLanguage);

			return ci;
		}
    }
}
