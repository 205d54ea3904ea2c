// Stand-in for NControl.Abstractions: NControlView, a ContentView that its platform renderer draws through Draw(ICanvas, Rect).
using System;
using NGraphics;
using Xamarin.Forms;

namespace NControl.Abstractions
{
	public class NControlView : ContentView
	{
		public event EventHandler Invalidated;

		public virtual void Draw(ICanvas canvas, Rect rect) { }

		public void Invalidate()
		{
			Invalidated?.Invoke(this, EventArgs.Empty);
		}
	}
}
