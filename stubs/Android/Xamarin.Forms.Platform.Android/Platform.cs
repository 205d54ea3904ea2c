// Stand-in for Xamarin.Forms.Platform.Android: Platform, which creates the renderer exported for each view of a shown
// page and for each view added to it later (OnElementChanged, then attached to the window), keeps it while the page stays in the navigation stack and disposes
// it when the page goes. GetRenderer is the host's way in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class Platform
	{
		static readonly Dictionary<Type, Type> renderers = new Dictionary<Type, Type>();
		static readonly Dictionary<VisualElement, IVisualElementRenderer> shown = new Dictionary<VisualElement, IVisualElementRenderer>();
		static Context context;
		static Application application;

		public static IVisualElementRenderer GetRenderer(VisualElement element)
		{
			lock (shown)
				return shown.TryGetValue(element, out var renderer) ? renderer : null;
		}

		internal static void RegisterRenderers(Context activity)
		{
			context = activity;
			var assemblies = AppDomain.CurrentDomain.GetAssemblies().Append(activity.GetType().Assembly).Distinct();
			lock (renderers)
				foreach (var assembly in assemblies)
					foreach (var export in assembly.GetCustomAttributes<ExportRendererAttribute>())
						renderers[export.HandlerType] = export.TargetType;
		}

		internal static void SetApplication(Application app)
		{
			if (application != null)
			{
				application.PageAppearing -= OnPageAppearing;
				application.PageDisappearing -= OnPageDisappearing;
			}
			List<VisualElement> old;
			lock (shown)
				old = shown.Keys.ToList();
			foreach (var element in old)
				Remove(element);
			application = app;
			app.PageAppearing += OnPageAppearing;
			app.PageDisappearing += OnPageDisappearing;
		}

		static void OnPageAppearing(object sender, Page page)
		{
			RemoveGone();
			page.DescendantAdded -= OnDescendantAdded;
			page.DescendantAdded += OnDescendantAdded;
			Show(page);
		}

		static void OnDescendantAdded(object sender, ElementEventArgs e)
		{
			if (InStack(e.Element))
				Show(e.Element);
		}

		static void Show(Element root)
		{
			foreach (var element in ElementsOf(root).ToList())
			{
				lock (shown)
					if (shown.ContainsKey(element))
						continue;
				var renderer = CreateRenderer(element);
				if (renderer == null)
					continue;
				lock (shown)
					shown[element] = renderer;
				renderer.SetElement(element);
				((global::Android.Views.View)renderer).DispatchAttachedToWindow();
			}
		}

		static void OnPageDisappearing(object sender, Page page)
		{
			RemoveGone();
		}

		static void RemoveGone()
		{
			List<VisualElement> gone;
			lock (shown)
				gone = shown.Keys.Where(element => !InStack(element)).ToList();
			foreach (var element in gone)
				Remove(element);
		}

		static bool InStack(Element element)
		{
			for (; element != null; element = element.Parent)
			{
				if (element is Application)
					return true;
				if (element is Page && element.Parent is NavigationPage && !((NavigationPage)element.Parent).Navigation.NavigationStack.Contains(element))
					return false;
			}
			return false;
		}

		static void Remove(VisualElement element)
		{
			IVisualElementRenderer renderer;
			lock (shown)
				if (!shown.Remove(element, out renderer))
					return;
			((global::Android.Views.View)renderer).DispatchDetachedFromWindow();
			renderer.Dispose();
		}

		static IEnumerable<VisualElement> ElementsOf(Element element)
		{
			if (element is VisualElement visual)
				yield return visual;
			foreach (var child in element.LogicalChildren)
				if (child != null && !(child is Page))
					foreach (var descendant in ElementsOf(child))
						yield return descendant;
		}

		static IVisualElementRenderer CreateRenderer(VisualElement element)
		{
			Type rendererType = null;
			lock (renderers)
				for (var type = element.GetType(); type != null && rendererType == null; type = type.BaseType)
					renderers.TryGetValue(type, out rendererType);
			// With no exported renderer anywhere up the type's base chain, the element gets none
			// here; Xamarin.Forms falls back to a default renderer.
			if (rendererType == null)
				return null;
			if (rendererType.GetConstructor(new[] { typeof(Context) }) != null)
				return (IVisualElementRenderer)Activator.CreateInstance(rendererType, context);
			return (IVisualElementRenderer)Activator.CreateInstance(rendererType, true);
		}
	}
}
