// Stand-in for Xamarin.Forms: BindableObject, BindableProperty, BindingMode, BindableObjectExtensions (bindable values, defaults, change callbacks, bindings).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

	public sealed class BindableProperty
	{
		public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
		public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
		public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
		public delegate object CoerceValueDelegate(BindableObject bindable, object value);

		public string PropertyName { get; private set; }
		public Type ReturnType { get; private set; }
		public Type DeclaringType { get; private set; }
		public object DefaultValue { get; private set; }
		public BindingMode DefaultBindingMode { get; private set; }
		internal BindingPropertyChangedDelegate Changed;
		internal BindingPropertyChangingDelegate Changing;
		internal ValidateValueDelegate Validate;
		internal CoerceValueDelegate Coerce;

		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
			ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null)
		{
			// This stub checks no arguments. Xamarin.Forms throws on a null property name or type,
			// and on a non-null default value that doesn't fit the return type.
			if (defaultValue == null && returnType.IsValueType)
				defaultValue = Activator.CreateInstance(returnType);
			return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
				DefaultBindingMode = defaultBindingMode, Validate = validateValue, Changed = propertyChanged, Changing = propertyChanging, Coerce = coerceValue };
		}

		internal object Convert(object value)
		{
			if (value == null || ReturnType.IsInstanceOfType(value))
				return value;
			var target = Nullable.GetUnderlyingType(ReturnType) ?? ReturnType;
			if (target == typeof(string))
				return value.ToString();
			if (target.IsEnum)
				return Enum.ToObject(target, value);
			// A value that cannot be converted is stored as given. Xamarin.Forms instead logs a
			// conversion warning and leaves the property unchanged.
			try { return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture); }
			catch (Exception) { return value; }
		}
	}

	public abstract class BindableObject : INotifyPropertyChanged
	{
		readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
		readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
		object _bindingContext;
		internal bool BindingContextSetExplicitly;

		public event PropertyChangedEventHandler PropertyChanged;

		public object BindingContext
		{
			get { return _bindingContext; }
			set { BindingContextSetExplicitly = value != null; SetBindingContext(value); }
		}

		internal static void SetInheritedBindingContext(BindableObject bindable, object value)
		{
			if (!bindable.BindingContextSetExplicitly)
				bindable.SetBindingContext(value);
		}

		void SetBindingContext(object value)
		{
			if (ReferenceEquals(_bindingContext, value))
				return;
			_bindingContext = value;
			foreach (var expression in new List<BindingExpression>(_bindings.Values))
				expression.Apply();
			OnBindingContextChanged();
			OnPropertyChanged(nameof(BindingContext));
		}

		protected virtual void OnBindingContextChanged()
		{
		}

		public object GetValue(BindableProperty property)
		{
			object value;
			return _values.TryGetValue(property, out value) ? value : property.DefaultValue;
		}

		public void SetValue(BindableProperty property, object value)
		{
			SetValueCore(property, value, true);
		}

		internal void SetValueCore(BindableProperty property, object value, bool toSource)
		{
			value = property.Convert(value);
			if (property.Validate != null && !property.Validate(this, value))
				throw new ArgumentException("Value is an invalid value for " + property.PropertyName, nameof(value));
			if (property.Coerce != null)
				value = property.Coerce(this, value);
			var old = GetValue(property);
			if (Equals(old, value))
			{
				_values[property] = value;
				return;
			}
			property.Changing?.Invoke(this, old, value);
			_values[property] = value;
			OnPropertyChanged(property.PropertyName);
			property.Changed?.Invoke(this, old, value);
			BindingExpression expression;
			if (toSource && _bindings.TryGetValue(property, out expression))
				expression.WriteBack(value);
		}

		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			RemoveBinding(targetProperty);
			// Only Binding is handled here, and any other BindingBase throws InvalidCastException.
			// Xamarin.Forms also applies other kinds, such as TemplateBinding.
			var expression = new BindingExpression(this, targetProperty, (Binding)binding);
			_bindings[targetProperty] = expression;
			expression.Apply();
		}

		public void RemoveBinding(BindableProperty property)
		{
			BindingExpression expression;
			if (_bindings.TryGetValue(property, out expression))
			{
				expression.Detach();
				_bindings.Remove(property);
			}
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public static class BindableObjectExtensions
	{
		public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
		{
			self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
		}
	}
}
