// The Android host's part: starts MainActivity as the system would, acts as the user's finger
// (tap, type, toggle, pick, back, answers to dialogs) and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using WelreNix.Droid;

namespace WelreNix.Example
{
	/// <summary>
	/// Uses one MainLoop both as the synchronization context and as StubHost's main thread, so the
	/// app's async continuations run on it. Each command is applied inside Loop.Send, then the loop
	/// runs until idle, or for a set time, before the screen is read.
	/// </summary>
	public class DeviceHost
	{
		public readonly MainLoop Loop = new MainLoop();
		public MainActivity Activity { get; private set; }
		/// <summary>
		/// Exceptions caught by the loop are collected as "Type: message", printed by the next
		/// Show, then cleared.
		/// </summary>
		readonly List<string> _crashes = new List<string>();

		/// <summary>
		/// The order matters: stubs are cleared, the network operator is set, and the loop is
		/// installed on the calling thread. Then the activity is launched inside the loop, so its
		/// startup work queues there, and the queue is drained.
		/// </summary>
		public static DeviceHost Start()
		{
			var host = new DeviceHost();
			StubHost.Dialogs.Clear();
			StubHost.Records.Clear();
			// The environment value is used as is; an unset variable gives an empty operator.
			Android.App.AndroidSystem.NetworkOperator = Environment.GetEnvironmentVariable("WELRENIX_NETWORK_OPERATOR") ?? "";
			SynchronizationContext.SetSynchronizationContext(host.Loop);
			StubHost.MainThread = host.Loop;
			host.Loop.Crashed = ex => host._crashes.Add(ex.GetType().Name + ": " + ex.Message);
			host.Loop.Send(_ =>
			{
				host.Activity = Android.App.AndroidSystem.Launch<MainActivity>();
			}, null);
			host.Loop.RunUntilIdle();
			return host;
		}

		/// <summary>
		/// Unwraps a NavigationPage to its top page; any other main page, or null before launch, is
		/// returned unchanged.
		/// </summary>
		public Page CurrentPage
		{
			get
			{
				var page = Application.Current?.MainPage;
				var navigationPage = page as NavigationPage;
				return navigationPage != null ? navigationPage.CurrentPage : page;
			}
		}

		// Runs one command line and returns what the screen shows afterwards.
		public string Run(string line)
		{
			// The first word is the command and everything after the first space, trimmed, is its
			// argument; e.g. "type User name bob" gives command "type" and rest "User name bob".
			var words = line.Trim().Split(new[] { ' ' }, 2);
			var rest = words.Length > 1 ? words[1].Trim() : "";
			string error = null;
			// "renderers" returns its report at once, without running the loop or appending Show.
			if (words[0] == "renderers")
			{
				Loop.Send(_ => error = Renderers(), null);
				return error;
			}
			Loop.Send(_ => error = Act(words[0], rest), null);
			// "wait N" hands N to RunFor instead of draining until idle; N must parse as an int,
			// or int.Parse throws here.
			if (words[0] == "wait")
				Loop.RunFor(int.Parse(rest));
			else
				Loop.RunUntilIdle();
			// An error from the command is prefixed with "! " and still followed by the screen.
			return (error != null ? "! " + error + "\n" : "") + Show();
		}

		/// <summary>
		/// Each command returns null on success or a message; "wait" and "show" act on nothing and
		/// leave only the loop run and Show.
		/// </summary>
		string Act(string command, string rest)
		{
			switch (command)
			{
				case "tap": return Tap(rest);
				case "type": return Type(rest);
				case "toggle": return Toggle(rest);
				case "pick": return Pick(rest);
				case "slide": return Slide(rest);
				case "back": Android.App.AndroidSystem.Back(); return null;
				case "pull": return Pull();
				case "yes": return Answer(true);
				case "no": return Answer(false);
				case "wait":
				case "show": return null;
				default: return "unknown command: " + command;
			}
		}

		/// <summary>
		/// Finds the first visible ListView with pull-to-refresh enabled; BeginRefresh starts its
		/// refresh.
		/// </summary>
		string Pull()
		{
			var list = Visible(CurrentPage).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled);
			if (list == null)
				return "nothing to pull";
			list.BeginRefresh();
			return null;
		}

