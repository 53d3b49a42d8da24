// Stand-in for the Android activity that hosts the app (MainActivity with FormsAppCompatActivity): starts the app on the main loop and plays the user's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn.Host
{
	public partial class HostApp : IDisposable
	{
		public MainLoop Loop { get; }
		public Screen Screen { get; } = new Screen();
		public Application App { get; private set; }
		public List<string> Errors => Loop.Errors;

		/// <summary>Quiet time (ms) that counts as idle after a command, and the longest wait for it.</summary>
		public int QuietMs { get; set; } = 300;
		public int MaxWaitMs { get; set; } = 15000;

		HostApp()
		{
			Loop = new MainLoop();
			HeadlessPlatform.Loop = Loop;
		}

		/// <summary>Starts an app on a new main loop: platform set-up, the app made by createApp, SendStart; then waits until idle.</summary>
		public static HostApp Start(Func<Application> createApp)
		{
			var host = new HostApp();
			host.Loop.Invoke(() =>
			{
				HeadlessPlatform.Init();
				PopupNavigation.Instance.PopAllAsync(false);
				host.Subscribe();
				host.App = createApp();
				// As Android's platform does, a new MainPage starts a navigation without modal pages.
				host.App.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) host.ClearModals(); };
				Application.Current = host.App;
				host.App.DescendantAdded += (s, e) => EnablePlatform(e.Element);
				host.App.PageAppearing += (s, p) => HookPickers(p);
				EnablePlatform(host.App);
				host.App.SendStart();
				host.Loop.AfterWork = host.SyncAppearing;
				host.SyncAppearing();
			});
			host.Loop.WaitIdle(host.QuietMs, host.MaxWaitMs);
			return host;
		}

		void ClearModals()
		{
			var nav = App.MainPage?.Navigation;
			for (int i = nav?.ModalStack.Count ?? 0; i > 0; i--)
				nav.PopModalAsync(false);
		}

		static Task<bool> Later()
		{
			var done = new TaskCompletionSource<bool>();
			Device.BeginInvokeOnMainThread(() => done.SetResult(true));
			return done.Task;
		}

		/// <summary>A page with a platform shows its alerts at once (Xamarin.Forms holds them back until then).</summary>
		static void EnablePlatform(Element element)
		{
			if (element == null) return;
			if (element is Page page && !page.IsPlatformEnabled)
			{
				typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(page, true);
				// As Android's renderer does, a push or pop ends on a later turn of the loop, so a
				// page that pops itself and then pushes another is still on the stack at the push.
				if (page is NavigationPage nav)
				{
					var controller = (INavigationPageController)nav;
					controller.PushRequested += (s, e) => e.Task = Later();
					// The popped page disappears while it is still in the navigation (its Parent set).
					controller.PopRequested += (s, e) => { e.Page.SendDisappearing(); e.Task = Later(); };
				}
			}
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				EnablePlatform(child);
		}

		/// <summary>As Android's picker renderer does, Focus() opens a picker (IsFocused: Focused, and the host shows it open) and Unfocus() closes it.</summary>
		static void HookPickers(Element element)
		{
			if (element is Picker picker)
			{
				picker.FocusChangeRequested -= PickerFocusRequested;
				picker.FocusChangeRequested += PickerFocusRequested;
			}
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				HookPickers(child);
		}

		static void PickerFocusRequested(object sender, VisualElement.FocusRequestArgs e)
		{
			Focus((VisualElement)sender, e.Focus);
			e.Result = e.Focus;
		}

		List<Page> shown = new List<Page>();

		/// <summary>As the platform does when it shows pages: Disappearing for the pages no longer shown, Appearing for the new ones.</summary>
		void SyncAppearing()
		{
			var now = new List<Page>();
			var modals = App.MainPage?.Navigation.ModalStack;
			for (var page = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage; page != null; )
			{
				now.Add(page);
				page = page is MasterDetailPage md ? (md.IsPresented ? md.Master : md.Detail) : (page as IPageContainer<Page>)?.CurrentPage;
			}
			var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
			var come = now.Where(p => !shown.Contains(p)).ToList();
			shown = now;
			foreach (var p in gone) p.SendDisappearing();
			foreach (var p in come) { EnablePlatform(p); p.SendAppearing(); }
			foreach (var p in PopupNavigation.Instance.PopupStack.ToList()) EnablePlatform(p);
		}

		void Subscribe()
		{
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => Screen.Alerts.Add(a));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => Screen.Alerts.Add(a));
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => Screen.Alerts.Add(a));
		}

		/// <summary>The screen as text (rendered on the main loop).</summary>
		public string Text => Loop.Invoke(() => Screen.Render());

		/// <summary>Runs one typed command on the main loop, lets the app settle, and returns the screen.</summary>
		public string Run(string command)
		{
			string message;
			var words = command.Trim().Split(' ');
			if (words[0] == "wait")
				System.Threading.Thread.Sleep(words.Length > 1 && int.TryParse(words[1], out var ms) ? ms : 1000);
			try { message = Loop.Invoke(() => Execute(command.Trim())); }
			catch (Exception e)
			{
				lock (Errors) Errors.Add(e.ToString());
				message = "error: " + e.Message;
			}
			Loop.WaitIdle(QuietMs, MaxWaitMs);
			var text = Text;
			return message == null ? text : message + "\n" + text;
		}

		/// <summary>Runs a command; returns a message for the user, or null.</summary>
		string Execute(string command)
		{
			var parts = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			var verb = parts[0].ToLowerInvariant();
			var rest = parts.Length > 1 ? parts[1].Trim() : "";
			if (Screen.Alerts.Count > 0 && verb != "answer" && verb != "back" && verb != "show" && verb != "wait")
				return "an alert is open: answer it (or back)";
			switch (verb)
			{
				case "show": return null;
				case "wait": return null;
				case "tap": return Tap(rest);
				case "type": return Type(rest);
				case "enter": return Enter(rest);
				case "pick": return Pick(rest);
				case "toggle": return Toggle(rest);
				case "select": return Select(rest);
				case "answer": return Answer(rest);
				case "back": return Back();
				case "refresh": return Refresh();
				case "scroll": return Scroll();
				case "swipe": return Swipe(rest);
				default: return "commands: tap X | type NAME TEXT | enter NAME | pick NAME ITEM | toggle NAME | select TEXT|N | answer TEXT | back | refresh | scroll | swipe [back] | show | wait MS | quit";
			}
		}

		/// <summary>Finds a shown thing by x:Name or text: exact first, then the start of the text, then anywhere in it.</summary>
		Shown Find(string query, Func<Shown, bool> filter)
		{
			var all = Screen.Collect().Where(filter).ToList();
			bool Is(string s) => s != null && string.Equals(s.Trim(), query, StringComparison.OrdinalIgnoreCase);
			return all.FirstOrDefault(s => Is(s.Name) || Is(s.Text))
				?? all.FirstOrDefault(s => s.Text != null && s.Text.Trim().StartsWith(query, StringComparison.OrdinalIgnoreCase))
				?? all.FirstOrDefault(s => s.Text != null && s.Text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		static (string name, string value) Split(string rest)
		{
			var parts = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			return (parts.Length > 0 ? parts[0] : "", parts.Length > 1 ? parts[1] : "");
		}

		string Tap(string query)
		{
			var s = Find(query, x => x.Kind == "button" || x.Kind == "toolbar" && x.Target != null || x.Kind == "tab" || x.Kind == "menu" || x.Kind == "row" || x.Tappable != null) ?? RowButton(query);
			if (s == null && (s = RowTap(query)) == null) return $"nothing to tap: {query}";
			switch (s.Target)
			{
				case Button b when !b.IsEnabled: return $"disabled: {query}";
				case Button b: ((IButtonController)b).SendClicked(); return null;
				case ImageButton ib: ((IButtonController)ib).SendClicked(); return null;
				case ToolbarItem t: ((IMenuItemController)t).Activate(); return null;
				case MasterDetailPage md: md.IsPresented = !md.IsPresented; return null;
				case Page tab when s.Kind == "tab": ((TabbedPage)tab.Parent).CurrentPage = tab; return null;
			}
			if (s.Kind == "row") return SelectRow(s);
			foreach (var r in s.Tappable.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
				r.SendTapped(s.Tappable);
			return null;
		}

		string Type(string rest)
		{
			var (name, text) = Split(rest);
			var s = Find(name, x => x.Kind == "entry") ?? RowEntry(name);
			if (s == null) return $"no entry: {name}";
			var view = (InputView)s.Target;
			Focus(view, true);
			switch (view)
			{
				case Entry e: e.Text = text; break;
				case Editor e: e.Text = text; break;
				case SearchBar e: e.Text = text; break;
			}
			Focus(view, false);
			return null;
		}

		/// <summary>An entry inside a list row, named "N.Placeholder" (row N, 1-based; the placeholder without its spaces).</summary>
		Shown RowEntry(string name)
		{
			var m = System.Text.RegularExpressions.Regex.Match(name, @"^(\d+)\.(.+)$");
			var row = m.Success ? Screen.Collect().FirstOrDefault(x => x.Kind == "row" && x.Index == int.Parse(m.Groups[1].Value)) : null;
			IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));
			var entry = (row?.Cell as ViewCell)?.View == null ? null : All(((ViewCell)row.Cell).View).OfType<Entry>().FirstOrDefault(en => string.Equals(en.Placeholder?.Replace(" ", ""), m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
			return entry == null ? null : new Shown { Kind = "entry", Target = entry };
		}

		/// <summary>A visible button inside a list row, named "N.Text" (row N, 1-based; the start of the button's text).</summary>
		Shown RowButton(string name)
		{
			var m = System.Text.RegularExpressions.Regex.Match(name, @"^(\d+)\.(.+)$");
			var row = m.Success ? Screen.Collect().FirstOrDefault(x => x.Kind == "row" && x.Index == int.Parse(m.Groups[1].Value)) : null;
			IEnumerable<Element> All(Element e) => e is VisualElement v && !v.IsVisible ? Enumerable.Empty<Element>() : new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));
			var button = (row?.Cell as ViewCell)?.View == null ? null : All(((ViewCell)row.Cell).View).OfType<Button>().FirstOrDefault(b => b.Text != null && b.Text.StartsWith(m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
			return button == null ? null : new Shown { Kind = "button", Target = button };
		}

		/// <summary>A tappable label inside a list row, named "N.Text" (row N, 1-based; the label's text without a trailing comma).</summary>
		Shown RowTap(string name)
		{
			var m = System.Text.RegularExpressions.Regex.Match(name, @"^(\d+)\.(.+)$");
			var row = m.Success ? Screen.Collect().FirstOrDefault(x => x.Kind == "row" && x.Index == int.Parse(m.Groups[1].Value)) : null;
			IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));
			var label = (row?.Cell as ViewCell)?.View == null ? null : All(((ViewCell)row.Cell).View).OfType<Label>().FirstOrDefault(l => l.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && string.Equals(l.Text?.Trim().TrimEnd(','), m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
			return label == null ? null : new Shown { Kind = "tap", Target = label, Tappable = label };
		}

		/// <summary>The keyboard's return key on an entry: Completed (or a search bar's search).</summary>
		string Enter(string name)
		{
			var s = Find(name, x => x.Kind == "entry");
			if (s == null) return $"no entry: {name}";
			if (s.Target is Entry entry) entry.SendCompleted();
			else if (s.Target is SearchBar search) ((ISearchBarController)search).OnSearchButtonPressed();
			return null;
		}

		static void Focus(VisualElement view, bool focused) =>
			view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

		string Pick(string rest)
		{
			var (name, item) = Split(rest);
			var s = Find(name, x => x.Kind == "picker" || x.Kind == "date");
			if (s == null) return $"no picker: {name}";
			if (s.Target is DatePicker dp)
			{
				if (!DateTime.TryParse(item, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date)) return $"not a date: {item}";
				dp.Date = date;
				return null;
			}
			var p = (Picker)s.Target;
			var index = p.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
			if (index < 0) return $"no item {item} in {name}";
			p.SelectedIndex = index;
			Focus(p, false);
			return null;
		}

		string Toggle(string name)
		{
			var s = Find(name, x => x.Kind == "switch");
			if (s == null) return $"no switch: {name}";
			if (s.Target is Switch sw) sw.IsToggled = !sw.IsToggled;
			else if (s.Target is CheckBox cb) cb.IsChecked = !cb.IsChecked;
			return null;
		}

		string Select(string query)
		{
			var rows = Screen.Collect().Where(x => x.Kind == "row").ToList();
			var s = int.TryParse(query, out var n) ? rows.FirstOrDefault(r => r.Index == n) : Find(query, x => x.Kind == "row");
			return s == null ? $"no row: {query}" : SelectRow(s);
		}

		/// <summary>A tap on a list row, as the platform reports it: selection, ItemTapped and the cell's Tapped.</summary>
		static string SelectRow(Shown row)
		{
			var items = ((ITemplatedItemsView<Cell>)row.List).TemplatedItems;
			if (row.List.IsGroupingEnabled)
			{
				var gi = items.GetGroupAndIndexOfItem(row.Target);
				row.List.NotifyRowTapped(gi.Item1, gi.Item2, row.Cell);
			}
			else
				row.List.NotifyRowTapped(row.Index - 1, row.Cell);
			return null;
		}

		/// <summary>A pull down on the shown list (or PullToRefreshLayout, or RefreshView): its Refreshing and refresh command.</summary>
		string Refresh()
		{
			var shown = Screen.Collect();
			if (shown.Select(x => x.Target).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled) is ListView lv) { lv.BeginRefresh(); return null; }
			if (shown.Select(x => x.Target).OfType<Refractored.XamForms.PullToRefresh.PullToRefreshLayout>().FirstOrDefault() is var layout && layout != null)
			{
				layout.IsRefreshing = true;
				layout.RefreshCommand?.Execute(null);
				return null;
			}
			if (shown.Select(x => x.Target).OfType<RefreshView>().FirstOrDefault() is RefreshView rv) { rv.IsRefreshing = true; return null; }
			return "nothing to refresh";
		}

		/// <summary>Scrolls the shown lists to their end: each row comes into view (ItemAppearing), the last one last.</summary>
		string Scroll()
		{
			var rows = Screen.Collect().Where(x => x.Kind == "row").ToList();
			foreach (var row in rows) row.List.SendCellAppearing(row.Cell);
			return rows.Count == 0 ? "no list to scroll" : null;
		}

		string Answer(string text)
		{
			if (Screen.Alerts.Count == 0) return "no alert";
			var alert = Screen.Alerts[Screen.Alerts.Count - 1];
			bool Is(string s) => s != null && string.Equals(s, text, StringComparison.OrdinalIgnoreCase);
			switch (alert)
			{
				case AlertArguments a:
					if (Is(a.Accept)) a.SetResult(true);
					else if (Is(a.Cancel)) a.SetResult(false);
					else return $"answer {a.Accept} or {a.Cancel}";
					break;
				case ActionSheetArguments sheet:
					var choice = (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(Is);
					if (choice == null) return "no such choice";
					sheet.SetResult(choice);
					break;
				case PromptArguments prompt:
					prompt.SetResult(Is(prompt.Cancel) ? null : text);
					break;
			}
			Screen.Alerts.Remove(alert);
			return null;
		}

		/// <summary>A swipe on the shown carousel page: to its next page, or with "back" to its previous one.</summary>
		string Swipe(string rest)
		{
			var page = Screen.TopPage;
			while (page != null && !(page is CarouselPage))
				page = page is MasterDetailPage md ? (md.IsPresented ? md.Master : md.Detail) : (page as IPageContainer<Page>)?.CurrentPage;
			if (!(page is CarouselPage carousel) || carousel.CurrentPage == null) return "nothing to swipe";
			var i = carousel.Children.IndexOf(carousel.CurrentPage) + (rest == "back" ? -1 : 1);
			if (i < 0 || i >= carousel.Children.Count) return "no more pages";
			carousel.CurrentPage = carousel.Children[i];
			return null;
		}

		/// <summary>Android's back button: closes an alert, else an open picker, else a popup, else (when App.CanHandleBack allows) the modal page or the navigation's page.</summary>
		string Back()
		{
			if (Screen.Alerts.Count > 0)
			{
				var alert = Screen.Alerts[Screen.Alerts.Count - 1];
				Screen.Alerts.Remove(alert);
				if (alert is AlertArguments a) a.SetResult(false);
				else if (alert is ActionSheetArguments s) s.SetResult(s.Cancel);
				else if (alert is PromptArguments p) p.SetResult(null);
				return null;
			}
			if (Screen.Collect().Select(x => x.Target).OfType<Picker>().FirstOrDefault(p => p.IsFocused) is Picker open) { Focus(open, false); return null; }
			var popups = PopupNavigation.Instance.PopupStack;
			if (popups.Count > 0)
			{
				if (!popups[popups.Count - 1].SendBackButtonPressed())
					PopupNavigation.Instance.PopAsync();
				return null;
			}
			var canHandle = App.GetType().GetProperty("CanHandleBack")?.GetValue(App) as bool?;
			if (canHandle == false) return "back: ignored (the app does not handle it here)";
			var modals = App.MainPage.Navigation.ModalStack;
			if (modals.Count > 0)
			{
				if (!modals[modals.Count - 1].SendBackButtonPressed())
					App.MainPage.Navigation.PopModalAsync();
				return null;
			}
			if (!App.MainPage.SendBackButtonPressed())
				return "back: the app would close";
			return null;
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			Loop.Stop();
		}
	}
}
