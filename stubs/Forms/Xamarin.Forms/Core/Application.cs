// Stand-in for Xamarin.Forms: Application (Current, MainPage shown once started, lifecycle, page appearing events for the platform).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
	public class Application : Element
	{
		Page _mainPage;
		bool _started;

		public Application()
		{
			Current = this;
		}

		public static Application Current { get; set; }

		public Page MainPage
		{
			get { return _mainPage; }
			set
			{
				// Null is accepted here and simply clears the main page, unlike Xamarin.Forms,
				// which throws ArgumentNullException for a null MainPage.
				if (_mainPage == value)
					return;
				var old = _mainPage;
				if (old != null && _started)
					old.SendDisappearing();
				Orphan(old);
				_mainPage = value;
				Adopt(value);
				if (value != null && _started)
					value.SendAppearing();
			}
		}

		public override IEnumerable<Element> LogicalChildren => _mainPage == null ? new Element[0] : new Element[] { _mainPage };

		public event EventHandler<Page> PageAppearing;
		public event EventHandler<Page> PageDisappearing;

		protected virtual void OnStart() { }
		protected virtual void OnSleep() { }
		protected virtual void OnResume() { }

		public void SendStart()
		{
			_started = true;
			OnStart();
			_mainPage?.SendAppearing();
		}

		public void SendSleep() => OnSleep();

		public void SendResume() => OnResume();

		internal void OnPageAppearing(Page page) => PageAppearing?.Invoke(this, page);

		internal void OnPageDisappearing(Page page) => PageDisappearing?.Invoke(this, page);
	}
}
