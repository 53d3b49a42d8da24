/*
 * Hosts an event's leaderboards as swipeable children of a carousel, one page per leaderboard.
 * OnAppeared loads them once: a wait popup is shown, the leaderboard list is fetched, then each
 * leaderboard's HTML in turn, and a child page is built for each result with its class chosen by
 * leaderboard type. RoundIndex is shared by the children. Each time the current child changes,
 * that child's OnAppeared runs so it can catch up with the shared round.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using HtmlAgilityPack;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page {
    public partial class EventLeaderboardsPage : CarouselPage, IApperable {
        Event event_;
        IEnumerable<EventLeaderboardHtml> eventLeaderboards;

        public IEnumerable<EventLeaderboardHtml> EventLeaderboards {
            get { return eventLeaderboards; }
        }
        /// <summary>
        /// Starts at "0", which the leaderboard pages treat as All Rounds.
        /// </summary>
        public string RoundIndex { get; set; }

        public EventLeaderboardsPage(Event event_) {
            InitializeComponent();
            this.event_ = event_;
            if(this.event_ != null) {
                Title = this.event_.Name;
            }
            NavigationPage.SetBackButtonTitle(this,string.Empty);
            RoundIndex = "0";
            CurrentPageChanged += Handle_CurrentPageChanged;
        }

        public void OnAppeared() {
            if(eventLeaderboards == null) {
                GetEventLeaderboards_Requested(this,EventArgs.Empty);
            }
        }

        void ProcessGetEventLeaderboardsResponse(IEnumerable<EventLeaderboardHtml> response) {
            // Assigned before the children are built, because each leaderboard page's constructor
            // reads EventLeaderboards to find its own position.
            eventLeaderboards = response;
            Children.Clear();
            foreach(var leaderboard in eventLeaderboards) {
                // Types other than the four listed fall back to the general EventLeaderboardPage.
                if(leaderboard.EventLeaderboard.Type == "match_points") {
                    Children.Add(new EventLeaderboardMatchPointsPage(leaderboard,this));
                }
                else if(leaderboard.EventLeaderboard.Type == "match_status") {
                    Children.Add(new EventLeaderboardMatchStatusPage(leaderboard,this));
                }
                else if(leaderboard.EventLeaderboard.Type == "skins") {
                    Children.Add(new EventLeaderboardSkinsPage(leaderboard,this));
                }
                else if(leaderboard.EventLeaderboard.Type == "contest") {
                    Children.Add(new EventLeaderboardContestPage(leaderboard,this));
                }
                else {
                    Children.Add(new EventLeaderboardPage(leaderboard,this));
                }
            }
        }

        async void GetEventLeaderboards_Requested(object sender,EventArgs e) {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event leaderboards"),true);
            var leaderboardsResponse = new List<EventLeaderboardHtml>();
            var leaderboards = await API.WebService.GetEventLeaderboards(event_);
            
            // Leaderboards are fetched one after another; null results are left out, so there may
            // be fewer children than leaderboards listed.
            foreach(var leaderboard in leaderboards) {
                // On a duplicate the method returns before the popup is popped and before any
                // children are built.
                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }
                var leaderboardResponse = await API.WebService.GetEventLeaderboardHtml(leaderboard);
                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }
                if(leaderboardResponse != null) {
                    leaderboardsResponse.Add(leaderboardResponse);
                }
            }
            await Navigation.PopPopupAsync(true);
            ProcessGetEventLeaderboardsResponse(leaderboardsResponse);
        }

        private void Handle_CurrentPageChanged(object sender,EventArgs e) {
            // Only children that implement IApperable are told they have appeared.
            var page = CurrentPage as IApperable;
            if(page != null) {
                page.OnAppeared();
            }
        }
    }
}
