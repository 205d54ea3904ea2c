// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init (platform "Android", renderers registered) and SetFlags,
// FormsMaterial.Init, ExportRendererAttribute.
using System;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static void Init(Context activity, Bundle bundle)
		{
			Device.RuntimePlatform = Device.Android;
			Platform.Android.Platform.RegisterRenderers(activity);
		}

		/// <summary>
		/// Flags are dropped here; Xamarin.Forms keeps them to turn on experimental features.
		/// </summary>
		public static void SetFlags(params string[] flags)
		{
		}
	}

	public static class FormsMaterial
	{
		public static void Init(Context context, Bundle state)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : Attribute
	{
		public ExportRendererAttribute(Type handler, Type target)
		{
			HandlerType = handler;
			TargetType = target;
		}

		public Type HandlerType { get; }
		public Type TargetType { get; }
	}
}
