// Stand-in for Syncfusion.ListView.XForms: SfListView (rows made from ItemsSource + ItemTemplate, selection), AutoFitMode, GridLayout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
	public enum AutoFitMode { Height }

	public abstract class LayoutBase { }

	public class GridLayout : LayoutBase
	{
		public int SpanCount { get; set; } = 1;
	}

	/// <summary>
	/// Carries no data here, while Syncfusion's args list AddedItems and RemovedItems.
	/// </summary>
	public class ItemSelectionChangedEventArgs : EventArgs { }

	public class SfListView : View
	{
		IEnumerable _itemsSource;
		DataTemplate _itemTemplate;
		object _selectedItem;
		List<Element> _rows;

		public Thickness Padding { get; set; }
		public AutoFitMode AutoFitMode { get; set; }
		public Thickness ItemSpacing { get; set; }
		public double ItemSize { get; set; }
		public LayoutBase LayoutManager { get; set; }
		public Color SelectionBackgroundColor { get; set; }

		public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

		public IEnumerable ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				if (_itemsSource is INotifyCollectionChanged oldSource)
					oldSource.CollectionChanged -= OnCollectionChanged;
				_itemsSource = value;
				if (_itemsSource is INotifyCollectionChanged newSource)
					newSource.CollectionChanged += OnCollectionChanged;
				_rows = null;
			}
		}

		public DataTemplate ItemTemplate
		{
			get { return _itemTemplate; }
			set { _itemTemplate = value; _rows = null; }
		}

		public object SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (Equals(_selectedItem, value))
					return;
				_selectedItem = value;
				SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
			}
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get
			{
				if (_rows == null)
					_rows = CreateRows();
				return _rows;
			}
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_rows = null;
		}

		/// <summary>
		/// Makes one row per item, with no virtualisation, on the first read of LogicalChildren
		/// after ItemsSource, ItemTemplate or the collection changes; a ViewCell is unwrapped to
		/// its View.
		/// </summary>
		List<Element> CreateRows()
		{
			var rows = new List<Element>();
			if (_itemsSource == null || _itemTemplate == null)
				return rows;
			foreach (var item in _itemsSource)
			{
				var template = _itemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : _itemTemplate;
				var content = template.CreateContent();
				var row = (content as ViewCell)?.View ?? content as Element;
				if (row == null)
					continue;
				row.Parent = this;
				row.BindingContext = item;
				rows.Add(row);
			}
			return rows;
		}
	}
}
