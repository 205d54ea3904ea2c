// Stand-in for Xamarin.Forms.Maps: Map (keeps its pins, map type and region; MoveToRegion moves the visible region at once), Pin, MapType.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Maps
{
	public enum MapType { Street, Satellite, Hybrid }

	public class Map : View
	{
		public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

		readonly IList<Pin> _pins;

		public Map()
		{
			_pins = new ElementCollection<Pin>(this);
		}

		public Map(MapSpan region) : this()
		{
			MoveToRegion(region);
		}

		public MapType MapType { get { return (MapType)GetValue(MapTypeProperty); } set { SetValue(MapTypeProperty, value); } }
		public IList<Pin> Pins => _pins;
		public MapSpan VisibleRegion { get; private set; }

		/// <summary>
		/// VisibleRegion takes the span at once here; in Xamarin.Forms.Maps it changes only after
		/// the platform map reports that it moved.
		/// </summary>
		public void MoveToRegion(MapSpan mapSpan)
		{
			VisibleRegion = mapSpan;
			OnPropertyChanged(nameof(VisibleRegion));
		}

		public override IEnumerable<Element> LogicalChildren => _pins.ToList();
	}

	public class Pin : Element
	{
		public Position Position { get; set; }
		public string Label { get; set; }
		public string Address { get; set; }
	}
}
