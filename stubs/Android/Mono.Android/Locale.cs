// Stand-in for Mono.Android: Java.Util.Locale (the device locale, taken from the current culture).
using System.Globalization;
using System.Linq;

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		readonly string _tag;

		Locale(string tag)
		{
			_tag = tag;
		}

		public static Locale Default
		{
			get
			{
				var name = CultureInfo.CurrentCulture.Name;
				return new Locale(name.Length == 0 ? "en-US" : name);
			}
		}

		public string ToLanguageTag()
		{
			return _tag;
		}

		// As Java writes it: language_COUNTRY, and a script as _#Script (sr-Latn-RS is sr_RS_#Latn).
		public override string ToString()
		{
			var parts = _tag.Split('-');
			var script = parts.Skip(1).FirstOrDefault(p => p.Length == 4);
			var country = parts.Skip(1).FirstOrDefault(p => p.Length != 4);
			return parts[0] + (country != null || script != null ? "_" + country : "") + (script != null ? "_#" + script : "");
		}
	}
}
