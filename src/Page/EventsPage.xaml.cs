/*
 * Shows a league's events in three tabs (past, today, upcoming), loads them through WebService,
 * and decides whether a tapped event opens the ticket purchase flow or the event page.
 * Construction starts a chain: ticket settings are fetched when the theme uses ticketing, then the
 * first page of 50 events is split by RelativeTimeID into three collections and a starting tab is
 * picked. Searching replaces those collections, while the saved fields keep the unsearched ones
 * for when the search box is cleared. The past and upcoming tabs load further pages as their last
 * row appears, until a page brings none of that kind; the today tab never pages.
 */
using CYDEVEX.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CYDEVEX.API;
using CYDEVEX.Extensions;
using Rg.Plugins.Popup.Extensions;
using System.ComponentModel.Design;
using System.Collections.Generic;

namespace CYDEVEX.Page
{
    public partial class EventsPage : ContentPage
	{
		/// <summary>
		/// ConfigureEventButtons binds these to lstEvent one at a time. Search and refresh replace
		/// these instances instead of clearing them, so a saved field can keep pointing at the old
		/// one.
		/// </summary>
		ObservableCollection<Event> pastEvents = new ObservableCollection<Event>();
		ObservableCollection<Event> todayEvents = new ObservableCollection<Event>();
		ObservableCollection<Event> futureEvents = new ObservableCollection<Event>();

		/// <summary>
		/// These are the unsearched lists restored when the search box is emptied. After a plain
		/// load they are the same instances as the live lists, so paging the unsearched view also
		/// grows them.
		/// </summary>
		ObservableCollection<Event> savedPastEvents = new ObservableCollection<Event>();
		ObservableCollection<Event> savedTodayEvents = new ObservableCollection<Event>();
		ObservableCollection<Event> savedFutureEvents = new ObservableCollection<Event>();

		bool ticketEnabled = false;
		bool seasonEnabled = false;
		/// <summary>
		/// Holds an Event.RelativeTime value as int and selects both the highlighted button and the
		/// list shown.
		/// </summary>
		int eventTypeShown = (int)Event.RelativeTime.Live;
		/// <summary>
		/// Set once a page fetched for that tab holds none of its kind. Search, refresh and
		/// clearing the search box reset it.
		/// </summary>
		bool pastComplete = false;
		bool futureComplete = false;

		List<Event> events = null;

		public EventsPage ()
		{
			InitializeComponent ();
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            App.CurrentApp.Purchasing = false;
			sbEvent.HeightRequest = 40;
			// Called directly to start the load chain; because it is async void, the constructor
			// returns before any fetch finishes.
			TickedEnabled_Requested (this, new EventArgs ());
		}

		/// <summary>
		/// Stores the two ticket flags that Event_ItemSelected reads, then requests the first page
		/// of events; both branches of TickedEnabled_Requested end here.
		/// </summary>
		void ProcessTickedEnabledResponse (bool leagueEnabled, bool seasonEnabled)
		{
			ticketEnabled = leagueEnabled;
			this.seasonEnabled = seasonEnabled;

			ListEvents_Requested (this, new EventArgs ());
		}

		async void TickedEnabled_Requested (object sender, EventArgs e)
		{
			if (App.CurrentApp.Theme.UseTicketing) {
				
				await Navigation.PushPopupAsync(new WaitPage ("Fetching ticket settings"));
				await WebService.ListUserTickets ();
				var leagueEnabled = await WebService.TicketEnabled (App.CurrentApp.Theme.League);
				var seasonEnabled = await WebService.SeasonTicketEnabled (App.CurrentApp.Theme.League);

				// When DuplicateFound is set the chain stops here, so no events are requested.
				if (App.CurrentApp.DuplicateFound) {
					return;
				}

				await Navigation.PopPopupAsync ();

				ProcessTickedEnabledResponse (leagueEnabled, seasonEnabled);
			
			} else {

				// Without ticketing no web calls are made and both flags stay false.
				ProcessTickedEnabledResponse (false, false);
			}
		}

