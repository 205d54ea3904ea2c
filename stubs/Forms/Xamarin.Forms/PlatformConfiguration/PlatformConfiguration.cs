// Stand-in for Xamarin.Forms.PlatformConfiguration (+ .iOSSpecific): platform-specific settings, kept as values on the element.
namespace Xamarin.Forms
{
	public interface IConfigPlatform { }

	public interface IConfigElement<out TElement> where TElement : Element
	{
		TElement Element { get; }
	}

	public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement> where TPlatform : IConfigPlatform where TElement : Element
	{
	}

	internal class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement> where TPlatform : IConfigPlatform where TElement : Element
	{
		public PlatformElementConfiguration(TElement element)
		{
			Element = element;
		}

		public TElement Element { get; private set; }
	}
}

namespace Xamarin.Forms.PlatformConfiguration
{
	public sealed class iOS : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
	using FormsElement = global::Xamarin.Forms.Page;

	public static class Page
	{
		public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);

		public static void SetUseSafeArea(BindableObject element, bool value)
		{
			element.SetValue(UseSafeAreaProperty, value);
		}

		public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
		{
			SetUseSafeArea(config.Element, value);
			return config;
		}
	}
}
