// Stand-in for Syncfusion.Licensing: SyncfusionLicenseProvider.RegisterLicense (no key is taken as valid).
namespace Syncfusion.Licensing
{
	public static class SyncfusionLicenseProvider
	{
		public static void RegisterLicense(string licenseKey)
		{
		}
	}
}