		/// <summary>
		/// Appends rather than replaces, so callers pass in empty collections. Past events run
		/// newest first; today's and upcoming run oldest first.
		/// </summary>
		void ProcessListEventsResponse (IEnumerable<Event> response, bool autoChange)
		{
			events = response.ToList ();

			pastEvents.AddRange (events.Where (e => e.RelativeTimeID == (int)Event.RelativeTime.Past).OrderByDescending (e => e.DateTime).ToList ());
			todayEvents.AddRange (events.Where (e => e.RelativeTimeID == (int)Event.RelativeTime.Live).OrderBy (e => e.DateTime).ToList ());
			futureEvents.AddRange (events.Where (e => e.RelativeTimeID == (int)Event.RelativeTime.Future).OrderBy (e => e.DateTime).ToList ());

			if (autoChange) {
				// Assigns references, not copies, so the saved and live fields now share
				// collections. A search passes false, so the saved fields keep the unsearched
				// results.
				savedPastEvents = pastEvents;
				savedTodayEvents = todayEvents;
				savedFutureEvents = futureEvents;
			}

			// autoChange true lets ConfigureEvents jump to whichever tab has events; a search
			// keeps the tab the user is on.
			ConfigureEvents (autoChange);
			lstEvent.IsRefreshing = false;
		}

		async void ListEvents_Requested (object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage ("Fetching events"));
			// Requests 50 events from offset 0.
			var response = await WebService.ListEvents (App.CurrentApp.Theme.League, 50, 0);
			await Navigation.PopPopupAsync ();

			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			ProcessListEventsResponse (response, true);
		}

		async void Search_SearchButtonPressed (object sender, EventArgs e)
		{
			var s = sbEvent.Text;

			// A blank query does nothing here; emptying the box is handled by Search_TextChanged
			// instead.
			if (string.IsNullOrWhiteSpace (s)) {
				return;
			}

			await Navigation.PushPopupAsync(new WaitPage ("Searching events"));
			var response = await WebService.ListEventsSearch (App.CurrentApp.Theme.League, s, 0);

			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			await Navigation.PopPopupAsync ();

			// Fresh collections are needed because ProcessListEventsResponse appends; the saved
			// fields still hold the old ones.
			pastEvents = new ObservableCollection<Event>();
			todayEvents = new ObservableCollection<Event> ();
			futureEvents = new ObservableCollection<Event> ();
			pastComplete = false;
			futureComplete = false;

			ProcessListEventsResponse (response, false);
		}

		/// <summary>
		/// Rebuilds the lists from offset 0 and reuses the search text when there is one. With an
		/// empty box, ListEvents_Requested also replaces the saved lists.
		/// </summary>
		void RefreshPage(object sender, EventArgs e)
		{
			pastEvents = new ObservableCollection<Event>();
			todayEvents = new ObservableCollection<Event> ();
			futureEvents = new ObservableCollection<Event> ();
			pastComplete = false;
			futureComplete = false;

			if (string.IsNullOrWhiteSpace (sbEvent.Text)) {
				ListEvents_Requested (this, null);
			} else {
				Search_SearchButtonPressed (this, null);
			}
		}

		void Search_TextChanged (object sender, TextChangedEventArgs e)
		{
			// Only a fully cleared box restores the saved lists; editing the text without pressing
			// search leaves the old results showing. The restored lists may page on, whatever the
			// search's paging reached.
			if (e.NewTextValue == null || e.NewTextValue == string.Empty) {

				pastEvents = savedPastEvents;
				todayEvents = savedTodayEvents;
				futureEvents = savedFutureEvents;
				pastComplete = false;
				futureComplete = false;

				ConfigureEvents (false);
			}
		}

