// Stand-in for the phone's display: the shown page (top popup, else top modal, else the navigation's current page) and its views, as text; finds views for the host's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn.Host
{
	/// <summary>One thing on the screen: a line of text and, when it can be acted on, the element behind it.</summary>
	public class Shown
	{
		public string Kind;      // page, tabs, tab, toolbar, menu, label, button, entry, editor, picker, date, switch, check, image, list, row, web, busy, tap
		public string Name;      // x:Name, when known
		public string Text;      // what the user reads
		public object Target;    // the Element, ToolbarItem, tab page or list row item
		public ListView List;    // for rows
		public int Index;        // for rows: 1-based over the whole list
		public Cell Cell;        // for rows
		public View Tappable;    // the view whose TapGestureRecognizer a tap goes to
		public string Line;      // the printed line (null: not printed)
	}

	public class Screen
	{
		public readonly List<object> Alerts = new List<object>();   // AlertArguments, ActionSheetArguments, PromptArguments, oldest first

		Dictionary<object, string> names;

		/// <summary>The page the user sees: the top popup, else the top modal page, else the main page's current page.</summary>
		public Page TopPage
		{
			get
			{
				var popups = PopupNavigation.Instance.PopupStack;
				if (popups.Count > 0) return popups[popups.Count - 1];
				var main = Application.Current?.MainPage;
				var modals = main?.Navigation.ModalStack;
				if (modals != null && modals.Count > 0) return modals[modals.Count - 1];
				return main;
			}
		}

		/// <summary>The screen as text: one line per visible view.</summary>
		public string Render() => string.Join("\n", Collect().Where(s => s.Line != null).Select(s => s.Line)) + "\n";

		public List<Shown> Collect()
		{
			names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
			var list = new List<Shown>();
			var page = TopPage;
			if (page == null) { list.Add(new Shown { Kind = "page", Line = "(no page)" }); return list; }

			var titles = new List<string>();
			var toolbar = new List<ToolbarItem>();
			while (true)
			{
				AddNames(page);
				if (!string.IsNullOrEmpty(page.Title)) titles.Add(page.Title);
				toolbar.AddRange(page.ToolbarItems);
				if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
				else if (page is TabbedPage tabs && tabs.CurrentPage != null)
				{
					list.Add(new Shown { Kind = "tabs", Line = "tabs: " + string.Join(" ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"*{c.Title}*" : $"[{c.Title}]")) });
					list.AddRange(tabs.Children.Select(c => new Shown { Kind = "tab", Text = c.Title, Target = c }));
					page = tabs.CurrentPage;
				}
				else if (page is CarouselPage carousel && carousel.CurrentPage != null)
				{
					list.Add(new Shown { Kind = "tabs", Line = $"carousel: page {carousel.Children.IndexOf(carousel.CurrentPage) + 1} of {carousel.Children.Count}" });
					page = carousel.CurrentPage;
				}
				else if (page is MasterDetailPage md)
				{
					list.Add(new Shown { Kind = "menu", Text = "menu", Target = md, Line = md.IsPresented ? "[menu] (open)" : "[menu]" });
					// When the menu is open, only the Master page is walked and the Detail page is
					// left out. On a phone the flyout slides over the Detail page, which stays
					// partly visible beside it.
					page = md.IsPresented ? md.Master : md.Detail;
				}
				else break;
			}
			var where = PopupNavigation.Instance.PopupStack.Count > 0 ? "popup: " : Application.Current.MainPage.Navigation.ModalStack.Count > 0 ? "modal: " : "";
			list.Insert(0, new Shown { Kind = "page", Target = page, Line = $"== {where}{string.Join(" > ", titles)} ({page.GetType().Name})" });
			if (toolbar.Count > 0)
			{
				// An item with only an icon reads "icon".
				list.Add(new Shown { Kind = "toolbar", Line = "toolbar: " + string.Join(" ", toolbar.Select(t => $"[{t.Text ?? "icon"}]")) });
				list.AddRange(toolbar.Select(t => new Shown { Kind = "toolbar", Text = t.Text ?? "icon", Target = t }));
			}
			if (page is ContentPage cp && cp.Content != null) Walk(cp.Content, list, null, "");

			foreach (var alert in Alerts)
			{
				if (alert is AlertArguments a)
					list.Add(new Shown { Kind = "alert", Target = a, Line = $"alert: {a.Title} | {a.Message} " + string.Join(" ", new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => $"[{b}]")) });
				else if (alert is ActionSheetArguments s)
					list.Add(new Shown { Kind = "alert", Target = s, Line = $"sheet: {s.Title} " + string.Join(" ", (s.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null).Select(b => $"[{b}]")) });
				else if (alert is PromptArguments p)
					list.Add(new Shown { Kind = "alert", Target = p, Line = $"prompt: {p.Title} | {p.Message} [{p.Accept}] [{p.Cancel}]" });
			}
			return list;
		}

		/// <summary>x:Name of the elements held in fields of app classes (pages, views and cells made from XAML).</summary>
		void AddNames(object owner)
		{
			for (var t = owner.GetType(); t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) is Element e && !names.ContainsKey(e))
						names[e] = f.Name;
		}

		string NameOf(Element e) => names.TryGetValue(e, out var n) ? n : string.IsNullOrEmpty(e.StyleId) ? null : e.StyleId;

		static bool HasTap(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

		void Walk(Element e, List<Shown> list, View tappable, string indent)
		{
			if (e is VisualElement ve && (!ve.IsVisible || ve.Opacity == 0) && !(e is Picker && ve.IsFocused)) return;
			if (e is View v && HasTap(v)) tappable = v;
			if (e.GetType().Assembly != typeof(Element).Assembly) AddNames(e);
			var name = NameOf(e);
			string N(string kind) => name == null ? kind : $"{kind} {name}";
			var s = new Shown { Name = name, Target = e, Tappable = tappable };
			string tap = tappable != null ? " (tap)" : "";
			switch (e)
			{
				case Label l:
					s.Kind = "label"; s.Text = l.FormattedText?.ToString() ?? l.Text;
					if (!string.IsNullOrEmpty(s.Text)) s.Line = indent + s.Text + tap;
					break;
				case Button b:
					s.Kind = "button"; s.Text = b.Text; s.Line = $"{indent}[{b.Text ?? name}]" + (b.IsEnabled ? "" : " (disabled)");
					break;
				case ImageButton ib:
					s.Kind = "button"; s.Line = $"{indent}[{N("image")}]";
					break;
				case Entry en:
					s.Kind = "entry"; s.Text = en.Text;
					s.Line = $"{indent}{N("entry")}: " + (string.IsNullOrEmpty(en.Text) ? $"<{en.Placeholder}>" : en.IsPassword ? new string('*', en.Text.Length) : en.Text);
					break;
				case Editor ed:
					s.Kind = "entry"; s.Text = ed.Text; s.Line = $"{indent}{N("editor")}: " + (string.IsNullOrEmpty(ed.Text) ? $"<{ed.Placeholder}>" : ed.Text);
					break;
				case SearchBar sb:
					s.Kind = "entry"; s.Text = sb.Text; s.Line = $"{indent}{N("search")}: " + (string.IsNullOrEmpty(sb.Text) ? $"<{sb.Placeholder}>" : sb.Text);
					break;
				case Picker p:
					s.Kind = "picker"; s.Text = p.SelectedItem == null ? null : p.ItemDisplayBinding == null ? p.SelectedItem.ToString() : p.Items[p.SelectedIndex];
					s.Line = $"{indent}{N("picker")}: {(s.Text ?? $"<{p.Title}>")} {{{string.Join(" | ", p.Items)}}}" + (p.IsFocused ? " (open)" : "");
					break;
				case DatePicker dp:
					s.Kind = "date"; s.Text = dp.Date.ToString(dp.Format ?? "d"); s.Line = $"{indent}{N("date")}: {s.Text}";
					break;
				case Switch sw:
					s.Kind = "switch"; s.Line = $"{indent}{N("switch")}: {(sw.IsToggled ? "on" : "off")}";
					break;
				case CheckBox cb:
					s.Kind = "switch"; s.Line = $"{indent}{N("check")}: {(cb.IsChecked ? "on" : "off")}";
					break;
				case Image img:
					s.Kind = "image"; if (tappable != null) s.Line = $"{indent}({N("image")}){tap}";
					break;
				case ActivityIndicator ai:
					s.Kind = "busy"; if (ai.IsRunning) s.Line = indent + "(busy)";
					break;
				case WebView wv:
					s.Kind = "web";
					// An HTML source is turned into plain text: script and style blocks and all
					// tags are stripped and whitespace is collapsed, whereas a real WebView
					// renders the page. A URL source gives only the URL itself, never the content
					// of the loaded page.
					s.Text = wv.Source is HtmlWebViewSource html ? Regex.Replace(Regex.Replace(html.Html ?? "", "<(script|style)[^>]*>.*?</\\1>|<[^>]+>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "\\s+", " ").Trim()
						: (wv.Source as UrlWebViewSource)?.Url;
					s.Line = $"{indent}{N("web")}: {System.Net.WebUtility.HtmlDecode(s.Text ?? "")}";
					break;
				case ListView lv:
					s.Kind = "list"; s.Line = $"{indent}{N("list")}:";
					list.Add(s);
					if (lv.Header is View header) Walk(header, list, null, indent + "  ");
					Rows(lv, list, indent + "  ");
					if (lv.Footer is View footer) Walk(footer, list, null, indent + "  ");
					return;
				default:
					s.Kind = tappable == e ? "tap" : "view";
					break;
			}
			list.Add(s);
			foreach (var child in ((IElementController)e).LogicalChildren.ToList())
				Walk(child, list, tappable, indent);
		}

		/// <summary>
		/// Every row is listed, grouped or not, with no scrolling. A real ListView on a phone shows
		/// only the rows that fit its height.
		/// </summary>
		void Rows(ListView lv, List<Shown> list, string indent)
		{
			var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
			int index = 0;
			if (lv.IsGroupingEnabled)
				for (int g = 0; g < items.Count; g++)
				{
					var group = items.GetGroup(g);
					var header = group.HeaderContent;
					list.Add(new Shown { Kind = "label", Line = $"{indent}# {CellText(header)}" });
					for (int i = 0; i < group.Count; i++)
						list.Add(Row(lv, group[i], group.ListProxy[i], ++index, indent));
				}
			else
				for (int i = 0; i < items.Count; i++)
					list.Add(Row(lv, items[i], items.ListProxy[i], ++index, indent));
		}

		Shown Row(ListView lv, Cell cell, object item, int index, string indent)
		{
			var text = CellText(cell);
			var selected = lv.SelectedItem != null && Equals(lv.SelectedItem, item) ? "*" : "";
			return new Shown { Kind = "row", Text = text, Target = item, List = lv, Index = index, Cell = cell, Line = $"{indent}{index}.{selected} {text}" };
		}

		string CellText(Cell cell)
		{
			switch (cell)
			{
				case null: return "";
				case TextCell tc: return string.Join(" | ", new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t)));
				case SwitchCell sc: return $"{sc.Text}: {(sc.On ? "on" : "off")}";
				case EntryCell ec: return $"{ec.Label}: {ec.Text}";
				case ViewCell vc when vc.View != null:
					var inner = new List<Shown>();
					var saved = names;
					names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
					AddNames(vc);
					Walk(vc.View, inner, null, "");
					names = saved;
					return string.Join(" | ", inner.Where(s => s.Line != null).Select(s => s.Line.Trim()));
				default: return "";
			}
		}
	}
}
