// Stand-in for Xamarin.Forms: Element (parent/child tree, BindingContext flowing to children, DescendantAdded).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
	public class ElementEventArgs : EventArgs
	{
		public ElementEventArgs(Element element) { Element = element; }

		public Element Element { get; }
	}

	public abstract class Element : BindableObject
	{
		Element _parent;

		public Element Parent
		{
			get { return _parent; }
			set
			{
				if (_parent == value)
					return;
				_parent = value;
				if (value != null)
					SetInheritedBindingContext(this, value.BindingContext);
				OnParentSet();
				OnPropertyChanged(nameof(Parent));
				// Only this element is reported. Xamarin.Forms also reports each of its
				// descendants and raises DescendantRemoved on detach, which this stub lacks.
				for (var ancestor = value; ancestor != null; ancestor = ancestor.Parent)
					ancestor.DescendantAdded?.Invoke(ancestor, new ElementEventArgs(this));
			}
		}

		public event EventHandler<ElementEventArgs> DescendantAdded;

		public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

		protected virtual void OnParentSet() { }

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (var child in LogicalChildren.ToList())
				if (child != null)
					SetInheritedBindingContext(child, BindingContext);
		}

		internal void Adopt(Element child)
		{
			if (child != null)
				child.Parent = this;
		}

		internal void Orphan(Element child)
		{
			if (child != null && child.Parent == this)
				child.Parent = null;
		}
	}
}