		/// <summary>
		/// Decides whether tapping an event opens the purchase flow or the event page. The first
		/// checks, on event TypeID 1 or 2 (the two branches are identical), set the result from the
		/// ticket flags and UserTicket.Current. With season tickets on, either a league season
		/// ticket (TypeID 0) or a ticket for this event (any other TypeID) is enough; with only
		/// event tickets on, only the latter counts. With ticketing off the result stays false.
		/// </summary>
		void Event_ItemSelected (object sender, EventArgs e)
		{
			var item = lstEvent.SelectedItem as Event;

			if (item != null) {

				bool showTicketPurchase = false;

				if (item.TypeID == 1) {
					
					if (ticketEnabled && seasonEnabled) {
						
						if (UserTicket.Current == null) {

							showTicketPurchase = true;

						} else {

							var seasonCount = UserTicket.Current.Count (p => p.TypeID == 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);
							var eventCount = UserTicket.Current.Count (p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));

							showTicketPurchase = seasonCount == 0 && eventCount == 0;
						}
					
					} else if (ticketEnabled && !seasonEnabled) { 
						
						if (UserTicket.Current == null) {

							showTicketPurchase = true;

						} else {
							
							showTicketPurchase = UserTicket.Current.Count (p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID)) == 0;
						}
					
					}

				} else if (item.TypeID == 2) {

					if (ticketEnabled && seasonEnabled) { 

						if (UserTicket.Current == null) {

							showTicketPurchase = true;

						} else {
							
							var seasonCount = UserTicket.Current.Count (p => p.TypeID == 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);
							var eventCount = UserTicket.Current.Count (p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
							
							showTicketPurchase = seasonCount == 0 && eventCount == 0;
						}
					
					} else if (ticketEnabled && !seasonEnabled) { 

						if (UserTicket.Current == null) {

							showTicketPurchase = true;

						} else {
								
							showTicketPurchase = UserTicket.Current.Count (p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID)) == 0;
						}
					}
				}

