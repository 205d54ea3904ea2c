// Stand-in for Xamarin.Forms: Page, ContentPage, ToolbarItem (appearing/disappearing, back button, action sheets through the host, toolbar items the host activates).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class Page : VisualElement
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
		public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FileImageSource), typeof(Page), null);
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

		readonly ElementCollection<ToolbarItem> _toolbarItems;
		bool _hasAppeared;

		public Page()
		{
			_toolbarItems = new ElementCollection<ToolbarItem>(this);
		}

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public FileImageSource Icon { get { return (FileImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }
		public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
		public IList<ToolbarItem> ToolbarItems => _toolbarItems;

		public bool HasAppeared => _hasAppeared;

		public bool UseSafeArea
		{
			get { return (bool)GetValue(PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty); }
			set { SetValue(PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, value); }
		}

		public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);

		protected virtual void OnAppearing() { }
		protected virtual void OnDisappearing() { }
		protected virtual bool OnBackButtonPressed() => false;

		public virtual void SendAppearing()
		{
			if (_hasAppeared)
				return;
			_hasAppeared = true;
			OnAppearing();
			Application.Current?.OnPageAppearing(this);
		}

		public virtual void SendDisappearing()
		{
			if (!_hasAppeared)
				return;
			_hasAppeared = false;
			OnDisappearing();
			Application.Current?.OnPageDisappearing(this);
		}

		public virtual bool SendBackButtonPressed() => OnBackButtonPressed();

		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
		{
			// Buttons go to the host in this order: the given buttons, then destruction, then
			// cancel, with nulls dropped. For example, buttons A and B with cancel "Cancel" and no
			// destruction give A, B, Cancel.
			var all = (buttons ?? new string[0]).Concat(new[] { destruction, cancel }).Where(button => button != null).ToArray();
			return StubHost.ShowDialog("actionsheet", title, null, all);
		}
	}

	public class ContentPage : Page
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
			propertyChanged: (bindable, oldValue, newValue) => ((Element)bindable).Orphan((Element)oldValue));

		public View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); Adopt(value); }
		}

		public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
	}

	public class ToolbarItem : Element
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ToolbarItem), null);
		public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FileImageSource), typeof(ToolbarItem), null);
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ToolbarItem), null);

		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public FileImageSource Icon { get { return (FileImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }
		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
		public ToolbarItemOrder Order { get; set; }

		public void Activate()
		{
			var command = Command;
			// The command always gets null, and no Clicked event is raised. Xamarin.Forms passes
			// CommandParameter and raises Clicked.
			if (command != null && command.CanExecute(null))
				command.Execute(null);
		}
	}
}
