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
	public class DeviceHost
	{
		public readonly MainLoop Loop = new MainLoop();
		public MainActivity Activity { get; private set; }
		readonly List<string> _crashes = new List<string>();

		public static DeviceHost Start()
		{
			var host = new DeviceHost();
			StubHost.Dialogs.Clear();
			StubHost.Records.Clear();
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
			var words = line.Trim().Split(new[] { ' ' }, 2);
			var rest = words.Length > 1 ? words[1].Trim() : "";
			string error = null;
			Loop.Send(_ => error = Act(words[0], rest), null);
			if (words[0] == "wait")
				Loop.RunFor(int.Parse(rest));
			else
				Loop.RunUntilIdle();
			return (error != null ? "! " + error + "\n" : "") + Show();
		}

		string Act(string command, string rest)
		{
			switch (command)
			{
				case "tap": return Tap(rest);
				case "type": return Type(rest);
				case "toggle": return Toggle(rest);
				case "pick": return Pick(rest);
				case "back": Android.App.AndroidSystem.Back(); return null;
				case "yes": return Answer(true);
				case "no": return Answer(false);
				case "wait":
				case "show": return null;
				default: return "unknown command: " + command;
			}
		}

		string Answer(bool yes)
		{
			var dialog = StubHost.Dialogs.LastOrDefault();
			if (dialog == null)
				return "no dialog";
			StubHost.Answer(yes ? dialog.Buttons.First() : dialog.Buttons.Last());
			return null;
		}

		string Pick(string text)
		{
			var dialog = StubHost.Dialogs.LastOrDefault();
			if (dialog != null && dialog.Buttons.Contains(text))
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
			return "nothing to pick: " + text;
		}

		string Type(string rest)
		{
			foreach (var view in Visible(CurrentPage))
			{
				string placeholder = view is Entry ? ((Entry)view).Placeholder : view is SearchBar ? ((SearchBar)view).Placeholder : null;
				if (placeholder == null || !rest.StartsWith(placeholder + " ", StringComparison.Ordinal) && rest != placeholder)
					continue;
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
			var item = page.ToolbarItems.FirstOrDefault(t => t.Text == text || t.Icon?.File == text);
			if (item != null)
			{
				item.Activate();
				return null;
			}
			var views = Visible(page).ToList();
			var target = views.FirstOrDefault(v => Texts(v).Any(t => t == text)) ?? views.FirstOrDefault(v => Texts(v).Any(t => t.Contains(text)));
			if (target == null)
				return "nothing to tap: " + text;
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
			lock (StubHost.Records)
			{
				foreach (var record in StubHost.Records)
					text.AppendLine("* " + record);
				StubHost.Records.Clear();
			}
			foreach (var crash in _crashes)
				text.AppendLine("! crash: " + crash);
			_crashes.Clear();
			foreach (var dialog in StubHost.Dialogs)
				text.AppendLine("dialog " + dialog.Kind + ": " + dialog.Title + " | " + dialog.Message + " " + string.Join(" ", dialog.Buttons.Select(b => "<" + b + ">")));
			return text.ToString();
		}

		string Describe(Element view)
		{
			if (view is Button)
				return "[" + ((Button)view).Text + "]";
			if (view is Label)
				return string.IsNullOrEmpty(((Label)view).Text) ? null : "  " + ((Label)view).Text;
			if (view is Image)
				return "image: " + ((Image)view).Source;
			if (view is Entry)
			{
				var entry = (Entry)view;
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
				return "picker \"" + picker.Title + "\": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "") + " {" + string.Join(", ", items) + "}";
			}
			if (view is DatePicker)
				return "date: " + ((DatePicker)view).Date.ToString("d", CultureInfo.CurrentCulture);
			if (view is Slider)
				return "slider: " + ((Slider)view).Value;
			if (view is NControl.Abstractions.NControlView)
			{
				var texts = Texts(view).ToList();
				return texts.Count > 0 ? "(" + string.Join(" ", texts) + ")" : null;
			}
			return null;
		}

		static List<string> PickerItems(Picker picker)
		{
			if (picker.ItemsSource != null)
				return picker.ItemsSource.Cast<object>().Select(o => picker.ItemDisplayBinding == null ? o?.ToString() : o?.ToString()).ToList();
			return picker.Items.ToList();
		}

		// The texts a view shows itself.
		static IEnumerable<string> Texts(Element view)
		{
			if (view is Button && ((Button)view).Text != null)
				yield return ((Button)view).Text;
			if (view is Label && ((Label)view).Text != null)
				yield return ((Label)view).Text;
			if (view is NControl.Abstractions.NControlView)
			{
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
				if (child == null || visual != null && !visual.IsVisible)
					continue;
				yield return child;
				foreach (var inner in Visible(child))
					yield return inner;
			}
		}
	}
}
