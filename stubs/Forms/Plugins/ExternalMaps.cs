// Stand-in for Plugin.ExternalMaps: CrossExternalMaps.Current.NavigateTo records the place the maps app would open.
using System.Globalization;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;
using Xamarin.Forms;

namespace Plugin.ExternalMaps.Abstractions
{
	public enum NavigationType { Default }

	public interface IExternalMaps
	{
		Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default);
	}
}

namespace Plugin.ExternalMaps
{
	public static class CrossExternalMaps
	{
		public static IExternalMaps Current { get; } = new ExternalMapsImplementation();
	}

	public class ExternalMapsImplementation : IExternalMaps
	{
		public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
		{
			// No maps app is opened and navigationType is ignored, while the real plugin launches
			// the platform maps app.
			StubHost.Record(string.Format(CultureInfo.InvariantCulture, "external map: {0} ({1}, {2})", name, latitude, longitude));
			return Task.FromResult(true);
		}
	}
}
