// Stand-in for NControl.Droid: NControlViewRenderer, which draws its NControlView on a recording canvas when attached
// and again when the view is invalidated.
using System;
using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms.Platform.Android;

namespace NControl.Droid
{
	public class NControlViewRenderer : ViewRenderer<NControlView, global::Android.Views.View>
	{
		public static void Init()
		{
		}

		public RecordingCanvas Canvas { get; } = new RecordingCanvas();

		protected override void OnElementChanged(ElementChangedEventArgs<NControlView> e)
		{
			base.OnElementChanged(e);
			if (e.OldElement != null)
				e.OldElement.Invalidated -= OnInvalidated;
			if (e.NewElement != null)
				e.NewElement.Invalidated += OnInvalidated;
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			Draw();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Element != null)
				Element.Invalidated -= OnInvalidated;
			base.Dispose(disposing);
		}

		void OnInvalidated(object sender, EventArgs e)
		{
			if (IsAttachedToWindow)
				Draw();
		}

		void Draw()
		{
			Canvas.Clear();
			Element.Draw(Canvas, new Rect(0, 0, Math.Max(Element.Width, 0), Math.Max(Element.Height, 0)));
		}
	}
}