		string Answer(bool yes)
		{
			// "yes" presses the newest dialog's first button and "no" its last; with a single
			// button both press the same one.
			var dialog = StubHost.Dialogs.LastOrDefault();
			if (dialog == null)
				return "no dialog";
			StubHost.Answer(yes ? dialog.Buttons.First() : dialog.Buttons.Last());
			return null;
		}

		/// <summary>
		/// Tries the newest dialog's buttons first (any text for a date dialog), then visible
		/// Pickers by display text, then SfComboBox items; the first match wins.
		/// </summary>
		string Pick(string text)
		{
			var dialog = StubHost.Dialogs.LastOrDefault();
			if (dialog != null && (dialog.Buttons.Contains(text) || dialog.Kind == "date"))
			{
				StubHost.Answer(text);
				return null;
			}
			foreach (var picker in Visible(CurrentPage).OfType<Picker>())
			{
				var items = PickerItems(picker);
				int index = items.IndexOf(text);
				if (index >= 0)
				{
					picker.SelectedIndex = index;
					return null;
				}
			}
			foreach (var combo in Visible(CurrentPage).OfType<Syncfusion.XForms.ComboBox.SfComboBox>())
			{
				// A null DataSource is treated as empty.
				var item = (combo.DataSource ?? new object[0]).Cast<object>().FirstOrDefault(o => ComboText(combo, o) == text);
				if (item != null)
				{
					combo.SelectedItem = item;
					return null;
				}
			}
			return "nothing to pick: " + text;
		}

		static string ComboText(Syncfusion.XForms.ComboBox.SfComboBox combo, object item)
		{
			// With DisplayMemberPath set, that public property is read by reflection; a missing
			// property or a null item gives null.
			return (combo.DisplayMemberPath == null ? item : item?.GetType().GetProperty(combo.DisplayMemberPath)?.GetValue(item))?.ToString();
		}

		string Slide(string value)
		{
			var slider = Visible(CurrentPage).OfType<Slider>().FirstOrDefault();
			if (slider == null)
				return "no slider";
			// Parsed with the invariant culture, so "0.5" means one half whatever the device
			// culture.
			slider.Value = double.Parse(value, CultureInfo.InvariantCulture);
			return null;
		}

		string Type(string rest)
		{
			// Entries and SearchBars are tried longest placeholder first; with placeholders "Name"
			// and "Name 2", "Name 2 x" sets the second field to "x", not the first to "2 x".
			foreach (var view in Visible(CurrentPage).OrderByDescending(v => ((v as Entry)?.Placeholder ?? (v as SearchBar)?.Placeholder ?? "").Length))
			{
				string placeholder = view is Entry ? ((Entry)view).Placeholder : view is SearchBar ? ((SearchBar)view).Placeholder : null;
				if (placeholder == null || !rest.StartsWith(placeholder + " ", StringComparison.Ordinal) && rest != placeholder)
					continue;
				// A rest equal to the placeholder sets the field to "".
				var text = rest.Length > placeholder.Length ? rest.Substring(placeholder.Length + 1) : "";
				if (view is Entry)
					((Entry)view).Text = text;
				else
					((SearchBar)view).Text = text;
				return null;
			}
			return "no entry with placeholder: " + rest;
		}

		string Toggle(string text)
		{
			var views = Visible(CurrentPage).ToList();
			// A SwitchCell with exactly this text wins; otherwise the first Switch after a Label
			// with this text, in visible order, is flipped.
			foreach (var cell in views.OfType<SwitchCell>().Where(c => c.Text == text))
			{
				cell.On = !cell.On;
				return null;
			}
			for (int i = 0; i < views.Count; i++)
			{
				var label = views[i] as Label;
				if (label == null || label.Text != text)
					continue;
				var toggle = views.Skip(i + 1).OfType<Switch>().FirstOrDefault();
				if (toggle != null)
				{
					toggle.IsToggled = !toggle.IsToggled;
					return null;
				}
			}
			return "no switch: " + text;
		}

