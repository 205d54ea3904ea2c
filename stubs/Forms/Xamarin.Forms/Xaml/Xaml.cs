// Stand-in for Xamarin.Forms.Xaml: IMarkupExtension; and Xamarin.Forms.ContentPropertyAttribute (where the library keeps it).
using System;

namespace Xamarin.Forms.Xaml
{
	public interface IMarkupExtension
	{
		object ProvideValue(IServiceProvider serviceProvider);
	}
}

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public ContentPropertyAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
