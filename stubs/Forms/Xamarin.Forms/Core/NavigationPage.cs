// Stand-in for Xamarin.Forms: NavigationPage, INavigation (the page stack; push/pop/remove make pages appear and disappear).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		Task PushAsync(Page page);
		Task PushAsync(Page page, bool animated);
		Task<Page> PopAsync();
		Task<Page> PopAsync(bool animated);
		void RemovePage(Page page);
	}

	public class NavigationPage : Page
	{
		public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(Page), true);
		public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create("HasBackButton", typeof(bool), typeof(Page), true);
		public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.Create("BackButtonTitle", typeof(string), typeof(Page), null);

		readonly List<Page> _stack = new List<Page>();

		public NavigationPage()
		{
			Navigation = new NavigationImpl(this);
		}

		public NavigationPage(Page root) : this()
		{
			Push(root);
		}

		public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
		public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
		public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);

		public Page CurrentPage => _stack.LastOrDefault();
		public Page RootPage => _stack.FirstOrDefault();

		public override IEnumerable<Element> LogicalChildren => _stack.ToList();

		public override void SendAppearing()
		{
			base.SendAppearing();
			CurrentPage?.SendAppearing();
		}

		public override void SendDisappearing()
		{
			CurrentPage?.SendDisappearing();
			base.SendDisappearing();
		}

		public override bool SendBackButtonPressed()
		{
			if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
				return true;
			if (_stack.Count > 1)
			{
				Pop();
				return true;
			}
			return base.SendBackButtonPressed();
		}

		void Push(Page page)
		{
			var previous = CurrentPage;
			// A page that is already on the stack or has a parent is pushed anyway. Xamarin.Forms
			// throws InvalidOperationException for a page that already has a parent.
			_stack.Add(page);
			Adopt(page);
			if (HasAppeared)
			{
				previous?.SendDisappearing();
				page.SendAppearing();
			}
		}

		Page Pop()
		{
			// Popping the root throws here, while Xamarin.Forms' PopAsync just returns null when
			// only the root is left.
			if (_stack.Count <= 1)
				throw new InvalidOperationException("Cannot pop the root page.");
			var page = CurrentPage;
			_stack.Remove(page);
			if (HasAppeared)
			{
				page.SendDisappearing();
				CurrentPage.SendAppearing();
			}
			Orphan(page);
			return page;
		}

		void Remove(Page page)
		{
			if (!_stack.Contains(page))
				throw new ArgumentException("Page to remove must be contained on this Navigation Page");
			if (page == CurrentPage && page == RootPage)
				throw new InvalidOperationException("Cannot remove root page when it is also the current page.");
			if (page == CurrentPage)
			{
				Pop();
				return;
			}
			_stack.Remove(page);
			Orphan(page);
		}

		class NavigationImpl : INavigation
		{
			readonly NavigationPage _owner;

			public NavigationImpl(NavigationPage owner)
			{
				_owner = owner;
			}

			public IReadOnlyList<Page> NavigationStack => _owner._stack.ToList();

			public Task PushAsync(Page page) => PushAsync(page, true);

			public Task PushAsync(Page page, bool animated)
			{
				_owner.Push(page);
				return Task.CompletedTask;
			}

			public Task<Page> PopAsync() => PopAsync(true);

			public Task<Page> PopAsync(bool animated) => Task.FromResult(_owner.Pop());

			public void RemovePage(Page page) => _owner.Remove(page);
		}
	}
}
