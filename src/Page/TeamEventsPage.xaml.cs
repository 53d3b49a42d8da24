/*
 * Shows a school's events in a list split into Past, Today and Upcoming tabs, loads them in pages
 * from the web service and decides, when a row is tapped, whether the user must buy a ticket
 * before opening the event. Building the page fetches the ticket settings, and their result starts
 * the first event load. Each load sorts the response into three collections, and the selected tab
 * decides which of them the list is bound to. A search swaps in fresh collections, while the saved
 * references keep the unfiltered set for when the search box is cleared. Scrolling to the last row
 * of the Past or Upcoming tab requests the next page at an offset equal to that tab's count, until
 * a page brings none of that kind.
 */
using System;
using System.Collections.Generic;
using CYDEVEX.Extensions;
using System.Collections.ObjectModel;
using System.Linq;
using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class TeamEventsPage : ContentPage
    {
        #region Fields
        
        /// <summary>
        /// League-level ticketing flag from the web service, false when the theme doesn't use
        /// ticketing. Together with seasonEnabled it decides which owned tickets count in
        /// Event_ItemSelected.
        /// </summary>
        bool ticketEnabled;
        bool seasonEnabled;

        /// <summary>
        /// Holds the RelativeTime value of the selected tab. ConfigureEventButtons binds the list
        /// from it, and the paging code branches on it.
        /// </summary>
        int eventTypeShown;
        School school;

        /// <summary>
        /// Set once a page comes back with no past events, which stops Handle_ItemAppearing from
        /// asking for more on that tab; futureComplete does the same for Upcoming.
        /// </summary>
        bool pastComplete;
        bool futureComplete;

        List<Event> events;
        
        /// <summary>
        /// Bound to the list one at a time by ConfigureEventButtons. Search and refresh replace
        /// these with new objects rather than clearing them, so the list's ItemsSource has to be
        /// set again afterwards.
        /// </summary>
        ObservableCollection<Event> pastEvents = new ObservableCollection<Event>();
        ObservableCollection<Event> todayEvents = new ObservableCollection<Event>();
        ObservableCollection<Event> futureEvents = new ObservableCollection<Event>();

        /// <summary>
        /// After an unfiltered load these refer to the very same collection objects as the three
        /// above, so pages appended while no search is active land in them too. A search assigns
        /// new objects to the live fields and leaves these holding the unfiltered set.
        /// </summary>
        ObservableCollection<Event> savedPastEvents = new ObservableCollection<Event>();
        ObservableCollection<Event> savedTodayEvents = new ObservableCollection<Event>();
        ObservableCollection<Event> savedFutureEvents = new ObservableCollection<Event>();
        #endregion

        #region Constructors

        public TeamEventsPage(School school)
        {
            this.InitializeComponent();
            this.school = school;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            // Cleared on entry; Event_ItemSelected sets it again just before opening the purchase
            // page.
            App.CurrentApp.Purchasing = false;
            
            sbEvent.HeightRequest = 40;
            // Starts the chain of ticket settings followed by the event list without awaiting it;
            // events are loaded once both ticket flags are stored.
            TickedEnabled_Requested(this, EventArgs.Empty);
        }

        void ProcessTickedEnabledResponse(bool leagueEnabled, bool seasonEnabled)
        {
            ticketEnabled = leagueEnabled;
            this.seasonEnabled = seasonEnabled;

            // Loading events only after the flags are stored means the list is filled only once
            // Event_ItemSelected has the flags it reads.
            ListEvents_Requested(this, EventArgs.Empty);
        }

        #endregion

        #region Event Handlers

        async void TickedEnabled_Requested(object sender, EventArgs e)
        {
            if (App.CurrentApp.Theme.UseTicketing)
            {
                // The wait popup covers all three web calls and is removed before the flags are
                // processed.
                await Navigation.PushPopupAsync(new WaitPage("Fetching ticket settings"));

                await WebService.ListUserTickets();
                var leagueEnabled = await WebService.TicketEnabled(App.CurrentApp.Theme.League);
                var seasonEnabled = await WebService.SeasonTicketEnabled(App.CurrentApp.Theme.League);

                // On a reported duplicate the method stops here, and no events are requested.
                if (App.CurrentApp.DuplicateFound)
                    return;

                await Navigation.PopPopupAsync();

                ProcessTickedEnabledResponse(leagueEnabled, seasonEnabled);
            }
            else
            {
                // With theme ticketing off, both flags are false, so the type 1 and type 2 checks
                // in Event_ItemSelected leave needsTicket false.
                ProcessTickedEnabledResponse(false, false);
            }
        }

        void ProcessListEventsResponse(IEnumerable<Event> allEvents, bool autoChange)
        {
            events = allEvents.ToList();

            // Past events are newest first, Today and Upcoming soonest first. AddRange appends to
            // whatever the collections already hold, so callers replace them with empty ones
            // before a fresh load; the first load appends into the empty ones made by the field
            // initialisers.
            pastEvents.AddRange(events.Where(e => e.RelativeTimeID == (int)Event.RelativeTime.Past).OrderByDescending(e => e.DateTime).ToList());
            todayEvents.AddRange(events.Where(e => e.RelativeTimeID == (int)Event.RelativeTime.Live).OrderBy(e => e.DateTime).ToList());
            futureEvents.AddRange(events.Where(e => e.RelativeTimeID == (int)Event.RelativeTime.Future).OrderBy(e => e.DateTime).ToList());

            if (autoChange)
            {
                // Plain reference assignment: after this, the saved and the live fields name the
                // same objects.
                savedPastEvents = pastEvents;
                savedTodayEvents = todayEvents;
                savedFutureEvents = futureEvents;
            }
      
            // Turns off the list's refresh indicator once the new data is in.
            lstEvent.IsRefreshing = false;
            // With autoChange true the tab is chosen from the data; with false the user's current
            // tab stays.
            ConfigureEvents(autoChange);
        }

        async void ListEvents_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching events"));
            // Asks for the first page, 25 events at offset 0; Handle_ItemAppearing later passes a
            // tab's count as the offset.
            var response = await WebService.ListSchoolEvents(school, 25, 0);
            await Navigation.PopPopupAsync();

            if (App.CurrentApp.DuplicateFound)
                return;

            // autoChange true re-saves the unfiltered collections and lets ConfigureEvents choose
            // the tab.
            ProcessListEventsResponse(response, true);
        }

        async void Search_SearchButtonPressed(object sender, EventArgs e)
        {
            var searchValue = sbEvent.Text;
            // Blank or whitespace-only text is ignored and the current results stay.
            if (string.IsNullOrWhiteSpace(searchValue))
                return;

            await Navigation.PushPopupAsync(new WaitPage("Searching events"));
            // The search call takes an offset only, starting at 0 here.
            var response = await WebService.ListSchoolEventsSearch(school, searchValue, 0);

            if (App.CurrentApp.DuplicateFound)
                return;

            // New objects instead of Clear(), because the saved unfiltered collections may be
            // these same objects and must keep their contents.
            pastEvents = new ObservableCollection<Event>();
            todayEvents = new ObservableCollection<Event>();
            futureEvents = new ObservableCollection<Event>();

            pastComplete = false;
            futureComplete = false;

            await Navigation.PopPopupAsync();

            // autoChange false keeps the current tab and leaves the saved collections as they are.
            ProcessListEventsResponse(response, false);
        }

        void RefreshPage(object sender, EventArgs e)
        {
            // Resets the collections and the end-of-data flags, then reloads through whichever
            // path matches the search box, so a refresh during a search repeats the search.
            pastEvents = new ObservableCollection<Event>();
            todayEvents = new ObservableCollection<Event>();
            futureEvents = new ObservableCollection<Event>();

            pastComplete = false;
            futureComplete = false;

            if (string.IsNullOrWhiteSpace(sbEvent.Text))
            {
                // Passing null as EventArgs works because neither handler reads its arguments.
                ListEvents_Requested(this, null);
            }
            else
            {
                Search_SearchButtonPressed(this, null);
            }
        }

        void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a null or empty value restores the saved lists; text made only of spaces leaves
            // the current results in place.
            if (e.NewTextValue == null || e.NewTextValue == string.Empty)
            {
                // Clearing the search box puts back the saved unfiltered collections with no
                // network call, free to page on again. The tab stays as it was because autoChange
                // is false.
                pastEvents = savedPastEvents;
                todayEvents = savedTodayEvents;
                futureEvents = savedFutureEvents;
                pastComplete = false;
                futureComplete = false;
                ConfigureEvents(false);
            }
        }

        void Event_ItemSelected(object sender, EventArgs e)
        {
            // The type pattern fails on null, so a cleared selection skips straight to the last
            // line.
            if (lstEvent.SelectedItem is Event item)
            {
                // needsTicket is built in stages, and each later stage may overwrite the earlier
                // ones, so their order decides the outcome.
                bool needsTicket = false;

                switch (item.TypeID)
                {
                    // With both flags on, either a season ticket (TypeID 0) for the theme's league
                    // or an event ticket (any other TypeID) for this EventID is enough. With
                    // ticketing only, an event ticket is required; with ticketing off, nothing is
                    // needed at this stage. Type IDs other than 1 and 2 skip this stage.
                    case 1:
                        if (ticketEnabled && seasonEnabled)
                        {
                            if (UserTicket.Current == null)
                            {
                                needsTicket = true;
                            }
                            else
                            {
                                var countSeasonTickets = UserTicket.Current.Count(p => p.TypeID == 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);
                                // EventID is converted to long to compare it with TicketForID.
                                var countEventTickets = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
                                needsTicket = countSeasonTickets == 0 && countEventTickets == 0;
                            }
                        }
                        else if (ticketEnabled && !seasonEnabled)
                        {
                            if (UserTicket.Current == null)
                            {
                                needsTicket = true;
                            }
                            else
                            {
                                var countEventTickets = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
                                needsTicket = countEventTickets == 0;
                            }
                        }

                        break;
                    // Same rules as case 1.
                    case 2:
                        if (ticketEnabled && seasonEnabled)
                        {
                            if (UserTicket.Current == null)
                            {
                                needsTicket = true;
                            }
                            else
                            {
                                var countSeasonTickets = UserTicket.Current.Count(p => p.TypeID == 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);
                                var countEventTickets = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
                                needsTicket = countSeasonTickets == 0 && countEventTickets == 0;
                            }
                        }
                        else if (ticketEnabled && !seasonEnabled)
                        {
                            if (UserTicket.Current == null)
                            {
                                needsTicket = true;
                            }
                            else
                            {
                                var countEventTickets = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
                                needsTicket = countEventTickets == 0;
                            }
                        }

                        break;
                }

                // Users whose type ID isn't 4 end up never needing a ticket, since the later
                // stages only clear the flag. For type 4, an event that disables season tickets or
                // is ticketed is decided from event tickets alone, even with the ticketing flags
                // off. Example: both flags on, a league season ticket but no event ticket, and
                // IsTicketed true; the switch gives false, this branch gives true.
                if (User.Current.UserType.UserTypeID != 4)
                {
                    needsTicket = false;
                }
                else if (item.DisableSeasonTicket == true || item.IsTicketed == true)
                {
                    if (UserTicket.Current == null)
                    {
                        needsTicket = true;
                    }
                    else
                    {
                        var countEventTickets = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
                        needsTicket = countEventTickets == 0;
                    }
                }

                // Custom tickets (TypeID 10) for the league waive the ticket when the event's time
                // lies within a ticket's start and end, both ends included. A ticket missing
                // either date, or an event whose DateTime is the default, gives no waiver, and the
                // first match ends the loop.
                if (UserTicket.Current != null)
                {
                    var countCustomTickets = UserTicket.Current.Count(p => p.TypeID == 10 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);

                    if (countCustomTickets > 0)
                    {
                        foreach (var ticket in UserTicket.Current.Where(p => p.TypeID == 10 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID).ToList())
                        {
                            if (ticket.StartDate != null)
                            {
                                if (ticket.EndDate != null)
                                {
                                    if (item.DateTime != default(DateTime))
                                    {
                                        if (ticket.StartDate <= item.DateTime && ticket.EndDate >= item.DateTime)
                                        {
                                            needsTicket = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // With secure scoring, a user already holding the matching golfer or scorer role
                // opens the event freely; other scoring types change nothing.
                if (item.SecureScoring == true)
                {
                    switch (item.SecureScoringType)
                    {
                        case Event.ScoringType.Golfer:
                            if (item.HasSecureGolfer == true)
                            {
                                needsTicket = false;
                            }
                            break;
                        case Event.ScoringType.Scorer:
                            if (item.HasSecureScorer == true)
                            {
                                needsTicket = false;
                            }
                            break;
                    }
                }

                if (item.IsFree == true)
                {
                    needsTicket = false;
                }

                // Officials are matched by email after both sides are lower-cased and trimmed, so
                // a listed official doesn't have to buy.
                var email = User.Current.Email.ToLower().Trim();
                foreach (var official in item.Officials)
                {
                    if (official.ToLower().Trim() == email)
                    {
                        needsTicket = false;
                        break;
                    }
                }

                if (needsTicket == true)
                {
                    // Purchase state lives on App.CurrentApp and is filled before the purchase
                    // page, wrapped in its own navigation page, is pushed modally.
                    App.CurrentApp.Purchasing = true;

                    App.CurrentApp.PurchaseMainEventPage = false;
                    App.CurrentApp.PurchaseEvent = item;

                    Navigation.PushModalAsync(new TicketPurchasePageExtended(item, seasonEnabled).AsNavigationPage(null, null));
                }
                else
                {
                    Navigation.PushAsync(new EventPage(item, true));
                }
            }
            // Clearing the selection lets the same row be tapped again.
            lstEvent.SelectedItem = null;
        }

        void BtnPast_Clicked(object sender, EventArgs e)
        {
            // Tab buttons only change the bound collection and styling; they don't fetch anything.
            eventTypeShown = (int)Event.RelativeTime.Past;
            ConfigureEventButtons();
        }

        void BtnToday_Clicked(object sender, EventArgs e)
        {
            eventTypeShown = (int)Event.RelativeTime.Live;
            ConfigureEventButtons();
        }

        void BtnUpcoming_Clicked(object sender, EventArgs e)
        {
            eventTypeShown = (int)Event.RelativeTime.Future;
            ConfigureEventButtons();
        }

        #endregion

        #region Methods

        void ConfigureEvents(bool autoChange)
        {
            if (autoChange == true)
            {
                // Picks Today if it has any event, otherwise Upcoming if it has any, otherwise
                // Past. Example: 0 today and 3 upcoming gives Upcoming, even with 20 past events.
                if (todayEvents.Count() > 0)
                {
                    eventTypeShown = (int)Event.RelativeTime.Live;
                }
                else if (futureEvents.Count() > 0)
                {
                    eventTypeShown = (int)Event.RelativeTime.Future;
                }
                else 
                {
                    eventTypeShown = (int)Event.RelativeTime.Past;
                }
            }

            ConfigureEventButtons();
        }

        void ConfigureEventButtons()
        {
            // The tab buttons are found by grid position: row 0, columns 0, 1 and 2 must be Past,
            // Today and Upcoming, so rearranging them in the XAML changes which button gets which
            // style.
            var btnPast = (Button)grdFilterEvents.Children.Where(c => Grid.GetRow(c) == 0 && Grid.GetColumn(c) == 0).FirstOrDefault();
            var btnToday = (Button)grdFilterEvents.Children.Where(c => Grid.GetRow(c) == 0 && Grid.GetColumn(c) == 1).FirstOrDefault();
            var btnUpcoming = (Button)grdFilterEvents.Children.Where(c => Grid.GetRow(c) == 0 && Grid.GetColumn(c) == 2).FirstOrDefault();

            // The selected tab gets an action-colour background with white text, and the other two
            // go transparent with action-colour text. Binding here picks up any new collection
            // object that a search or refresh assigned.
            if (eventTypeShown == (int)Event.RelativeTime.Past)
            {
                btnPast.BackgroundColor = App.CurrentApp.Theme.ActionColor;
                btnPast.TextColor = Color.White;

                btnToday.BackgroundColor = Color.Transparent;
                btnToday.TextColor = App.CurrentApp.Theme.ActionColor;

                btnUpcoming.BackgroundColor = Color.Transparent;
                btnUpcoming.TextColor = App.CurrentApp.Theme.ActionColor;

                lstEvent.ItemsSource = pastEvents;
            }
            else if (eventTypeShown == (int)Event.RelativeTime.Live)
            {
                btnPast.BackgroundColor = Color.Transparent;
                btnPast.TextColor = App.CurrentApp.Theme.ActionColor;

                btnToday.BackgroundColor = App.CurrentApp.Theme.ActionColor;
                btnToday.TextColor = Color.White;

                btnUpcoming.BackgroundColor = Color.Transparent;
                btnUpcoming.TextColor = App.CurrentApp.Theme.ActionColor;

                lstEvent.ItemsSource = todayEvents;
            }
            else if (eventTypeShown == (int)Event.RelativeTime.Future)
            {
                btnPast.BackgroundColor = Color.Transparent;
                btnPast.TextColor = App.CurrentApp.Theme.ActionColor;

                btnToday.BackgroundColor = Color.Transparent;
                btnToday.TextColor = App.CurrentApp.Theme.ActionColor;

                btnUpcoming.BackgroundColor = App.CurrentApp.Theme.ActionColor;
                btnUpcoming.TextColor = Color.White;

                lstEvent.ItemsSource = futureEvents;
            }
        }
        
        /// <summary>
        /// When the appearing row is the last one of the Past or Upcoming collection, matched by
        /// EventID, and that tab isn't complete, the next page is requested. Today has no branch
        /// here, so it never pages.
        /// </summary>
        async void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var eventItem = (Event)e.Item;

            if (eventTypeShown == (int)Event.RelativeTime.Past && pastComplete == false)
            {
                if (pastEvents != null)
                {
                    if (pastEvents.Count > 0)
                    {
                        if (pastEvents.Last().EventID == eventItem.EventID)
                        {
                            await Navigation.PushPopupAsync(new WaitPage("Fetching events"));
                            
                            IEnumerable<Event> response;
                            
                            var search = sbEvent.Text;
                            // Empty search text continues the plain listing; otherwise the search
                            // is continued with the same text.
                            if (string.IsNullOrEmpty(search))
                            {
                                // The offset is the tab's current count. Example: with 25 past
                                // events held, the next request starts at 25.
                                response = await WebService.ListSchoolEvents(school, 25, pastEvents.Count());
                            }
                            else 
                            {
                                response = await WebService.ListSchoolEventsSearch(school, search, pastEvents.Count());
                            }
                            
                            if (App.CurrentApp.DuplicateFound)
                                return;

                            await Navigation.PopPopupAsync();

                            ProcessListEventsUpdatedResponse(response, true);

                            // A page without events of this tab's kind marks this tab as complete
                            // and stops further requests. A search, refresh or cleared search box
                            // resets the flag.
                            if (!response.Any(ev => ev.RelativeTimeID == (int)Event.RelativeTime.Past))
                            {
                                pastComplete = true;
                            }
                        }
                    }
                }

            }
            else if (eventTypeShown == (int)Event.RelativeTime.Future && futureComplete == false)
            {
                if (futureEvents != null)
                {
                    if (futureEvents.Count > 0)
                    {
                        if (futureEvents.Last().EventID == eventItem.EventID)
                        {
                            await Navigation.PushPopupAsync(new WaitPage("Fetching events"));

                            IEnumerable<Event> response;

                            var search = sbEvent.Text;
                            if (string.IsNullOrEmpty(search))
                            {
                                response = await WebService.ListSchoolEvents(school, 25, futureEvents.Count());
                            }
                            else
                            {
                                response = await WebService.ListSchoolEventsSearch(school, search, futureEvents.Count());
                            }

                            if (App.CurrentApp.DuplicateFound)
                                return;

                            await Navigation.PopPopupAsync();

                            ProcessListEventsUpdatedResponse(response, true);

                            // Same end-of-data check as the Past branch, applied to Upcoming.
                            if (!response.Any(ev => ev.RelativeTimeID == (int)Event.RelativeTime.Future))
                            {
                                futureComplete = true;
                            }
                        }
                    }
                }

            }
        }
        
        /// <summary>
        /// Appends only events of the visible tab's kind and drops the rest of the page. Example:
        /// on Past with a page of 10 past and 15 upcoming events, the 10 are added after the held
        /// ones and the 15 are discarded.
        /// </summary>
        void ProcessListEventsUpdatedResponse(IEnumerable<Event> response, bool autoChange)
        {
            if (eventTypeShown == (int)Event.RelativeTime.Past)
            {
                var newPastEvents = response.Where(e => e.RelativeTimeID == (int)Event.RelativeTime.Past).OrderByDescending(e => e.DateTime).ToList();
                // Sorting applies within the new page only; its rows go after the existing ones.
                pastEvents.AddRange(newPastEvents);
            }
            else if (eventTypeShown == (int)Event.RelativeTime.Future)
            {
                var newFutureEvents = response.Where(e => e.RelativeTimeID == (int)Event.RelativeTime.Future).OrderBy(e => e.DateTime).ToList();
                futureEvents.AddRange(newFutureEvents);
            }

            lstEvent.IsRefreshing = false;
        }

        #endregion
    }
}
