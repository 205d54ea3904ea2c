// Stand-in for Xamarin.Forms: BindingBase, Binding, IValueConverter (paths resolved by reflection on the binding context, updated on INotifyPropertyChanged).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
	public interface IValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class BindingBase
	{
		public BindingMode Mode { get; set; }
		public string StringFormat { get; set; }
	}

	public sealed class Binding : BindingBase
	{
		public Binding() { }

		public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
		{
			Path = path;
			Mode = mode;
			Converter = converter;
			ConverterParameter = converterParameter;
			StringFormat = stringFormat;
			Source = source;
		}

		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public object Source { get; set; }

		internal object Evaluate(object source, Type targetType)
		{
			object owner;
			PropertyInfo property;
			var value = BindingExpression.Resolve(source, Path, null, out owner, out property);
			if (Converter != null)
				value = Converter.Convert(value, targetType, ConverterParameter, CultureInfo.CurrentUICulture);
			if (StringFormat != null)
				value = string.Format(StringFormat, value);
			return value;
		}
	}

	internal class BindingExpression
	{
		readonly BindableObject _target;
		readonly BindableProperty _property;
		readonly Binding _binding;
		readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();
		object _owner;
		PropertyInfo _sourceProperty;
		bool _applied;

		public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
		{
			_target = target;
			_property = property;
			_binding = binding;
		}

		BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

		public void Apply()
		{
			Detach();
			var source = _binding.Source ?? _target.BindingContext;
			// Once applied, a OneTime binding here ignores later binding context changes.
			// Xamarin.Forms updates OneTime targets again when the context changes.
			if (source == null || (Mode == BindingMode.OneTime && _applied))
				return;
			_applied = true;
			var value = Resolve(source, _binding.Path, Mode == BindingMode.OneTime ? null : _watched, out _owner, out _sourceProperty);
			foreach (var watched in _watched)
				watched.PropertyChanged += OnSourceChanged;
			if (Mode == BindingMode.OneWayToSource)
			{
				WriteBack(_target.GetValue(_property));
				return;
			}
			if (_binding.Converter != null)
				value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
			if (_binding.StringFormat != null)
				value = string.Format(_binding.StringFormat, value);
			_target.SetValueCore(_property, value ?? _property.DefaultValue, false);
		}

		void OnSourceChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any change notification from a watched source re-applies the whole binding, whatever
			// property it names. Xamarin.Forms reacts only to properties on the path.
			Apply();
		}

		public void WriteBack(object value)
		{
			if ((Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) || _owner == null || _sourceProperty == null || !_sourceProperty.CanWrite)
				return;
			if (_binding.Converter != null)
				value = _binding.Converter.ConvertBack(value, _sourceProperty.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
			_sourceProperty.SetValue(_owner, value);
		}

		public void Detach()
		{
			foreach (var watched in _watched)
				watched.PropertyChanged -= OnSourceChanged;
			_watched.Clear();
		}

		internal static object Resolve(object source, string path, List<INotifyPropertyChanged> watch, out object owner, out PropertyInfo property)
		{
			owner = null;
			property = null;
			object current = source;
			if (string.IsNullOrEmpty(path) || path.Trim() == ".")
				return current;
			// Parts are split on dots and read only as public properties. Indexer parts such as
			// Items[0] find no property and give null, while Xamarin.Forms resolves them.
			foreach (var part in path.Split('.'))
			{
				if (current == null)
					return null;
				var notifier = current as INotifyPropertyChanged;
				if (notifier != null && watch != null)
					watch.Add(notifier);
				owner = current;
				property = current.GetType().GetProperty(part.Trim());
				if (property == null)
					return null;
				current = property.GetValue(current);
			}
			return current;
		}
	}
}
