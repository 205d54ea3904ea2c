// Stand-in for Microsoft.AppCenter.Crashes: TrackError records the error and prints it to standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
		public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
		{
			var text = properties == null ? "" : " (" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + ")";
			StubHost.Record("crash: " + exception.GetType().Name + ": " + exception.Message + text);
			Console.Error.WriteLine("Crashes.TrackError" + text + ": " + exception);
		}
	}
}
