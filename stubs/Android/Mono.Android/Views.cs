// Stand-in for Mono.Android: Android.Views (View attached to / detached from the window, ViewGroup).
using Android.Content;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
			Context = context;
		}

		protected View()
		{
		}

		public Context Context { get; }

		public bool IsAttachedToWindow { get; private set; }

		protected virtual void OnAttachedToWindow()
		{
			IsAttachedToWindow = true;
		}

		internal void DispatchAttachedToWindow()
		{
			OnAttachedToWindow();
		}

		/// <summary>
		/// Clears the flag with no OnDetachedFromWindow callback, which Android makes.
		/// </summary>
		internal void DispatchDetachedFromWindow()
		{
			IsAttachedToWindow = false;
		}
	}

	public class ViewGroup : View
	{
		public ViewGroup(Context context) : base(context)
		{
		}

		protected ViewGroup()
		{
		}
	}
}
