// Stand-in for Xamarin.Forms: Picker, DatePicker, TimePicker. Focus() shows the choice as a host dialog
// ("picker": the item texts are the buttons; "date"/"time": the host answers with a value); a new
// SelectedIndex / Date raises SelectedIndexChanged / DateSelected, as a pick would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Xamarin.Forms
{
	/// <summary>
	/// Later changes to an INotifyCollectionChanged ItemsSource are not followed here; only a newly
	/// set ItemsSource rebuilds Items. Xamarin.Forms listens to CollectionChanged.
	/// </summary>
	public class Picker : View
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Picker), null);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Picker), 14d);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Picker), FontAttributes.None);
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(Picker), null,
			propertyChanged: (bindable, oldValue, newValue) => ((Picker)bindable).ResetItems());
		public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
			coerceValue: (bindable, value) => Math.Max(-1, Math.Min((int)value, ((Picker)bindable).Items.Count - 1)),
			propertyChanged: (bindable, oldValue, newValue) => ((Picker)bindable).OnSelectedIndexChanged());
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null, BindingMode.TwoWay,
			propertyChanged: (bindable, oldValue, newValue) => ((Picker)bindable).SelectedIndex = ((Picker)bindable).IndexOf(newValue));

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
		public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
		public IList ItemsSource { get { return (IList)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
		public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
		/// <summary>
		/// This is a plain list. Xamarin.Forms locks Items while ItemsSource is set, so adding
		/// throws, and re-clamps SelectedIndex on each change. This stub does neither.
		/// </summary>
		public IList<string> Items { get; } = new List<string>();
		public BindingBase ItemDisplayBinding { get; set; }

		public event EventHandler SelectedIndexChanged;

		int IndexOf(object item)
		{
			return ItemsSource != null ? ItemsSource.IndexOf(item) : Items.IndexOf(item as string);
		}

		void ResetItems()
		{
			Items.Clear();
			if (ItemsSource != null)
				foreach (var item in ItemsSource)
				{
					var binding = ItemDisplayBinding as Binding;
					Items.Add((binding != null ? binding.Evaluate(item, typeof(string)) : item)?.ToString());
				}
			if (SelectedIndex >= Items.Count)
				SelectedIndex = Items.Count - 1;
			else
				UpdateSelectedItem();
		}

		void UpdateSelectedItem()
		{
			var index = SelectedIndex;
			SelectedItem = index < 0 ? null : ItemsSource != null ? ItemsSource[index] : Items[index];
		}

		void OnSelectedIndexChanged()
		{
			UpdateSelectedItem();
			SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
		}

		internal override async void OnFocusRequested()
		{
			var items = new string[Items.Count];
			Items.CopyTo(items, 0);
			var answer = await StubHost.ShowDialog("picker", Title, null, items);
			Unfocus();
			if (Items.Contains(answer))
				SelectedIndex = Items.IndexOf(answer);
		}
	}

	public class DatePicker : View
	{
		public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(string), typeof(DatePicker), "d");
		/// <summary>
		/// The default is the day this type was first used, shared by all instances, and there is
		/// no MinimumDate/MaximumDate clamp. Xamarin.Forms takes today per instance and clamps to
		/// its range.
		/// </summary>
		public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), DateTime.Today, BindingMode.TwoWay,
			coerceValue: (bindable, value) => ((DateTime)value).Date,
			propertyChanged: (bindable, oldValue, newValue) => ((DatePicker)bindable).DateSelected?.Invoke(bindable, new DateChangedEventArgs((DateTime)oldValue, (DateTime)newValue)));

		public string Format { get { return (string)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
		public DateTime Date { get { return (DateTime)GetValue(DateProperty); } set { SetValue(DateProperty, value); } }

		public event EventHandler<DateChangedEventArgs> DateSelected;

		internal override async void OnFocusRequested()
		{
			var answer = await StubHost.ShowDialog("date", null, Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			Unfocus();
			DateTime date;
			if (DateTime.TryParse(answer, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				Date = date;
		}
	}

	public class DateChangedEventArgs : EventArgs
	{
		public DateChangedEventArgs(DateTime oldDate, DateTime newDate)
		{
			OldDate = oldDate;
			NewDate = newDate;
		}

		public DateTime OldDate { get; private set; }
		public DateTime NewDate { get; private set; }
	}

	public class TimePicker : View
	{
		/// <summary>
		/// There is no range check here. Xamarin.Forms throws ArgumentException for a negative Time
		/// or one of 24 hours or more.
		/// </summary>
		public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(TimePicker), TimeSpan.Zero, BindingMode.TwoWay);

		public TimeSpan Time { get { return (TimeSpan)GetValue(TimeProperty); } set { SetValue(TimeProperty, value); } }

		internal override async void OnFocusRequested()
		{
			var answer = await StubHost.ShowDialog("time", null, Time.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture));
			Unfocus();
			TimeSpan time;
			if (TimeSpan.TryParse(answer, CultureInfo.InvariantCulture, out time))
				Time = time;
		}
	}
}
