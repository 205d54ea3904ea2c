// Stand-in for Xamarin.Forms: Grid (rows/columns, children placed by column and row), RowDefinition, ColumnDefinition, RelativeLayout (children kept; bounds not computed).
using System.Collections.Generic;

namespace Xamarin.Forms
{
	public sealed class RowDefinition
	{
		public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
	}

	public sealed class ColumnDefinition
	{
		public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
	}

	public class Grid : Layout<View>
	{
		public static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty RowSpanProperty = BindableProperty.Create("RowSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create("ColumnSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
		public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);

		public interface IGridList<T> : IList<T> where T : View
		{
			void Add(View view, int left, int top);
			void Add(View view, int left, int right, int top, int bottom);
		}

		class GridList : ElementCollection<View>, IGridList<View>
		{
			public GridList(Grid owner) : base(owner) { }

			public void Add(View view, int left, int top)
			{
				Add(view, left, left + 1, top, top + 1);
			}

			public void Add(View view, int left, int right, int top, int bottom)
			{
				// No range checks are made here, so left 2 with right 2 stores a column span of 0.
				// Xamarin.Forms throws ArgumentOutOfRangeException for negative starts or for an
				// end that isn't past its start.
				SetColumn(view, left);
				SetRow(view, top);
				SetColumnSpan(view, right - left);
				SetRowSpan(view, bottom - top);
				Add(view);
			}
		}

		internal override IList<View> CreateChildren() => new GridList(this);

		public new IGridList<View> Children => (IGridList<View>)base.Children;

		public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
		public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
		public double RowSpacing { get { return (double)GetValue(RowSpacingProperty); } set { SetValue(RowSpacingProperty, value); } }
		public double ColumnSpacing { get { return (double)GetValue(ColumnSpacingProperty); } set { SetValue(ColumnSpacingProperty, value); } }

		public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
		public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
		public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
		public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
		public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
	}

	public class RelativeLayout : Layout<View>
	{
		public interface IRelativeList<T> : IList<T> where T : View
		{
			void Add(T view, System.Func<Rectangle> bounds);
		}

		class RelativeList : ElementCollection<View>, IRelativeList<View>
		{
			public RelativeList(RelativeLayout owner) : base(owner) { }

			public void Add(View view, System.Func<Rectangle> bounds)
			{
				// The bounds function is dropped. Xamarin.Forms keeps it as the constraint that
				// sizes and places the child.
				Add(view);
			}
		}

		internal override IList<View> CreateChildren() => new RelativeList(this);

		public new IRelativeList<View> Children => (IRelativeList<View>)base.Children;
	}
}
