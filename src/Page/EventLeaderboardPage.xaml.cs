/*
 * Shows one leaderboard of an event as a list inside the carousel of EventLeaderboardsPage, with
 * pickers to jump to a sibling leaderboard or to filter by round. The constructor fills both
 * pickers and the list from the HTML result it is given. After that, choosing a round records it
 * on the leaderboard and on the parent, then fetches the leaderboard again. The parent's
 * RoundIndex is the shared state: OnAppeared reads it when the carousel shows this page, so each
 * sibling follows the round last chosen on any of them. Fetches are kept to one at a time by the
 * list's IsRefreshing flag.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using HtmlAgilityPack;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
namespace CYDEVEX.Page {
    public partial class EventLeaderboardPage : ContentPage, IApperable {
        /// <summary>
        /// Replaced by each non-null fetch result; its EventLeaderboard carries the RoundIndex that
        /// the next request sends.
        /// </summary>
        EventLeaderboardHtml eventLeaderboard;
        EventLeaderboardsPage parent;
        EventBanner banner;
        /// <summary>
        /// Position of this page's leaderboard in the parent's list, and so also in the leaderboard
        /// picker.
        /// </summary>
        int parentIndex;

        public EventLeaderboardPage(EventLeaderboardHtml eventLeaderboard, EventLeaderboardsPage parent) {
            InitializeComponent();
            this.eventLeaderboard = eventLeaderboard;
            this.parent = parent;
            // i is advanced only for non-matching entries, so at the match it equals the match's
            // position; e.g. the third entry gives 2.
            var i = 0;
            foreach(var el in parent.EventLeaderboards) {
                if(el == eventLeaderboard) {
                    parentIndex = i;
                }
                else {
                    i++;
                }
                pkrLeaderboard.Items.Add(el.EventLeaderboard.Name);
            }
            pkrLeaderboard.SelectedIndex = parentIndex;
            // Picker item 0 is All Rounds, so round k of the list sits at picker index k + 1;
            // OnAppeared and Round_IndexChanged both rely on this offset.
            pkrRound.Items.Add("All Rounds");
            foreach(var r in eventLeaderboard.EventLeaderboard.Rounds) {
                pkrRound.Items.Add(string.Format("Round {0}",r.RoundIndex));
            }
            pkrRound.SelectedIndex = 0;
            // Row shading alternates starting from row 0: row 0 gets false, row 1 true, row 2
            // false.
            for(int rowIndex = 0; rowIndex < eventLeaderboard.LeaderboardRows.Count; rowIndex++) {
                eventLeaderboard.LeaderboardRows[rowIndex].IsOddRow = rowIndex % 2 != 0;
            }
            // The round column only matters with two or more rounds; a width of 0 hides it.
            if(eventLeaderboard.EventLeaderboard.Rounds != null && eventLeaderboard.EventLeaderboard.Rounds.Count > 1) {
                roundColumn.Width = new GridLength(41);
            }
            else {
                roundColumn.Width = new GridLength(0);
            }
            lstLeaderboard.ItemsSource = eventLeaderboard.LeaderboardRows;
            // The header becomes "Team" for any leaderboard name starting with "Team" in any
            // letter case.
            if(eventLeaderboard.EventLeaderboard.Name.StartsWith("Team",StringComparison.CurrentCultureIgnoreCase)) {
                lblName.Text = "Team";
            }
            else {
                lblName.Text = "Player";
            }
            if(eventLeaderboard.EventLeaderboard.Event.HasEventMobileBanners) {
                banner = eventLeaderboard.EventLeaderboard.Event.EventMobileBanner;
                mobileBanner.IsVisible = true;
                mobileBannerImage.Source = banner.ImageUrl;
            }
            var tap = new TapGestureRecognizer();
            // The banner field is read at tap time, so after a refresh the tap opens the newest
            // banner's link.
            tap.Tapped += async (s, e) => {
                if(banner != null && !string.IsNullOrEmpty(banner.Url)) {
                    Device.OpenUri(new Uri(banner.Url));
                }
            };
            mobileBanner.GestureRecognizers.Add(tap);
        }

        protected override void OnAppearing() {
            base.OnAppearing();
        }

        public void OnAppeared() {
            // Stays 0 (All Rounds) when the parent's round is not one of this leaderboard's
            // rounds; e.g. rounds "1","2" with parent round "2" gives index 2.
            var index = 0;
            for(int i = 0; i < eventLeaderboard.EventLeaderboard.Rounds.Count; i++) {
                var round = eventLeaderboard.EventLeaderboard.Rounds[i];
                if(parent.RoundIndex == round.RoundIndex) {
                    index = i + 1;
                    break;
                }
            }
            // Only a real change is applied, and Round_IndexChanged is called directly so the
            // refetch starts from here.
            if(pkrRound.SelectedIndex != index) {
                pkrRound.SelectedIndex = index;
                Round_IndexChanged(this, EventArgs.Empty);
            }
        }

        void Process_GetEventLeaderboardHtmlResponse(EventLeaderboardHtml response) {
            // A null response keeps the previous rows on screen.
            if(response != null) {
                eventLeaderboard = response;
                for(int rowIndex = 0; rowIndex < eventLeaderboard.LeaderboardRows.Count; rowIndex++) {
                    eventLeaderboard.LeaderboardRows[rowIndex].IsOddRow = rowIndex % 2 != 0;
                }
                if(eventLeaderboard.EventLeaderboard.Rounds != null && eventLeaderboard.EventLeaderboard.Rounds.Count > 1) {
                    roundColumn.Width = new GridLength(41);
                }
                else {
                    roundColumn.Width = new GridLength(0);
                }
                lstLeaderboard.ItemsSource = eventLeaderboard.LeaderboardRows;
            }
            // Cleared before Round_IndexChanged so that a round picked while this fetch ran, which
            // was skipped then, is fetched now.
            lstLeaderboard.IsRefreshing = false;
            Round_IndexChanged(this, EventArgs.Empty);
            if(eventLeaderboard.EventLeaderboard.Event.HasEventMobileBanners) {
                banner = eventLeaderboard.EventLeaderboard.Event.EventMobileBanner;
                mobileBanner.IsVisible = true;
                mobileBannerImage.Source = banner.ImageUrl;
            }
        }

        async void Leaderboard_Refreshing(object sender,EventArgs e) {
            var response = await API.WebService.GetEventLeaderboardHtml(eventLeaderboard.EventLeaderboard);
            // On a duplicate the response is dropped and the page is left as it is.
            if(App.CurrentApp.DuplicateFound) {
                return;
            }
            Process_GetEventLeaderboardHtmlResponse(response);
        }

        void Leaderboard_ItemSelected(object sender,EventArgs e) {
            var row = lstLeaderboard.SelectedItem as EventLeaderboardHtmlRow;
            if(row != null && !string.IsNullOrEmpty(row.ID)) {
                // Any LeaderboardGoto other than "team" or "scorecard" opens nothing.
                if(eventLeaderboard.LeaderboardGoto == "team") {
                    // The team page gets a new EventLeaderboard copied from this one, plus the
                    // tapped row's ID and name as the team.
                    Navigation.PushAsync(new EventLeaderboardTeamPage(new EventLeaderboard() {
                        TeamID = row.ID,
                        TeamName = row.Name,
                        Index = eventLeaderboard.EventLeaderboard.Index,
                        LeaderboardID = eventLeaderboard.EventLeaderboard.LeaderboardID,
                        Type = eventLeaderboard.EventLeaderboard.Type,
                        FlightID = eventLeaderboard.EventLeaderboard.FlightID,
                        Contest = eventLeaderboard.EventLeaderboard.Contest,
                        Name = eventLeaderboard.EventLeaderboard.Name,
                        Event = eventLeaderboard.EventLeaderboard.Event
                    }));
                }
                else if(eventLeaderboard.LeaderboardGoto == "scorecard") {
                    // The shared round is converted to an int for the scorecards page, so All
                    // Rounds ("0") passes 0.
                    Navigation.PushAsync(new EventScorecardsPage(new EventGolfer() {
                        EventGolferID = row.ID,
                        Name = row.Name,
                        Event = eventLeaderboard.EventLeaderboard.Event
                    },Convert.ToInt32(parent.RoundIndex)));
                }
            }
            // Clearing the selection lets the same row be tapped again; a null selection falls
            // through the row check above.
            lstLeaderboard.SelectedItem = null;
        }

        void Leaderboard_IndexChanged(object sender,EventArgs e) {
            // The picker position picks the carousel child at that position, which relies on
            // Children being built in the same order as EventLeaderboards.
            if(pkrLeaderboard.SelectedIndex != -1 && parent.Children.Count > pkrLeaderboard.SelectedIndex && pkrLeaderboard.SelectedIndex != parentIndex) {
                parent.SelectedItem = parent.Children[pkrLeaderboard.SelectedIndex];
                // Resetting the picker keeps this page naming its own leaderboard; the index then
                // equals parentIndex, so the check above stops a repeat.
                pkrLeaderboard.SelectedIndex = parentIndex;
            }
        }

        /// <summary>
        /// "0" stands for All Rounds. The chosen round is copied to the parent so sibling pages
        /// follow it. While a refresh runs, the round is neither recorded nor fetched.
        /// </summary>
        void Round_IndexChanged(object sender,EventArgs e) {
            string roundIndex;
            if(pkrRound.SelectedIndex > 0) {
                // Picker index 2, for example, maps to Rounds[1], the second round.
                roundIndex = eventLeaderboard.EventLeaderboard.Rounds[pkrRound.SelectedIndex - 1].RoundIndex;
            }
            else {
                roundIndex = "0";
            }
            if(eventLeaderboard.EventLeaderboard.RoundIndex != roundIndex) {
                // During a fetch the change is not recorded, so when
                // Process_GetEventLeaderboardHtmlResponse calls this again afterwards it still
                // sees a difference and fetches.
                if(!lstLeaderboard.IsRefreshing) {
                    eventLeaderboard.EventLeaderboard.RoundIndex = roundIndex;
                    parent.RoundIndex = roundIndex;
                    lstLeaderboard.IsRefreshing = true;
                    Leaderboard_Refreshing(this,EventArgs.Empty);
                }
            }
        }
    }
}
