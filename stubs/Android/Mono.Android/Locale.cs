// Stand-in for Mono.Android: Java.Util.Locale (the device locale, taken from the current culture).
using System.Globalization;

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		readonly string _name;

		Locale(string name)
		{
			_name = name;
		}

		public static Locale Default
		{
			get
			{
				var name = CultureInfo.CurrentCulture.Name;
				return new Locale(name.Length == 0 ? "en_US" : name.Replace("-", "_"));
			}
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
