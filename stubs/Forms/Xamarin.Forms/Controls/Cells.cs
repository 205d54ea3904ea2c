// Stand-in for Xamarin.Forms: Cell, ViewCell, SwitchCell (a new On raises OnChanged, as a touch would), TableView, TableRoot, TableSection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
	public abstract class Cell : Element
	{
	}

	public class ViewCell : Cell
	{
		View _view;

		public View View
		{
			get { return _view; }
			set { Orphan(_view); _view = value; Adopt(value); OnPropertyChanged(); }
		}

		public override IEnumerable<Element> LogicalChildren => _view == null ? Enumerable.Empty<Element>() : new Element[] { _view };
	}

	public class SwitchCell : Cell
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SwitchCell), null);
		public static readonly BindableProperty OnProperty = BindableProperty.Create(nameof(On), typeof(bool), typeof(SwitchCell), false, BindingMode.TwoWay,
			propertyChanged: (bindable, oldValue, newValue) => ((SwitchCell)bindable).OnChanged?.Invoke(bindable, new ToggledEventArgs((bool)newValue)));

		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public bool On { get { return (bool)GetValue(OnProperty); } set { SetValue(OnProperty, value); } }

		public event EventHandler<ToggledEventArgs> OnChanged;
	}

	public enum TableIntent { Menu, Settings, Form, Data }

	public abstract class TableSectionBase<T> : Collection<T> where T : class
	{
		Element _table;

		internal void SetTable(Element table)
		{
			_table = table;
			foreach (var item in this)
				Attach(item);
		}

		void Attach(T item)
		{
			if (_table == null)
				return;
			var section = item as TableSection;
			if (section != null)
				section.SetTable(_table);
			else
				_table.Adopt(item as Element);
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Attach(item);
		}
	}

	public sealed class TableRoot : TableSectionBase<TableSection>
	{
	}

	/// <summary>
	/// No Title here, while a Xamarin.Forms TableSection carries a Title shown as its heading.
	/// </summary>
	public sealed class TableSection : TableSectionBase<Cell>
	{
	}

	public class TableView : View
	{
		TableRoot _root;

		public TableIntent Intent { get; set; }

		public TableRoot Root
		{
			get { return _root; }
			set { _root = value; value?.SetTable(this); OnPropertyChanged(); }
		}

		public override IEnumerable<Element> LogicalChildren => _root == null ? Enumerable.Empty<Element>() : _root.SelectMany(section => section).ToList();
	}
}
