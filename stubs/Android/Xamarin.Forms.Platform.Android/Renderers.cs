// Stand-in for Xamarin.Forms.Platform.Android: IVisualElementRenderer, ViewRenderer (its element, property changes
// passed on, its native control), LabelRenderer, ElementChangedEventArgs.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public interface IVisualElementRenderer : IDisposable
	{
		VisualElement Element { get; }

		void SetElement(VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
	{
		protected ViewRenderer(Context context) : base(context)
		{
		}

		protected ViewRenderer()
		{
		}

		public TView Element { get; private set; }

		public TNativeView Control { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;

		public void SetElement(VisualElement element)
		{
			var old = Element;
			if (old != null)
				old.PropertyChanged -= OnElementPropertyChanged;
			Element = (TView)element;
			if (Element != null)
				Element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
		}

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Element != null)
				Element.PropertyChanged -= OnElementPropertyChanged;
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Creates no TextView here, so Control stays null; Xamarin.Forms' LabelRenderer shows the text
	/// in a native TextView.
	/// </summary>
	public class LabelRenderer : ViewRenderer<Label, global::Android.Views.View>
	{
		public LabelRenderer(Context context) : base(context)
		{
		}
	}
}
