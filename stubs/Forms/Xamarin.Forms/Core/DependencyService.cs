// Stand-in for Xamarin.Forms: DependencyService and DependencyAttribute (registrations and the [assembly: Dependency] attributes of the loaded assemblies).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class DependencyAttribute : Attribute
	{
		public DependencyAttribute(Type implementorType)
		{
			Implementor = implementorType;
		}

		internal Type Implementor { get; private set; }
	}

	public enum DependencyFetchTarget { GlobalInstance, NewInstance }

	public static class DependencyService
	{
		static readonly List<Type> Implementors = new List<Type>();
		static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();
		static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

		public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
		{
			lock (Implementors)
			{
				object instance;
				if (fetchTarget == DependencyFetchTarget.GlobalInstance && Instances.TryGetValue(typeof(T), out instance))
					return (T)instance;
				var implementor = Find(typeof(T));
				if (implementor == null)
				{
					Scan();
					implementor = Find(typeof(T));
				}
				if (implementor == null)
					return null;
				instance = Activator.CreateInstance(implementor);
				if (fetchTarget == DependencyFetchTarget.GlobalInstance)
					Instances[typeof(T)] = instance;
				return (T)instance;
			}
		}

		/// <summary>
		/// Newer registrations go first, duplicates included, so they win over older ones and over
		/// [assembly: Dependency] types. Xamarin.Forms appends each type once, so the earliest
		/// match wins.
		/// </summary>
		public static void Register<T>() where T : class
		{
			lock (Implementors)
				Implementors.Insert(0, typeof(T));
		}

		static Type Find(Type service) => Implementors.FirstOrDefault(service.IsAssignableFrom);

		static void Scan()
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!Scanned.Add(assembly))
					continue;
				foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>())
					Implementors.Add(attribute.Implementor);
			}
		}
	}
}
