/*
 * Checks the generated Java bindings for the mapping library. Its type registrations must resolve
 * bound Java class names and leave unbound ones unresolved. Its constructors must create separate
 * Java objects, and each handle must map back to the same wrapper. DataLayerType constants must be
 * shared instances that Values lists in declared order, and the generated constant classes must
 * hold their values.
 */
using System;
using System.Linq;
using Android.Runtime;
using Java.Interop;
using Mapzen;
using Mapzen.Core;
using Mapzen.Graphics;
using Xunit;

namespace WelreNix.Tests
{
	public class BindingsTests
	{
		[Fact]
		public void RegisteredPackagesMapBoundJavaClassesOnly ()
		{
			// The registration method is found and called by reflection, so the TypeManager
			// lookups below see the package mappings.
			typeof (DI).Assembly.GetType ("Java.Interop.__TypeRegistrations").GetMethod ("RegisterPackages").Invoke (null, null);

			Assert.Equal (typeof (DI), TypeManager.GetJavaToManagedType ("com/mapzen/android/core/DI"));
			Assert.Equal (typeof (DataLayerType), TypeManager.GetJavaToManagedType ("com/mapzen/android/graphics/DataLayerType"));
			// A Java class with no binding resolves to null, not to some base type.
			Assert.Null (TypeManager.GetJavaToManagedType ("com/mapzen/android/graphics/MapFragment"));
		}

		[Fact]
		public void PublicConstructorsCreateJavaObjectsOfTheBoundClass ()
		{
			var first = new DI ();
			var second = new DI ();

			Assert.StartsWith ("com.mapzen.android.core.DI@", first.ToString ());
			Assert.NotEqual (first.Handle, second.Handle);
			// DoNotTransfer leaves the handle's ownership with the existing wrapper, and the
			// lookup must return that same instance.
			Assert.Same (first, Java.Lang.Object.GetObject<DI> (first.Handle, JniHandleOwnership.DoNotTransfer));
			Assert.StartsWith ("com.mapzen.android.graphics.GraphicsModule@", new GraphicsModule ().ToString ());
			Assert.StartsWith ("com.mapzen.android.core.CommonModule@", new CommonModule ().ToString ());
		}

		[Fact]
		public void DataLayerTypeConstantsAreOneObjectEachAndValuesListsThemInOrder ()
		{
			var values = DataLayerType.Values ();

			Assert.Equal (new[] { "CURRENT_LOCATION", "DROPPED_PIN", "MARKER", "POLYGON", "POLYLINE", "ROUTE_END_PIN", "ROUTE_LINE", "ROUTE_PIN", "ROUTE_START_PIN", "SEARCH_RESULT_PIN", "TRANSIT_ROUTE_LINE", "TRANSIT_ROUTE_LINE_STATION_ICON" }, values.Select (v => v.ToString ()));
			Assert.Same (DataLayerType.Marker, DataLayerType.Marker);
			// Values returns the constant instances themselves, so the third entry is the very
			// same Marker object.
			Assert.Same (DataLayerType.Marker, values [2]);
			Assert.Same (DataLayerType.TransitRouteLineStationIcon, values [11]);
		}

		[Fact]
		public void BuildConfigAndApiKeyConstantsHoldTheirValues ()
		{
			Assert.Equal ("com.mapzen.android", BuildConfig.ApplicationId);
			Assert.Equal ("release", BuildConfig.BuildType);
			Assert.False (BuildConfig.Debug);
			Assert.Equal ("", BuildConfig.Flavor);
			Assert.Equal (1, BuildConfig.VersionCode);
			Assert.Equal ("1.0", BuildConfig.VersionName);
			Assert.Equal ("api_key", ApiKeyConstants.ApiKey);
			Assert.Equal ("api_key", ApiKeyConstants.ApiKeyResName);
			Assert.Equal ("string", ApiKeyConstants.ApiKeyResType);
		}
	}
}
