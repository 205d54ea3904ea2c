// Stand-in for Syncfusion.XForms.Expander: SfExpander (Header always shown, Content while IsExpanded; Expanded/Collapsed on change).
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.Expander
{
	public class SfExpander : View
	{
		View _header;
		View _content;
		bool _isExpanded;

		public event EventHandler Expanded;
		public event EventHandler Collapsed;

		public View Header
		{
			get { return _header; }
			set { _header = value; if (value != null) value.Parent = this; }
		}

		public View Content
		{
			get { return _content; }
			set { _content = value; if (value != null) value.Parent = this; }
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (_isExpanded == value)
					return;
				// The event fires at once: no animation runs, and no Expanding or Collapsing event
				// comes first.
				_isExpanded = value;
				(value ? Expanded : Collapsed)?.Invoke(this, EventArgs.Empty);
			}
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get
			{
				if (_header != null)
					yield return _header;
				if (_isExpanded && _content != null)
					yield return _content;
			}
		}
	}
}