				// Only users of type 4 can be offered a purchase. For them, DisableSeasonTicket or
				// IsTicketed recomputes the result from event tickets alone and overrides the
				// checks above. Example: TypeID 1 with both flags on, and the user holds a season
				// ticket, so the result is false. If IsTicketed and there is no ticket for this
				// event, it becomes true.
				if (User.Current.UserType.UserTypeID != 4) {

					showTicketPurchase = false;

				}else if (item.DisableSeasonTicket || item.IsTicketed) {

					showTicketPurchase = UserTicket.Current == null || UserTicket.Current.Count (p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID)) == 0;
				}

				// Every check from here on can only clear the result, so these must follow the
				// recomputation above.
				if (UserTicket.Current != null) {

					// TypeID 10 league tickets carry a date range. One whose StartDate to EndDate
					// span includes the event's DateTime, bounds inclusive, suppresses the
					// purchase. Tickets without both dates, and events with a default DateTime,
					// are skipped.
					var ticketCount = UserTicket.Current.Count (p => p.TypeID == 10 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);

					if (ticketCount > 0) {

						var tickets = UserTicket.Current.Where (p => p.TypeID == 10 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID).ToList ();

						foreach (var ticket in tickets) {
							
							if(ticket.StartDate != null && ticket.EndDate != null){
								
								if (item.DateTime != default(DateTime)) {

									if (ticket.StartDate <= item.DateTime && ticket.EndDate >= item.DateTime) {

										showTicketPurchase = false;

										break;
									}
								}
							}
						}
					}
				}

				// A secure-scoring event that already has the golfer or scorer matching its
				// SecureScoringType needs no purchase.
				if (item.SecureScoring) {

					switch (item.SecureScoringType) {

						case Event.ScoringType.Golfer:
							
							if (item.HasSecureGolfer) {

								showTicketPurchase = false;
							}

							break;
						
						case Event.ScoringType.Scorer:
					
							if (item.HasSecureScorer) {
						
								showTicketPurchase = false;
							}

							break;
					}
				}

				if (item.IsFree) {

					showTicketPurchase = false;
				}

				// Both the user's email and each official are lower-cased and trimmed, so case and
				// surrounding spaces don't affect the match.
				var email = User.Current.Email.ToLower().Trim();

				foreach (var official in item.Officials) {

					if (official.ToLower().Trim() == email) {

						showTicketPurchase = false;

						break;
					}
				}
					
				if (showTicketPurchase) {

					// These App flags and the saved navigation stack record the purchase in
					// progress. The purchase page is shown modally inside its own navigation page.
					App.CurrentApp.Purchasing = true;
					App.CurrentApp.PurchaseMainEventPage = true;
					App.CurrentApp.PurchaseEvent = item;

					PageExtensions.SaveNavigationStack (this.Navigation);

					this.Navigation.PushModalAsync (new TicketPurchasePageExtended (item, seasonEnabled).AsNavigationPage ());

				} else {

					this.Navigation.PushAsync (new EventPage (item, true));
				}
			}

			// Clearing the selection lets the same row be tapped again. If this raises the handler
			// once more, the null check above skips straight here.
			lstEvent.SelectedItem = null;
		}

		void BtnPast_Clicked(object sender, EventArgs e)
		{
			eventTypeShown = (int)Event.RelativeTime.Past;
			ConfigureEventButtons ();
		}

		void BtnToday_Clicked(object sender, EventArgs e)
		{
			eventTypeShown = (int)Event.RelativeTime.Live;
			ConfigureEventButtons ();
		}

		void BtnUpcoming_Clicked(object sender, EventArgs e)
		{
			eventTypeShown = (int)Event.RelativeTime.Future;
			ConfigureEventButtons ();
		}

		/// <summary>
		/// With autoChange, the first tab with events wins, in the order today, upcoming, past, so
		/// an empty load lands on past.
		/// </summary>
		void ConfigureEvents(bool autoChange)
		{
			if (autoChange) {
				
				if (todayEvents.Count () > 0) {

					eventTypeShown = (int)Event.RelativeTime.Live;

				} else if (futureEvents.Count () > 0) {

					eventTypeShown = (int)Event.RelativeTime.Future;

				} else {
					
					eventTypeShown = (int)Event.RelativeTime.Past;
				}

			}

			ConfigureEventButtons ();
		}

		void ConfigureEventButtons()
		{
			// Requires Buttons in row 0, columns 0 to 2 of grdFilterEvents, for past, today and
			// upcoming; a missing one makes the property sets below throw.
			var leftButton = grdFilterEvents.Children.Where (c => Grid.GetRow (c) == 0 && Grid.GetColumn (c) == 0).FirstOrDefault() as Button;
			var middleButton = grdFilterEvents.Children.Where (c => Grid.GetRow (c) == 0 && Grid.GetColumn (c) == 1).FirstOrDefault() as Button;
			var rightButton = grdFilterEvents.Children.Where (c => Grid.GetRow (c) == 0 && Grid.GetColumn (c) == 2).FirstOrDefault() as Button;

			if (eventTypeShown == (int)Event.RelativeTime.Past) {

				leftButton.BackgroundColor = App.CurrentApp.Theme.ActionColor;
				leftButton.TextColor = Color.White;

				middleButton.BackgroundColor = Color.Transparent;
				middleButton.TextColor = App.CurrentApp.Theme.ActionColor;

				rightButton.BackgroundColor = Color.Transparent;
				rightButton.TextColor = App.CurrentApp.Theme.ActionColor;

				lstEvent.ItemsSource = pastEvents;

			} else if (eventTypeShown == (int)Event.RelativeTime.Live) {

				leftButton.BackgroundColor = Color.Transparent;
				leftButton.TextColor = App.CurrentApp.Theme.ActionColor;

				middleButton.BackgroundColor = App.CurrentApp.Theme.ActionColor;
				middleButton.TextColor = Color.White;

				rightButton.BackgroundColor = Color.Transparent;
				rightButton.TextColor = App.CurrentApp.Theme.ActionColor;

				lstEvent.ItemsSource = todayEvents;

			} else if (eventTypeShown == (int)Event.RelativeTime.Future) {

				leftButton.BackgroundColor = Color.Transparent;
				leftButton.TextColor = App.CurrentApp.Theme.ActionColor;

				middleButton.BackgroundColor = Color.Transparent;
				middleButton.TextColor = App.CurrentApp.Theme.ActionColor;

				rightButton.BackgroundColor = App.CurrentApp.Theme.ActionColor;
				rightButton.TextColor = Color.White;

				lstEvent.ItemsSource = futureEvents;
			}

		}

		/// <summary>
		/// Loads the next page when the last row of the past or upcoming tab appears, matched by
		/// EventID. The offset is the tab's own count: with 12 past events shown,
		/// ListEvents(league, 50, 12) is requested, or the search with offset 12 when there is
		/// text.
		/// </summary>
		async void Handle_ItemAppearing (object sender, ItemVisibilityEventArgs e)
		{
			var item = e.Item as Event;

			if (eventTypeShown == (int)Event.RelativeTime.Past && !pastComplete) {

				if (pastEvents != null && pastEvents.Count > 0 && pastEvents.Last ().EventID == item.EventID) {
					
					await Navigation.PushPopupAsync (new WaitPage ("Fetching events"));

					IEnumerable<Event> response = null;
					var text = sbEvent.Text;

				    if (string.IsNullOrEmpty (text)) {

						response = await WebService.ListEvents (App.CurrentApp.Theme.League, 50, pastEvents.Count ());

					} else {

						response = await WebService.ListEventsSearch (App.CurrentApp.Theme.League, text, pastEvents.Count());

					}

					if (App.CurrentApp.DuplicateFound) {
							return;
					}

					await Navigation.PopPopupAsync ();

					// Only events of the shown tab's kind are kept from this page.
					ProcessListEventsUpdatedResponse (response, true);

					if (!response.Any (ev => ev.RelativeTimeID == (int)Event.RelativeTime.Past)) {
						// A page with no events of this tab's kind marks the list complete: each
						// kind is paged on its own, so no later page holds any.
						pastComplete = true;
					}
				}


			} else if (eventTypeShown == (int)Event.RelativeTime.Future && !futureComplete) {

				if (futureEvents != null && futureEvents.Count > 0 && futureEvents.Last ().EventID == item.EventID) {
					
					await Navigation.PushPopupAsync (new WaitPage ("Fetching events"));

					IEnumerable<Event> response = null;
					var text = sbEvent.Text;

					if (string.IsNullOrEmpty (text)) {

						response = await WebService.ListEvents (App.CurrentApp.Theme.League, 50, futureEvents.Count ());

					} else {

						response = await WebService.ListEventsSearch (App.CurrentApp.Theme.League, text, futureEvents.Count());

					}

					if (App.CurrentApp.DuplicateFound) {
						return;
					}

					await Navigation.PopPopupAsync ();

					ProcessListEventsUpdatedResponse (response, true);

					if (!response.Any (ev => ev.RelativeTimeID == (int)Event.RelativeTime.Future)) {
						futureComplete = true;
					}
				}

			}

		}

		/// <summary>
		/// Appends the page to whichever tab is shown when it runs, sorted within the page like the
		/// first load. Events of other kinds are dropped, and the today tab is never extended.
		/// </summary>
		void ProcessListEventsUpdatedResponse (IEnumerable<Event> response, bool autoChange)
		{
			if (eventTypeShown == (int)Event.RelativeTime.Past) {

				var items = response.Where(e => e.RelativeTimeID == (int)Event.RelativeTime.Past).OrderByDescending(e => e.DateTime).ToList();

				pastEvents.AddRange(items);

			} else if (eventTypeShown == (int)Event.RelativeTime.Future) {

				var items = response.Where(e => e.RelativeTimeID == (int)Event.RelativeTime.Future).OrderBy(e => e.DateTime).ToList();

				futureEvents.AddRange(items);
			}

			lstEvent.IsRefreshing = false;
		}
	}
}
