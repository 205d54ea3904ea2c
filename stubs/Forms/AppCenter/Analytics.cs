// Stand-in for Microsoft.AppCenter.Analytics: TrackEvent records the event and its properties.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			var text = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
			StubHost.Record("analytics: " + name + text);
		}
	}
}