		string Tap(string text)
		{
			var page = CurrentPage;
			if (page == null)
				return "nothing to tap: " + text;
			// Search order: toolbar items by text or icon file, then visible views by exact and
			// then partial text, then map markers by title, whose info window is clicked.
			var item = page.ToolbarItems.FirstOrDefault(t => t.Text == text || t.Icon?.File == text);
			if (item != null)
			{
				item.Activate();
				return null;
			}
			var views = Visible(page).ToList();
			// "text @ scope" limits the search to the first list row containing scope, e.g.
			// "Details @ 42"; with no such row the view list is empty and only map markers are
			// searched.
			int at = text.LastIndexOf(" @ ", StringComparison.Ordinal);
			if (at > 0)
			{
				var scope = text.Substring(at + 3);
				text = text.Substring(0, at);
				var listRow = views.FirstOrDefault(v => (v.Parent is ListView || v.Parent is Syncfusion.ListView.XForms.SfListView) && Visible(v).Any(c => Texts(c).Any(t => t.Contains(scope))));
				views = listRow == null ? new List<Element>() : new[] { listRow }.Concat(Visible(listRow)).ToList();
			}
			var target = views.FirstOrDefault(v => Texts(v).Any(t => Glyphs(t) == text)) ?? views.FirstOrDefault(v => Texts(v).Any(t => Glyphs(t).Contains(text)));
			if (target == null)
			{
				var marker = Maps(page).SelectMany(m => m.Markers.Select(k => Tuple.Create(m, k))).FirstOrDefault(k => k.Item2.Title != null && k.Item2.Title.Contains(text));
				if (marker == null)
					return "nothing to tap: " + text;
				marker.Item1.PerformInfoWindowClick(marker.Item2);
				return null;
			}
			// An NControlView without its own gesture recognizers passes the tap to its first
			// visible Button, or to the first view that has recognizers.
			if (target is NControl.Abstractions.NControlView && !((View)target).GestureRecognizers.Any())
				target = Visible(target).FirstOrDefault(v => v is Button || v is View && ((View)v).GestureRecognizers.Any()) ?? target;
			// Walks up from the target: the first Button is clicked, or else the first
			// TapGestureRecognizer fires, or else a ListView row is tapped with its
			// BindingContext, or else an SfListView item is selected.
			for (Element element = target; element != null; element = element.Parent)
			{
				if (element is Button)
				{
					((Button)element).SendClicked();
					return null;
				}
				var view = element as View;
				var tap = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
				if (tap != null)
				{
					tap.SendTapped(view);
					return null;
				}
				var row = element.Parent as ListView;
				if (row != null)
				{
					row.NotifyRowTapped(element.BindingContext);
					return null;
				}
				var sfRow = element.Parent as Syncfusion.ListView.XForms.SfListView;
				if (sfRow != null)
				{
					sfRow.SelectedItem = element.BindingContext;
					return null;
				}
			}
			return "not tappable: " + text;
		}

