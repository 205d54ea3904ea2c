// Stand-in for Xamarin.Forms: View, LayoutOptions, LayoutAlignment, ViewExtensions animations (finish at once with the final value), Easing.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public enum LayoutAlignment { Start, Center, End, Fill }

	public struct LayoutOptions
	{
		public LayoutOptions(LayoutAlignment alignment, bool expands)
		{
			Alignment = alignment;
			Expands = expands;
		}

		public LayoutAlignment Alignment { get; set; }
		public bool Expands { get; set; }

		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
	}

	public class View : VisualElement
	{
		public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

		public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
		public LayoutOptions HorizontalOptions { get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); } set { SetValue(HorizontalOptionsProperty, value); } }
		public LayoutOptions VerticalOptions { get { return (LayoutOptions)GetValue(VerticalOptionsProperty); } set { SetValue(VerticalOptionsProperty, value); } }
		public IList<GestureRecognizer> GestureRecognizers { get; } = new List<GestureRecognizer>();
	}

	/// <summary>
	/// The instances in this stub carry no easing curve, unlike Xamarin.Forms, where each Easing
	/// maps animation progress through its curve.
	/// </summary>
	public class Easing
	{
		public static readonly Easing CubicIn = new Easing();
		public static readonly Easing CubicOut = new Easing();
	}

	public static class ViewExtensions
	{
		/// <summary>
		/// The scale is set at once and the length and easing arguments are ignored, unlike
		/// Xamarin.Forms, which animates over length milliseconds; the false result matches the
		/// library's result for an animation that ran to its end.
		/// </summary>
		public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
		{
			view.Scale = scale;
			return Task.FromResult(false);
		}

		/// <summary>
		/// Both translations take their final values at once, with length and easing ignored, while
		/// Xamarin.Forms animates them over time.
		/// </summary>
		public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
		{
			view.TranslationX = x;
			view.TranslationY = y;
			return Task.FromResult(false);
		}
	}
}
