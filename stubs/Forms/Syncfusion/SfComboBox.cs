// Stand-in for Syncfusion.XForms.ComboBox: SfComboBox (DataSource shown through DisplayMemberPath, SelectedItem raising SelectionChanged).
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
	public enum SuggestionMode { Contains }

	/// <summary>
	/// Carries no data here, while Syncfusion's version has a Value holding the new selection.
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs { }

	public class SfComboBox : View
	{
		object _selectedItem;

		public IEnumerable DataSource { get; set; }
		public string DisplayMemberPath { get; set; }
		public SuggestionMode SuggestionMode { get; set; }

		public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

		public object SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (Equals(_selectedItem, value))
					return;
				_selectedItem = value;
				SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
			}
		}
	}
}