		// What the screen shows: the page's title, toolbar, views, dialogs and what the system showed.
		public string Show()
		{
			var text = new StringBuilder();
			var page = CurrentPage;
			text.AppendLine("== " + (page == null ? "(no page)" : (page.Title ?? "") + " [" + page.GetType().Name + "]"));
			if (page != null)
			{
				if (page.ToolbarItems.Count > 0)
					text.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => "[" + (t.Text ?? t.Icon?.File) + "]")));
				foreach (var view in Visible(page))
				{
					var line = Describe(view);
					if (line != null)
						text.AppendLine(line);
				}
			}
			// Records is read under its lock and then cleared, so each record is printed once.
			lock (StubHost.Records)
			{
				foreach (var record in StubHost.Records)
					text.AppendLine("* " + record);
				StubHost.Records.Clear();
			}
			foreach (var crash in _crashes)
				text.AppendLine("! crash: " + crash);
			_crashes.Clear();
			// Dialogs are listed but not cleared here.
			foreach (var dialog in StubHost.Dialogs)
				text.AppendLine("dialog " + dialog.Kind + ": " + dialog.Title + " | " + dialog.Message + " " + string.Join(" ", dialog.Buttons.Select(b => "<" + b + ">")));
			return text.ToString();
		}

		string Describe(Element view)
		{
			// Checks run in order, so a Button or Label inside a list row is described as itself.
			// Any other direct child of a ListView (except its Header) or of an SfListView prints
			// "--" as a row mark.
			if (view is Button)
				return "[" + Glyphs(((Button)view).Text) + "]";
			if (view is Label)
				return string.IsNullOrEmpty(((Label)view).Text) ? null : "  " + Glyphs(((Label)view).Text);
			if (view.Parent is ListView && ((ListView)view.Parent).Header != view || view.Parent is Syncfusion.ListView.XForms.SfListView)
				return "--";
			if (view is Syncfusion.SfChart.XForms.SfChart)
				return DescribeChart((Syncfusion.SfChart.XForms.SfChart)view);
			if (view is Syncfusion.SfSparkline.XForms.SfLineSparkline)
			{
				var sparkline = (Syncfusion.SfSparkline.XForms.SfLineSparkline)view;
				return "  sparkline: " + Values(sparkline.ItemsSource, sparkline.YBindingPath);
			}
			if (view is Image)
				return "image: " + ((Image)view).Source;
			if (view is Entry)
			{
				var entry = (Entry)view;
				// A password shows one '*' per character.
				return "entry \"" + entry.Placeholder + "\": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text);
			}
			if (view is SearchBar)
				return "search \"" + ((SearchBar)view).Placeholder + "\": " + ((SearchBar)view).Text;
			if (view is Switch)
				return "switch: " + (((Switch)view).IsToggled ? "on" : "off");
			if (view is SwitchCell)
				return "switch " + ((SwitchCell)view).Text + ": " + (((SwitchCell)view).On ? "on" : "off");
			if (view is Picker)
			{
				var picker = (Picker)view;
				var items = PickerItems(picker);
				// An out-of-range SelectedIndex, e.g. -1 for no selection, shows an empty
				// selection before the item list in braces.
				return "picker \"" + picker.Title + "\": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "") + " {" + string.Join(", ", items) + "}";
			}
			if (view is DatePicker)
				return "date: " + ((DatePicker)view).Date.ToString("d", CultureInfo.CurrentCulture);
			if (view is TimePicker)
				return "time: " + ((TimePicker)view).Time.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
			if (view is Syncfusion.XForms.ComboBox.SfComboBox)
			{
				var combo = (Syncfusion.XForms.ComboBox.SfComboBox)view;
				return "combo: " + (combo.SelectedItem == null ? "" : ComboText(combo, combo.SelectedItem)) + " {" + string.Join(", ", (combo.DataSource ?? new object[0]).Cast<object>().Select(o => ComboText(combo, o))) + "}";
			}
			if (view is Slider)
				return "slider: " + ((Slider)view).Value;
			// A BoxView with the default colour prints nothing.
			if (view is BoxView)
				return ((BoxView)view).BackgroundColor == Color.Default ? null : "colour: " + ((BoxView)view).BackgroundColor;
			if (view is WelreNix.MapCat.MapCatMapView)
				return DescribeMap((WelreNix.MapCat.MapCatMapView)view);
			if (view is Xamarin.Forms.Maps.Map)
			{
				var region = ((Xamarin.Forms.Maps.Map)view).VisibleRegion;
				return string.Format(CultureInfo.InvariantCulture, "map: type {0}, region {1:0.####},{2:0.####} radius {3:0.#} km", ((Xamarin.Forms.Maps.Map)view).MapType, region?.Center.Latitude, region?.Center.Longitude, region?.Radius.Kilometers);
			}
			if (view is Xamarin.Forms.Maps.Pin)
			{
				var pin = (Xamarin.Forms.Maps.Pin)view;
				return string.Format(CultureInfo.InvariantCulture, "  pin \"{0}\" at {1:0.####},{2:0.####}: {3}", pin.Label, pin.Position.Latitude, pin.Position.Longitude, pin.Address);
			}
			if (view is WelreNix.CustomViews.InfoCircle)
				return "(circle " + ((WelreNix.CustomViews.InfoCircle)view).InfoType + (((WelreNix.CustomViews.InfoCircle)view).Selected ? ", selected)" : ")");
			if (view is NControl.Abstractions.NControlView)
			{
				var texts = Texts(view).ToList();
				return texts.Count > 0 ? "(" + string.Join(" ", texts) + ")" : null;
			}
			return null;
		}

		// Font icons (private-use characters) as {f054}.
		static string Glyphs(string text)
		{
			// Characters in U+E000..U+F8FF become four hex digits in braces; others pass
			// unchanged, and null gives null.
			return text == null ? null : string.Concat(text.Select(c => c >= '\uE000' && c <= '\uF8FF' ? "{" + ((int)c).ToString("x4") + "}" : c.ToString()));
		}

		// A view in a grid row of height 0 is not seen.
		static bool InZeroRow(Grid grid, Element child)
		{
			if (grid == null)
				return false;
			// Only an absolute height of 0 hides a row; a Star or Auto row, or a row index past
			// the definitions, counts as seen.
			int row = Grid.GetRow(child);
			return row < grid.RowDefinitions.Count && grid.RowDefinitions[row].Height.GridUnitType == GridUnitType.Absolute && grid.RowDefinitions[row].Height.Value == 0;
		}

		static string Values(System.Collections.IEnumerable items, string path)
		{
			// Each item, or its property at path, is converted with the invariant culture, and
			// null becomes 0; e.g. 3, 7, 5 give "3 points, 3..7, last 5".
			var values = (items ?? new object[0]).Cast<object>().Select(o => Convert.ToDouble(path == null ? o : o?.GetType().GetProperty(path)?.GetValue(o), CultureInfo.InvariantCulture)).ToList();
			return values.Count == 0 ? "no points" : string.Format(CultureInfo.InvariantCulture, "{0} points, {1:0.##}..{2:0.##}, last {3:0.##}", values.Count, values.Min(), values.Max(), values.Last());
		}

		static string DescribeChart(Syncfusion.SfChart.XForms.SfChart chart)
		{
			var y = chart.SecondaryAxis as Syncfusion.SfChart.XForms.NumericalAxis;
			// Min and max appear only when the Y axis is numerical and they are set.
			var text = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "chart \"{0}\": X {1} {2}, Y \"{3}\"{4}{5}", chart.Title.Text, chart.PrimaryAxis?.GetType().Name, chart.PrimaryAxis?.LabelStyle?.LabelFormat, chart.SecondaryAxis?.Title.Text, y?.Minimum == null ? "" : " min " + y.Minimum, y?.Maximum == null ? "" : " max " + y.Maximum));
			foreach (var series in chart.Series)
			{
				var first = series.ItemsSource?.Cast<object>().FirstOrDefault();
				var last = series.ItemsSource?.Cast<object>().LastOrDefault();
				text.Append(string.Format(CultureInfo.InvariantCulture, "\n  {0} {1}/{2}: {3}, from {4} to {5}", series.GetType().Name, series.XBindingPath, series.YBindingPath, Values(series.ItemsSource, series.YBindingPath),
					first?.GetType().GetProperty(series.XBindingPath)?.GetValue(first), last?.GetType().GetProperty(series.XBindingPath)?.GetValue(last)));
			}
			return text.ToString();
		}

		// The native maps the platform's renderers draw for the page's map views.
		static IEnumerable<Com.Mapbox.Mapboxsdk.Maps.MapboxMap> Maps(Element page)
		{
			return Visible(page).OfType<WelreNix.MapCat.MapCatMapView>().Select(MapOf).Where(m => m != null);
		}

		static Com.Mapbox.Mapboxsdk.Maps.MapboxMap MapOf(WelreNix.MapCat.MapCatMapView view)
		{
			// Gives null when the renderer is not a ViewRenderer over an Android View or its
			// control is not a Mapbox MapView; DescribeMap then prints "(not drawn)".
			var renderer = Xamarin.Forms.Platform.Android.Platform.GetRenderer(view) as Xamarin.Forms.Platform.Android.ViewRenderer<WelreNix.MapCat.MapCatMapView, Android.Views.View>;
			return (renderer?.Control as Com.Mapbox.Mapboxsdk.Maps.MapView)?.Map;
		}

		static string DescribeMap(WelreNix.MapCat.MapCatMapView view)
		{
			var map = MapOf(view);
			if (map == null)
				return "map: (not drawn)";
			var camera = map.CameraPosition;
			var text = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "map: style {0}, camera {1:0.####},{2:0.####} zoom {3:0.#}", map.StyleUrl, camera.Target?.Latitude, camera.Target?.Longitude, camera.Zoom));
			// The snippet is printed only for a marker whose info window is shown.
			foreach (var marker in map.Markers)
				text.Append(string.Format(CultureInfo.InvariantCulture, "\n  marker \"{0}\" at {1:0.####},{2:0.####} icon {3}{4}", marker.Title, marker.Position?.Latitude, marker.Position?.Longitude, marker.Icon?.Id, marker.IsInfoWindowShown ? " [info window: " + marker.Snippet + "]" : ""));
			foreach (var polyline in map.Polylines)
				text.Append(string.Format(CultureInfo.InvariantCulture, "\n  polyline of {0} points from {1:0.####},{2:0.####} to {3:0.####},{4:0.####}", polyline.Points.Count, polyline.Points.FirstOrDefault()?.Latitude, polyline.Points.FirstOrDefault()?.Longitude, polyline.Points.LastOrDefault()?.Latitude, polyline.Points.LastOrDefault()?.Longitude));
			return text.ToString();
		}

		// The renderers the platform made for the current page's views, and whether they are attached to the window.
		string Renderers()
		{
			var text = new StringBuilder("== renderers of " + CurrentPage?.GetType().Name + "\n");
			// Renderers are grouped by renderer type, element type and attachment state, with a
			// count per group.
			foreach (var group in Visible(CurrentPage).OfType<VisualElement>().Select(Xamarin.Forms.Platform.Android.Platform.GetRenderer).Where(r => r != null)
				.GroupBy(r => r.GetType().Name + " for " + r.Element.GetType().Name + (((Android.Views.View)r).IsAttachedToWindow ? ", attached" : ", not attached")))
				text.AppendLine(group.Key + " x" + group.Count());
			return text.ToString();
		}

		static List<string> PickerItems(Picker picker)
		{
			// ItemsSource wins over Items; with a Binding as ItemDisplayBinding, its Path property
			// is read by reflection, otherwise ToString is used.
			if (picker.ItemsSource != null)
				return picker.ItemsSource.Cast<object>().Select(o => picker.ItemDisplayBinding is Binding ? o?.GetType().GetProperty(((Binding)picker.ItemDisplayBinding).Path)?.GetValue(o)?.ToString() : o?.ToString()).ToList();
			return picker.Items.ToList();
		}

		// The texts a view shows itself.
		static IEnumerable<string> Texts(Element view)
		{
			if (view is Button && ((Button)view).Text != null)
				yield return ((Button)view).Text;
			if (view is Label && ((Label)view).Text != null)
				yield return ((Label)view).Text;
			if (view is WelreNix.CustomViews.InfoCircle)
				yield return "circle " + ((WelreNix.CustomViews.InfoCircle)view).InfoType;
			if (view is WelreNix.CustomViews.MainPageBottomBar)
				yield return "bar " + (((WelreNix.CustomViews.MainPageBottomBar)view).IsOpened ? "open" : "closed");
			if (view is NControl.Abstractions.NControlView)
			{
				// Every public, non-indexed instance string property declared outside the Forms
				// assembly adds its non-empty value, so custom controls' own text properties
				// appear.
				foreach (var property in view.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0 && p.DeclaringType.Assembly != typeof(Element).Assembly))
				{
					var value = property.GetValue(view) as string;
					if (!string.IsNullOrEmpty(value))
						yield return value;
				}
			}
		}

		// The visible views of the page, in order.
		static IEnumerable<Element> Visible(Element element)
		{
			if (element == null)
				yield break;
			foreach (var child in element.LogicalChildren)
			{
				var visual = child as VisualElement;
				// An invisible child, or one in a zero-height grid row, is skipped with its whole
				// subtree; the walk is depth-first, so a parent comes before its children.
				if (child == null || visual != null && !visual.IsVisible || InZeroRow(element as Grid, child))
					continue;
				yield return child;
				foreach (var inner in Visible(child))
					yield return inner;
			}
		}
	}
}
