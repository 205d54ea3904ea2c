// Stand-in for Mono.Android (JNI layer): Java.Interop.TypeManager (maps Java class names to managed types).
using System;
using System.Collections.Generic;

namespace Java.Interop
{
	public static partial class TypeManager
	{
		static readonly Dictionary<string, List<Converter<string, Type>>> packageLookups = new Dictionary<string, List<Converter<string, Type>>> ();

		public static void RegisterPackages (string[] packages, Converter<string, Type>[] lookups)
		{
			lock (packageLookups) {
				for (int i = 0; i < packages.Length; i++) {
					if (!packageLookups.TryGetValue (packages [i], out var list))
						packageLookups [packages [i]] = list = new List<Converter<string, Type>> ();
					list.Add (lookups [i]);
				}
			}
		}

		/// <summary>
		/// Scans every mapping, so order is free; Mono.Android binary-searches a sorted array.
		/// </summary>
		public static string LookupTypeMapping (string[] mappings, string javaType)
		{
			foreach (var mapping in mappings)
				if (mapping.Length > javaType.Length && mapping [javaType.Length] == ':' && mapping.StartsWith (javaType, StringComparison.Ordinal))
					return mapping.Substring (javaType.Length + 1);
			return null;
		}

		public static Type GetJavaToManagedType (string className)
		{
			int slash = className.LastIndexOf ('/');
			Converter<string, Type>[] lookups;
			lock (packageLookups) {
				if (slash < 0 || !packageLookups.TryGetValue (className.Substring (0, slash), out var list))
					return null;
				lookups = list.ToArray ();
			}
			foreach (var lookup in lookups) {
				var type = lookup (className);
				if (type != null)
					return type;
			}
			return null;
		}
	}
}
