// Stand-in for Xamarin.Forms: ListView. ItemsSource + ItemTemplate make one row cell per item with the item as
// binding context (rebuilt when the source or its collection changes); the host taps a row with
// NotifyRowTapped(item) (SelectedItem, ItemSelected, ItemTapped) and pulls to refresh with BeginRefresh().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public enum SeparatorVisibility { Default, None }

	/// <summary>
	/// No grouping here: IsGroupingEnabled and the group templates are absent, so the Group of
	/// every ItemTapped is null.
	/// </summary>
	public class ListView : View
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
			propertyChanged: (bindable, oldValue, newValue) => ((ListView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
			propertyChanged: (bindable, oldValue, newValue) => ((ListView)bindable).Rebuild());
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
			propertyChanged: (bindable, oldValue, newValue) => ((ListView)bindable).ItemSelected?.Invoke(bindable, new SelectedItemChangedEventArgs(newValue)));
		public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
			propertyChanged: (bindable, oldValue, newValue) => { ((ListView)bindable).Orphan(oldValue as Element); ((ListView)bindable).Adopt(newValue as Element); });
		public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(ListView), false);
		public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
		public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListView), null);
		public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
		public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
		public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);

		readonly List<Cell> _rows = new List<Cell>();

		public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
		public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
		public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
		public bool IsPullToRefreshEnabled { get { return (bool)GetValue(IsPullToRefreshEnabledProperty); } set { SetValue(IsPullToRefreshEnabledProperty, value); } }
		public bool IsRefreshing { get { return (bool)GetValue(IsRefreshingProperty); } set { SetValue(IsRefreshingProperty, value); } }
		public ICommand RefreshCommand { get { return (ICommand)GetValue(RefreshCommandProperty); } set { SetValue(RefreshCommandProperty, value); } }
		public bool HasUnevenRows { get { return (bool)GetValue(HasUnevenRowsProperty); } set { SetValue(HasUnevenRowsProperty, value); } }
		public int RowHeight { get { return (int)GetValue(RowHeightProperty); } set { SetValue(RowHeightProperty, value); } }
		public SeparatorVisibility SeparatorVisibility { get { return (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); } set { SetValue(SeparatorVisibilityProperty, value); } }

		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
		public event EventHandler<ItemTappedEventArgs> ItemTapped;
		public event EventHandler Refreshing;

		public override IEnumerable<Element> LogicalChildren
		{
			get
			{
				var header = Header as Element;
				return header == null ? _rows.ToList<Element>() : new[] { header }.Concat(_rows).ToList();
			}
		}

		/// <summary>
		/// Takes the item itself, unlike the Xamarin.Forms method, which takes group and row
		/// indices and a Cell.
		/// </summary>
		public void NotifyRowTapped(object item)
		{
			SelectedItem = item;
			ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item));
		}

		public void BeginRefresh()
		{
			if (!IsPullToRefreshEnabled || (RefreshCommand != null && !RefreshCommand.CanExecute(null)))
				return;
			IsRefreshing = true;
			Refreshing?.Invoke(this, EventArgs.Empty);
			RefreshCommand?.Execute(null);
		}

		void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			var oldNotifier = oldValue as INotifyCollectionChanged;
			if (oldNotifier != null)
				oldNotifier.CollectionChanged -= OnCollectionChanged;
			var newNotifier = newValue as INotifyCollectionChanged;
			if (newNotifier != null)
				newNotifier.CollectionChanged += OnCollectionChanged;
			Rebuild();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Rebuild();
		}

		/// <summary>
		/// Any change of ItemsSource, ItemTemplate or the collection drops every row cell and
		/// builds new ones from a snapshot of the items. Xamarin.Forms instead updates only the
		/// rows that the change touches.
		/// </summary>
		void Rebuild()
		{
			foreach (var row in _rows)
				Orphan(row);
			_rows.Clear();
			if (ItemsSource == null || ItemTemplate == null)
				return;
			foreach (var item in ItemsSource.Cast<object>().ToList())
			{
				var content = DataTemplate.CreateFor(ItemTemplate, item, this);
				// Content that is a View is wrapped in a new ViewCell here, while Xamarin.Forms
				// expects the template itself to make a Cell.
				var cell = content as Cell ?? new ViewCell { View = (View)content, BindingContext = item };
				_rows.Add(cell);
				Adopt(cell);
			}
		}
	}

	public class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs(object selectedItem)
		{
			SelectedItem = selectedItem;
		}

		public object SelectedItem { get; private set; }
	}

	public class ItemTappedEventArgs : EventArgs
	{
		public ItemTappedEventArgs(object group, object item)
		{
			Group = group;
			Item = item;
		}

		public object Group { get; private set; }
		public object Item { get; private set; }
	}
}
