/*
 * Shows an event's heading and a menu of actions, built from the event's permission flags and the
 * user's manager status, and routes each picked item to a page or a tab. The constructor either
 * fills the menu from the event it was given or first refreshes the event from the web service.
 * ProcessEventMetaData numbers every menu item by position, and PageItem_ItemSelected passes that
 * number less one to EventTabbedPage, so menu order and tab order must stay in step.
 */
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPage : ContentPage
    {
        private Event event_;
        private bool seasonEnabled;
        private bool ticketEnabled;
        /// <summary>
        /// With fetchMetaData true the menu is built only after FetchEventMetaData finishes, and
        /// the labels keep the values of the event that was passed in.
        /// </summary>
        public EventPage(Event event_, bool fetchMetaData = false)
        {
            InitializeComponent();
            this.event_ = event_;
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            lblTitle.Text = this.event_.Name;
            lblDate.Text = this.event_.Date;
            lblCourse.Text = this.event_.CourseNames;
            lblIdentifier.Text = $"Event code: {this.event_.EventID}";

            if(fetchMetaData)
            {
                FetchEventMetaData();
            }
            else
            {
                ProcessEventMetaData();
            }
        }

        private async void FetchEventMetaData()
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event data"), true);
            // Replaces event_ with the server's copy, so the menu and later navigation use the
            // refreshed permission flags.
            event_ = await API.WebService.EventMetaData(event_);
            // The stored score id is cleared before the golfer id for this event is fetched and
            // stored on the current user.
            User.Current.CurrentEventGolferScoreForId = null;
            User.Current.CurrentEventGolferId = await API.WebService.GetEventGolferId(event_.EventID);
            // When a duplicate is flagged the wait popup is not popped and the menu is never
            // built.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            ProcessEventMetaData();
        }

        private void ProcessEventMetaData()
        {
            List<PageItem> pageItems = null;

            // Scoring events get a Score Round item; the TabIndex values set in the lists are
            // replaced by the numbering loop below.
            if (event_.CanScore)
            {
                pageItems = new List<PageItem>()
                {
                    new PageItem{ ImageSource = Images.ImageManager.Instance.CreateImageSource("info"), Title = "Information and Rules", TabIndex = 1},
                    new PageItem{ ImageSource = Images.ImageManager.Instance.CreateImageSource("pairings"), Title = "Pairings", TabIndex = 2 },
                    new PageItem{ ImageSource = Images.ImageManager.Instance.CreateImageSource("score_round"), Title = "Score Round", TabIndex = 3 },
                    new PageItem{ImageSource = Images.ImageManager.Instance.CreateImageSource("leaderboard"), Title = "Leaderboard", TabIndex = 4 },
                };
                if (event_.CanAttest)
                {
                    // Attest Scores goes before Leaderboard, as its tab does in EventTabbedPage.
                    pageItems.Insert(3, new PageItem { ImageSource = Images.ImageManager.Instance.CreateImageSource("event_scoring_attest"), Title = "Attest Scores", TabIndex = 1 });
                }
            }
            else
            {
                pageItems = new List<PageItem>()
                {
                    new PageItem{ ImageSource = Images.ImageManager.Instance.CreateImageSource("info"), Title = "Information and Rules", TabIndex = 1},
                    new PageItem{ ImageSource = Images.ImageManager.Instance.CreateImageSource("pairings"), Title = "Pairings", TabIndex = 2 },
                    new PageItem{ImageSource = Images.ImageManager.Instance.CreateImageSource("leaderboard"), Title = "Leaderboard", TabIndex = 4 }
                };

                if (event_.CanAttest)
                {
                    // Index 2 puts Attest Scores, or Unlock Scores below, just before Leaderboard;
                    // Unlock is offered only when the user cannot attest.
                    pageItems.Insert(2, new PageItem { ImageSource = Images.ImageManager.Instance.CreateImageSource("event_scoring_attest"), Title = "Attest Scores", TabIndex = 1 });
                }
                else if (event_.CanManagerAttest)
                {
                    PageItem add = new PageItem { ImageSource = Images.ImageManager.Instance.CreateImageSource("unlock"), Title = "Unlock Scores", TabIndex = 1 };
                    pageItems.Insert(2, add);
                }

                // Offered only for secure scoring that is not golfer-scored, the item is picked in
                // PageItem_ItemSelected by the word "scorer" in its title.
                if (event_.SecureScoring && event_.SecureScoringType != Event.ScoringType.Golfer)
                {
                    PageItem add = new PageItem { ImageSource = Images.ImageManager.Instance.CreateImageSource("score_round"), Title = "I want to be a scorer", TabIndex = 3 };
                    // With Attest or Unlock added the list holds four items and Insert(4) appends;
                    // otherwise it holds three and Add appends, so in both cases the item ends up
                    // last.
                    if (pageItems.Count > 3) 
                    {
                        pageItems.Insert(4, add);
                    }
                    else
                    {
                        pageItems.Add(add);
                    }
                }
            }

            User user = User.Current;

            // Membership in SecureManagers is matched on email, ignoring letter case, and adds
            // Edit, Manager Overrides and Event Log at the end.
            if(event_.SecureManagers != null)
            {
                bool found = false;
                foreach (string email in event_.SecureManagers)
                {
                    if (email.ToLower() == user.Email.ToLower())
                    {
                        found = true;
                        break;
                    }
                }

                if(found)
                {
                    PageItem add = new PageItem { ImageSource = Images.ImageManager.Instance.CreateImageSource("edit"), Title = "Edit" };
                    pageItems.Add(add);
                    add = new PageItem { ImageSource = Images.ImageManager.Instance.CreateImageSource("manager_override"), Title = "Manager Overrides (Edit Results)" };
                    pageItems.Add(add);
                    add = new PageItem { ImageSource = Images.ImageManager.Instance.CreateImageSource("event_log"), Title = "Event Log" };
                    pageItems.Add(add);
                }
            }

            // Renumbers every item by its 1-based position. For example, a scoring event with
            // attest becomes Info 1, Pairings 2, Score 3, Attest 4, Leaderboard 5, and Leaderboard
            // then opens tab 4, which matches EventTabbedPage's Home, Pairings, Score, Attest,
            // Leaderboard.
            for (int index = 1; index <= pageItems.Count; index++)
            {
                pageItems[index - 1].TabIndex = index;
            } 

            lstPageItems.ItemsSource = pageItems;
        }

        /// <summary>
        /// Returns whether the user must still pay for the event. Only TypeID 1 and 2 can require
        /// payment, and both use the same ticket rules; any other type stays false.
        /// </summary>
        private bool isPaymentRequired(Event item)
        {
            bool required = false;

            switch (item.TypeID)
            {
                case 1:
                    // With season and event tickets both enabled, a league ticket (TypeID 0 for
                    // the current league) or a ticket for this event is enough; no ticket list at
                    // all means payment is required.
                    if (ticketEnabled && seasonEnabled)
                    {
                        if (UserTicket.Current == null)
                        {
                            required = true;
                        }
                        else
                        {
                            int leagueTicketCnt = UserTicket.Current.Count(p => p.TypeID == 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);
                            int eventTicketCnt = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
                            required = leagueTicketCnt == 0 && eventTicketCnt == 0;
                        }
                    }
                    else if (ticketEnabled && !seasonEnabled)
                    {
                        if (UserTicket.Current == null)
                        {
                            required = true;
                        }
                        else
                        {
                            required = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID)) == 0;
                        }
                    }
                    break;
                case 2:
                    if (ticketEnabled && seasonEnabled)
                    {
                        if (UserTicket.Current == null)
                        {
                            required = true;
                        }
                        else
                        {
                            int leagueTicketCnt = UserTicket.Current.Count(p => p.TypeID == 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);
                            int eventTicketCnt = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID));
                            required = leagueTicketCnt == 0 && eventTicketCnt == 0;
                        }
                    }
                    else if (ticketEnabled && !seasonEnabled)
                    {
                        if (UserTicket.Current == null)
                        {
                            required = true;
                        }
                        else
                        {
                            required = UserTicket.Current.Count(p => p.TypeID != 0 && p.TicketForID == Convert.ToInt64(item.EventID)) == 0;
                        }
                    }
                    break;
            }

            // Any user whose type is not Golfer never has to pay.
            if(User.Current.UserType.UserTypeID != (int)UserType.Type.Golfer)
            {
                required = false;
            }

            // Secure scoring waives payment when the matching secure role is already filled:
            // HasSecureGolfer for golfer scoring, HasSecureScorer for scorer scoring.
            if(item.SecureScoring)
            {
                switch(item.SecureScoringType)
                {
                    case Event.ScoringType.Golfer:
                        if(item.HasSecureGolfer)
                        {
                            required = false;
                        }
                        break;
                    case Event.ScoringType.Scorer:
                        if(item.HasSecureScorer)
                        {
                            required = false;
                        }
                        break;
                }
            }

            return required;
        }

        private async void PageItem_ItemSelected(object sender, EventArgs e)
        {
            PageItem pageItem = lstPageItems.SelectedItem as PageItem;
            if (pageItem != null)
            {
                // Checked first, so the scorer request item opens ApprovalRequestPage modally
                // before any other title test. "Score Round" does not match because it lacks the
                // trailing "r".
                if(pageItem.Title.Contains("scorer"))
                {
                    await Navigation.PushModalAsync(new ApprovalRequestPage(event_).AsNavigationPage());
                }
                else if (pageItem.TargetType != null)
                {
                    ContentPage page = Activator.CreateInstance(pageItem.TargetType, event_) as ContentPage;
                    if(page != null)
                    {
                        await Navigation.PushAsync(page);
                    }
                }
                else
                {
                    MainPage mainPage = App.Current.MainPage as MainPage;

                    // Titles are matched by exact text or by substring, so renaming a menu item
                    // changes where it leads.
                    if(pageItem.Title == "Edit")
                    {
                        await Navigation.PushAsync(new EventEditPage(event_));
                    }
                    else if(pageItem.Title.Contains("Manager"))
                    {
                        // Manager overrides open only after the user confirms the warning.
                        if(await DisplayAlert("Warning", "All changes made will be recorded in the event log and made available to all managers.  Do you want to continue?", "Yes", "No"))
                        {
                            await Navigation.PushAsync(new EventManagerOverridePage(event_));
                        }
                    }
                    else if(pageItem.Title == "Information and Rules")
                    {
                        await Navigation.PushAsync(new EventInformationPage(event_));
                    }
                    else if(pageItem.Title.Contains("Log"))
                    {
                        await Navigation.PushAsync(new EventLogPage(event_));
                    }
                    else if(mainPage != null)
                    {
                        mainPage.Detail = new EventTabbedPage(event_, pageItem.TabIndex - 1);
                    }
                    else
                    {
                        await Navigation.PushAsync(new EventTabbedPage(event_, pageItem.TabIndex - 1));
                    }
                }
            }
            // Clearing the selection lets the same row be picked again.
            lstPageItems.SelectedItem = null;
        }
    }
}
