// Stand-in for Xamarin.Forms: VisualElement, IVisual/VisualMarker, Effect (visibility, enabled, colors, size requests, transforms, focus, navigation).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
	public interface IVisual { }

	public static class VisualMarker
	{
		class Marker : IVisual { }
		public static IVisual Default { get; } = new Marker();
		public static IVisual Material { get; } = new Marker();
		public static IVisual MatchParent { get; } = new Marker();
	}

	public class Effect
	{
		/// <summary>
		/// The name is ignored here and every call gives a new plain Effect, whereas Xamarin.Forms
		/// looks the name up among registered effects and gives a null effect when none is found.
		/// </summary>
		public static Effect Resolve(string name)
		{
			return new Effect();
		}
	}

	public class VisualElement : Element
	{
		public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
		public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
		public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty VisualProperty = BindableProperty.Create(nameof(Visual), typeof(IVisual), typeof(VisualElement), VisualMarker.Default);

		INavigation _navigation;

		public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
		public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
		public Color BackgroundColor { get { return (Color)GetValue(BackgroundColorProperty); } set { SetValue(BackgroundColorProperty, value); } }
		public double WidthRequest { get { return (double)GetValue(WidthRequestProperty); } set { SetValue(WidthRequestProperty, value); } }
		public double HeightRequest { get { return (double)GetValue(HeightRequestProperty); } set { SetValue(HeightRequestProperty, value); } }
		public double Scale { get { return (double)GetValue(ScaleProperty); } set { SetValue(ScaleProperty, value); } }
		public double TranslationX { get { return (double)GetValue(TranslationXProperty); } set { SetValue(TranslationXProperty, value); } }
		public double TranslationY { get { return (double)GetValue(TranslationYProperty); } set { SetValue(TranslationYProperty, value); } }
		public IVisual Visual { get { return (IVisual)GetValue(VisualProperty); } set { SetValue(VisualProperty, value); } }
		public IList<Effect> Effects { get; } = new List<Effect>();

		/// <summary>
		/// Width and Height echo the size requests here, so they start at -1; in Xamarin.Forms they
		/// hold the laid-out size.
		/// </summary>
		public double Width => WidthRequest;
		public double Height => HeightRequest;
		public Rectangle Bounds => new Rectangle(0, 0, Width, Height);

		public INavigation Navigation
		{
			get
			{
				if (_navigation != null)
					return _navigation;
				for (var element = Parent; element != null; element = element.Parent)
					if (element is VisualElement visual && visual._navigation != null)
						return visual._navigation;
				return null;
			}
			internal set { _navigation = value; }
		}

		/// <summary>
		/// This stub reports success whenever the element is enabled, while Xamarin.Forms returns
		/// false when no renderer handles the focus request.
		/// </summary>
		public bool Focus()
		{
			if (!IsEnabled)
				return false;
			OnFocusRequested();
			return true;
		}

		public void Unfocus()
		{
		}

		internal virtual void OnFocusRequested() { }

		public void BatchBegin() { }

		public void BatchCommit() { }
	}
}
