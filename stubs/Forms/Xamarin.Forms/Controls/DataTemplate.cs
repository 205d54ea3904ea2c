// Stand-in for Xamarin.Forms: DataTemplate (makes a view or cell per item) and DataTemplateSelector.
using System;

namespace Xamarin.Forms
{
	public class DataTemplate
	{
		readonly Func<object> _loadTemplate;

		internal DataTemplate()
		{
		}

		public DataTemplate(Func<object> loadTemplate)
		{
			_loadTemplate = loadTemplate;
		}

		public object CreateContent()
		{
			return _loadTemplate();
		}

		// The content for one item of a list: the template (or the one a selector picks) with the item as binding context.
		internal static object CreateFor(DataTemplate template, object item, BindableObject container)
		{
			var selector = template as DataTemplateSelector;
			if (selector != null)
				template = selector.SelectTemplate(item, container);
			var content = template.CreateContent();
			var bindable = content as BindableObject;
			if (bindable != null)
				bindable.BindingContext = item;
			return content;
		}
	}

	public abstract class DataTemplateSelector : DataTemplate
	{
		/// <summary>
		/// The result is not checked for being another selector, which Xamarin.Forms rejects with
		/// an exception.
		/// </summary>
		public DataTemplate SelectTemplate(object item, BindableObject container)
		{
			return OnSelectTemplate(item, container);
		}

		protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
	}
}
