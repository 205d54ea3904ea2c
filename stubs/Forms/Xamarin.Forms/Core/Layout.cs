// Stand-in for Xamarin.Forms: Layout, Layout<T> (children kept with Parent set), StackLayout, ContentView, Frame, ScrollView.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
	internal class ElementCollection<T> : Collection<T> where T : Element
	{
		readonly Element _owner;

		public ElementCollection(Element owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			_owner.Adopt(item);
		}

		protected override void SetItem(int index, T item)
		{
			_owner.Orphan(this[index]);
			base.SetItem(index, item);
			_owner.Adopt(item);
		}

		protected override void RemoveItem(int index)
		{
			var item = this[index];
			base.RemoveItem(index);
			_owner.Orphan(item);
		}

		protected override void ClearItems()
		{
			var items = this.ToList();
			base.ClearItems();
			foreach (var item in items)
				_owner.Orphan(item);
		}
	}

	public abstract class Layout : View
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

		public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
	}

	public abstract class Layout<T> : Layout where T : View
	{
		readonly IList<T> _children;

		protected Layout()
		{
			_children = CreateChildren();
		}

		internal virtual IList<T> CreateChildren() => new ElementCollection<T>(this);

		public IList<T> Children => _children;

		public override IEnumerable<Element> LogicalChildren => _children;
	}

	public class StackLayout : Layout<View>
	{
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
		public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

		public StackOrientation Orientation { get { return (StackOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
		public double Spacing { get { return (double)GetValue(SpacingProperty); } set { SetValue(SpacingProperty, value); } }
	}

	public class ContentView : Layout
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
			propertyChanged: (bindable, oldValue, newValue) => ((Element)bindable).Orphan((Element)oldValue));

		/// <summary>
		/// Only this setter sets Parent, so a SetValue or binding on ContentProperty leaves the new
		/// view without a parent. Xamarin.Forms parents it in the property-changed callback.
		/// </summary>
		public View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); Adopt(value); }
		}

		public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
	}

	public class Frame : ContentView
	{
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);

		public Frame()
		{
			Padding = new Thickness(20);
		}

		public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }
	}

	public class ScrollView : Layout
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
			propertyChanged: (bindable, oldValue, newValue) => ((Element)bindable).Orphan((Element)oldValue));
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);

		public View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); Adopt(value); }
		}

		public ScrollOrientation Orientation { get { return (ScrollOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

		public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
	}
}
