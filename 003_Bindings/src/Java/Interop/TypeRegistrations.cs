/*
 * Lets the Android runtime map Java class names in five Java packages to the managed binding types
 * that wrap them. RegisterPackages gives TypeManager an array of package paths and an array of
 * lookup delegates, and the two are paired by position. Each delegate builds its package's mapping
 * table on its first call, keeps it in a static field, and passes it with the requested class name
 * to Lookup. Lookup asks TypeManager for the managed type name and loads that type with
 * Type.GetType, returning null when the class has no entry.
 */
using Android.Runtime;
using System;

namespace Java.Interop
{
	class __TypeRegistrations
	{
		/// <summary>
		/// Mapping table for one package, null until its lookup delegate first runs; each entry
		/// joins a Java class path and a managed type name with a colon.
		/// </summary>
		static string[] package_com_mapzen_android_mappings;
		static string[] package_com_mapzen_android_core_mappings;
		static string[] package_com_mapzen_android_graphics_mappings;
		static string[] package_com_mapzen_android_graphics_model_mappings;
		static string[] package_com_mapzen_android_routing_mappings;

		public static void RegisterPackages ()
		{
			// The two arrays are matched by index, so the third path is served by the third
			// delegate; adding a package means adding to both arrays at the same position.
			TypeManager.RegisterPackages (
					new[] {
						"com/mapzen/android",
						"com/mapzen/android/core",
						"com/mapzen/android/graphics",
						"com/mapzen/android/graphics/model",
						"com/mapzen/android/routing",
					},
					new Converter<string, Type> [] {
						lookup_com_mapzen_android_package,
						lookup_com_mapzen_android_core_package,
						lookup_com_mapzen_android_graphics_package,
						lookup_com_mapzen_android_graphics_model_package,
						lookup_com_mapzen_android_routing_package,
					});
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			// A null result means the table has no entry for this Java class, and Lookup returns
			// null without trying to load anything.
			string managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType == null)
				return null;
			// Type.GetType returns null if the managed name cannot be resolved, so callers can
			// still get null here.
			return Type.GetType (managedType);
		}

		static Type lookup_com_mapzen_android_package (string klass)
		{
			// Lazy initialisation: the array is allocated once, on the first lookup for this
			// package, and reused on later calls.
			if (package_com_mapzen_android_mappings == null) {
				package_com_mapzen_android_mappings = new string[] {
					"com/mapzen/android/BuildConfig:Mapzen.BuildConfig",
				};
			}

			return Lookup (package_com_mapzen_android_mappings, klass);
		}

		static Type lookup_com_mapzen_android_core_package (string klass)
		{
			if (package_com_mapzen_android_core_mappings == null) {
				package_com_mapzen_android_core_mappings = new string[] {
					"com/mapzen/android/core/ApiKeyConstants:Mapzen.Core.ApiKeyConstants",
					"com/mapzen/android/core/CommonModule:Mapzen.Core.CommonModule",
					"com/mapzen/android/core/DI:Mapzen.Core.DI",
				};
			}

			return Lookup (package_com_mapzen_android_core_mappings, klass);
		}

		static Type lookup_com_mapzen_android_graphics_package (string klass)
		{
			if (package_com_mapzen_android_graphics_mappings == null) {
				package_com_mapzen_android_graphics_mappings = new string[] {
					"com/mapzen/android/graphics/DaggerDependencyInjector_LibraryComponent_PackageProxy:Mapzen.Graphics.DaggerDependencyInjector_LibraryComponent_PackageProxy",
					"com/mapzen/android/graphics/DataLayerType:Mapzen.Graphics.DataLayerType",
					"com/mapzen/android/graphics/GraphicsModule:Mapzen.Graphics.GraphicsModule",
					"com/mapzen/android/graphics/MapFragment:Mapzen.Graphics.MapFragment",
				};
			}

			return Lookup (package_com_mapzen_android_graphics_mappings, klass);
		}

		static Type lookup_com_mapzen_android_graphics_model_package (string klass)
		{
			if (package_com_mapzen_android_graphics_model_mappings == null) {
				package_com_mapzen_android_graphics_model_mappings = new string[] {
					"com/mapzen/android/graphics/model/BubbleWrapStyle:Mapzen.Graphics.Model.BubbleWrapStyle",
					"com/mapzen/android/graphics/model/CameraType:Mapzen.Graphics.Model.CameraType",
					"com/mapzen/android/graphics/model/CinnabarStyle:Mapzen.Graphics.Model.CinnabarStyle",
					"com/mapzen/android/graphics/model/EaseType:Mapzen.Graphics.Model.EaseType",
					"com/mapzen/android/graphics/model/MapStyle:Mapzen.Graphics.Model.MapStyle",
					"com/mapzen/android/graphics/model/Polygon:Mapzen.Graphics.Model.Polygon",
					"com/mapzen/android/graphics/model/Polyline:Mapzen.Graphics.Model.Polyline",
					"com/mapzen/android/graphics/model/RefillStyle:Mapzen.Graphics.Model.RefillStyle",
					"com/mapzen/android/graphics/model/TronStyle:Mapzen.Graphics.Model.TronStyle",
					"com/mapzen/android/graphics/model/WalkaboutStyle:Mapzen.Graphics.Model.WalkaboutStyle",
					"com/mapzen/android/graphics/model/ZincStyle:Mapzen.Graphics.Model.ZincStyle",
				};
			}

			return Lookup (package_com_mapzen_android_graphics_model_mappings, klass);
		}

		static Type lookup_com_mapzen_android_routing_package (string klass)
		{
			if (package_com_mapzen_android_routing_mappings == null) {
				package_com_mapzen_android_routing_mappings = new string[] {
					"com/mapzen/android/routing/Converter:Mapzen.Routing.Converter",
					"com/mapzen/android/routing/MapzenDistanceFormatter:Mapzen.Routing.MapzenDistanceFormatter",
				};
			}

			return Lookup (package_com_mapzen_android_routing_mappings, klass);
		}
	}
}
