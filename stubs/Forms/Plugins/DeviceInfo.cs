// Stand-in for Plugin.DeviceInfo: only its namespace is named (a using line in UnitAdministrationPage); no member is called.
namespace Plugin.DeviceInfo
{
	/// <summary>
	/// CrossDeviceInfo has no Current member in this stub, unlike the plugin's
	/// CrossDeviceInfo.Current.
	/// </summary>
	public static class CrossDeviceInfo { }
}
