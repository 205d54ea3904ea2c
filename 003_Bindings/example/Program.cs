/*
 * Console check of the Mapzen Android bindings. It first registers the generated type packages, as
 * the Android runtime does at start. It then prints which managed type each Java class name maps
 * to and creates the bound classes through their constructors. Finally it prints the DataLayerType
 * constants and the BuildConfig and ApiKeyConstants values.
 */
using System;
using System.Linq;
using Java.Interop;
using Mapzen;
using Mapzen.Core;
using Mapzen.Graphics;

namespace BindingsExample
{
	static class Program
	{
		static void Main ()
		{
			Console.WriteLine ("Register the packages (as the Android runtime does at start):");
			// Found by name through reflection on the assembly that holds DI; its static
			// RegisterPackages is invoked with no arguments.
			typeof (DI).Assembly.GetType ("Java.Interop.__TypeRegistrations").GetMethod ("RegisterPackages").Invoke (null, null);
			var javaClasses = new[] {
				"com/mapzen/android/BuildConfig",
				"com/mapzen/android/core/ApiKeyConstants",
				"com/mapzen/android/core/CommonModule",
				"com/mapzen/android/core/DI",
				"com/mapzen/android/graphics/DaggerDependencyInjector_LibraryComponent_PackageProxy",
				"com/mapzen/android/graphics/DataLayerType",
				"com/mapzen/android/graphics/GraphicsModule",
				"com/mapzen/android/graphics/MapFragment",
			};
			foreach (var javaClass in javaClasses)
				Console.WriteLine ("  " + javaClass + " -> " + (TypeManager.GetJavaToManagedType (javaClass)?.FullName ?? "(none)"));

			Console.WriteLine ("Create each bound class through its public constructor:");
			var created = new Java.Lang.Object[] {
				new BuildConfig (),
				new ApiKeyConstants (),
				new CommonModule (),
				new DI (),
				new GraphicsModule (),
				new DaggerDependencyInjector_LibraryComponent_PackageProxy (),
			};
			// ToString goes to the Java side, so each line shows the Java object's text rather
			// than the managed type name.
			foreach (var obj in created)
				Console.WriteLine ("  new " + obj.GetType ().FullName + " () -> Java object " + obj);

			Console.WriteLine ("DataLayerType constants:");
			var constants = new[] {
				Tuple.Create ("CurrentLocation", DataLayerType.CurrentLocation),
				Tuple.Create ("DroppedPin", DataLayerType.DroppedPin),
				Tuple.Create ("Marker", DataLayerType.Marker),
				Tuple.Create ("Polygon", DataLayerType.Polygon),
				Tuple.Create ("Polyline", DataLayerType.Polyline),
				Tuple.Create ("RouteEndPin", DataLayerType.RouteEndPin),
				Tuple.Create ("RouteLine", DataLayerType.RouteLine),
				Tuple.Create ("RoutePin", DataLayerType.RoutePin),
				Tuple.Create ("RouteStartPin", DataLayerType.RouteStartPin),
				Tuple.Create ("SearchResultPin", DataLayerType.SearchResultPin),
				Tuple.Create ("TransitRouteLine", DataLayerType.TransitRouteLine),
				Tuple.Create ("TransitRouteLineStationIcon", DataLayerType.TransitRouteLineStationIcon),
			};
			foreach (var constant in constants)
				Console.WriteLine ("  DataLayerType." + constant.Item1 + " -> " + constant.Item2);
			// Prints True only if both reads give one managed peer; the stub JNIEnv keeps one
			// handle per constant, and GetObject reuses the peer already registered for a handle.
			Console.WriteLine ("  DataLayerType.Marker read twice gives one object: " + ReferenceEquals (DataLayerType.Marker, DataLayerType.Marker));
			var values = DataLayerType.Values ();
			Console.WriteLine ("  DataLayerType.Values () -> " + string.Join (", ", values.Select (v => v.ToString ())));
			// SequenceEqual needs the same count and order, so Values () must list the constants
			// in the order of the array above to print True.
			Console.WriteLine ("  Values () holds the same objects as the constants: " + values.SequenceEqual (constants.Select (c => c.Item2)));

			Console.WriteLine ("BuildConfig constants:");
			Console.WriteLine ("  ApplicationId = " + BuildConfig.ApplicationId);
			Console.WriteLine ("  BuildType = " + BuildConfig.BuildType);
			Console.WriteLine ("  Debug = " + BuildConfig.Debug);
			// Quoted so an empty or space-padded flavor stays visible.
			Console.WriteLine ("  Flavor = \"" + BuildConfig.Flavor + "\"");
			Console.WriteLine ("  VersionCode = " + BuildConfig.VersionCode);
			Console.WriteLine ("  VersionName = " + BuildConfig.VersionName);
			Console.WriteLine ("ApiKeyConstants constants:");
			Console.WriteLine ("  ApiKey = " + ApiKeyConstants.ApiKey);
			Console.WriteLine ("  ApiKeyResName = " + ApiKeyConstants.ApiKeyResName);
			Console.WriteLine ("  ApiKeyResType = " + ApiKeyConstants.ApiKeyResType);
		}
	}
}
