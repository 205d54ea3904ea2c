// Stand-in for Mapbox Android SDK: Com.Mapbox.Mapboxsdk.Annotations (markers, their options and icons, polylines).
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Com.Mapbox.Mapboxsdk.Geometry;

namespace Com.Mapbox.Mapboxsdk.Annotations
{
	public class Icon : Java.Lang.Object
	{
		internal Icon(string id)
		{
			Id = id;
		}

		public string Id { get; }
		public Bitmap Bitmap { get; } = new Bitmap();
	}

	public sealed class IconFactory : Java.Lang.Object
	{
		static readonly IconFactory instance = new IconFactory();
		readonly Dictionary<int, Icon> _icons = new Dictionary<int, Icon>();

		public static IconFactory GetInstance(Context context)
		{
			return instance;
		}

		/// <summary>
		/// Decodes no image: each resource id gets one cached Icon with an empty Bitmap, unlike
		/// Mapbox, which loads the drawable.
		/// </summary>
		public Icon FromResource(int resourceId)
		{
			lock (_icons)
			{
				if (!_icons.TryGetValue(resourceId, out var icon))
					_icons[resourceId] = icon = new Icon("resource " + resourceId);
				return icon;
			}
		}
	}

	public class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position;
		internal string Title;
		internal string Snippet;
		internal Icon Icon;

		public MarkerOptions SetPosition(LatLng position)
		{
			Position = position;
			return this;
		}

		public MarkerOptions SetTitle(string title)
		{
			Title = title;
			return this;
		}

		public MarkerOptions SetSnippet(string snippet)
		{
			Snippet = snippet;
			return this;
		}

		public MarkerOptions SetIcon(Icon icon)
		{
			Icon = icon;
			return this;
		}
	}

	public class Marker : Java.Lang.Object
	{
		internal Marker(long id, MarkerOptions options)
		{
			Id = id;
			Position = options.Position;
			Title = options.Title;
			Snippet = options.Snippet;
			Icon = options.Icon;
		}

		public long Id { get; }
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public Icon Icon { get; set; }
		public bool IsInfoWindowShown { get; internal set; }
	}

	public class PolylineOptions : Java.Lang.Object
	{
		public Polyline Polyline { get; } = new Polyline();

		public PolylineOptions Add(params LatLng[] points)
		{
			foreach (var point in points)
				Polyline.Points.Add(point);
			return this;
		}
	}

	public class Polyline : Java.Lang.Object
	{
		public IList<LatLng> Points { get; } = new List<LatLng>();
		public float Width { get; set; }
		public int Color { get; set; }
	}
}
