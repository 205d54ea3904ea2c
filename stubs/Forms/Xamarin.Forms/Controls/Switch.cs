// Stand-in for Xamarin.Forms: Switch and Slider (a new IsToggled raises Toggled, a new Value raises ValueChanged, as a touch would).
using System;

namespace Xamarin.Forms
{
	public class Switch : View
	{
		public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
			propertyChanged: (bindable, oldValue, newValue) => ((Switch)bindable).Toggled?.Invoke(bindable, new ToggledEventArgs((bool)newValue)));

		public bool IsToggled { get { return (bool)GetValue(IsToggledProperty); } set { SetValue(IsToggledProperty, value); } }

		public event EventHandler<ToggledEventArgs> Toggled;
	}

	public class ToggledEventArgs : EventArgs
	{
		public ToggledEventArgs(bool value)
		{
			Value = value;
		}

		public bool Value { get; private set; }
	}

	public class Slider : View
	{
		/// <summary>
		/// Nothing stops Minimum from reaching or passing Maximum, and Value then clamps to
		/// Minimum. Xamarin.Forms rejects such a Minimum or Maximum with an ArgumentException.
		/// </summary>
		public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(Slider), 0d,
			propertyChanged: (bindable, oldValue, newValue) => ((Slider)bindable).Clamp());
		public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(Slider), 1d,
			propertyChanged: (bindable, oldValue, newValue) => ((Slider)bindable).Clamp());
		public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Slider), 0d, BindingMode.TwoWay,
			coerceValue: (bindable, value) => ((Slider)bindable).Coerce((double)value),
			propertyChanged: (bindable, oldValue, newValue) => ((Slider)bindable).ValueChanged?.Invoke(bindable, new ValueChangedEventArgs((double)oldValue, (double)newValue)));

		public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
		public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
		public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

		public event EventHandler<ValueChangedEventArgs> ValueChanged;

		double Coerce(double value)
		{
			return Math.Max(Minimum, Math.Min(Maximum, value));
		}

		void Clamp()
		{
			Value = Coerce(Value);
		}
	}

	public class ValueChangedEventArgs : EventArgs
	{
		public ValueChangedEventArgs(double oldValue, double newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public double OldValue { get; private set; }
		public double NewValue { get; private set; }
	}
}
