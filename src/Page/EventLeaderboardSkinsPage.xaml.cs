/*
 * Shows one event leaderboard as a list, with a picker that jumps to the parent's other
 * leaderboards, a picker that filters by round, and a tappable event banner. A round pick goes
 * through Round_IndexChanged into a web fetch. Process_GetEventLeaderboardHtmlResponse installs
 * the result, then runs Round_IndexChanged again to catch any pick made meanwhile. The round is
 * shared with the parent through parent.RoundIndex: this page writes it when fetching, OnAppeared
 * reads it to sync the picker, and row taps pass it to the scorecards page.
 * lstLeaderboard.IsRefreshing also serves as the flag that a fetch is running.
 */
using System;

using Xamarin.Forms;

using CYDEVEX.API;
using CYDEVEX.Model;

namespace CYDEVEX.Page
{
    public partial class EventLeaderboardSkinsPage : ContentPage, IApperable
    {
        EventLeaderboardHtml eventLeaderboard;
        EventLeaderboardsPage parent;
        EventBanner banner;
        /// <summary>
        /// Position of this page's leaderboard in the parent's list and in the leaderboard picker;
        /// it stays 0 if no entry matches.
        /// </summary>
        int parentIndex;

        public EventLeaderboardSkinsPage(EventLeaderboardHtml eventLeaderboard, EventLeaderboardsPage parent)
        {
            InitializeComponent();

            this.eventLeaderboard = eventLeaderboard;
            this.parent = parent;

            var index = 0;

            // index counts only the entries that do not match, so when the match is found it
            // equals that entry's position: for [A, B, C] with this page showing B, parentIndex
            // ends as 1. Every name is added, so picker positions line up with parent positions.
            foreach (var leaderboard in parent.EventLeaderboards)
            {
                if (leaderboard == eventLeaderboard)
                {
                    parentIndex = index;
                }
                else
                {
                    index += 1;
                }

                pkrLeaderboard.Items.Add(leaderboard.EventLeaderboard.Name);
            }

            pkrLeaderboard.SelectedIndex = parentIndex;

            // Picker position 0 means all rounds, so a position i above 0 maps to Rounds[i - 1];
            // Round_IndexChanged and OnAppeared both rely on this offset.
            pkrRound.Items.Add("All Rounds");

            foreach (var round in eventLeaderboard.EventLeaderboard.Rounds)
            {
                pkrRound.Items.Add(string.Format("Round {0}", round.RoundIndex));
            }

            pkrRound.SelectedIndex = 0;

            // Marks alternating rows for striping: rows 0, 2 and 4 get false, rows 1, 3 and 5 get
            // true.
            for (var i = 0; i < eventLeaderboard.LeaderboardRows.Count; ++i)
            {
                eventLeaderboard.LeaderboardRows[i].IsOddRow = i % 2 != 0;
            }

            lstLeaderboard.ItemsSource = eventLeaderboard.LeaderboardRows;

            if (eventLeaderboard.EventLeaderboard.Event.HasEventMobileBanners)
            {
                banner = eventLeaderboard.EventLeaderboard.Event.EventMobileBanner;
                mobileBanner.IsVisible = true;
                mobileBannerImage.Source = banner.ImageUrl;
            }

            var tapGestureRecognizer = new TapGestureRecognizer();

            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (banner != null && !string.IsNullOrEmpty(banner.Url))
                {
                    Device.OpenUri(new Uri(banner.Url));
                }
            };

            mobileBanner.GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void OnAppeared()
        {
            // Maps the shared parent.RoundIndex back to a picker position with the same one-place
            // shift: with rounds "1" and "2" and parent.RoundIndex "2", the match at i = 1 gives
            // position 2, and no match leaves 0, All Rounds.
            var index = 0;

            for (int i = 0; i < eventLeaderboard.EventLeaderboard.Rounds.Count; i++)
            {
                var round = eventLeaderboard.EventLeaderboard.Rounds[i];

                if (parent.RoundIndex == round.RoundIndex)
                {
                    index = i + 1;
                    break;
                }
            }

            // Round_IndexChanged is called directly so the fetch starts after the picker changes;
            // when the picker already agrees nothing is fetched.
            if (pkrRound.SelectedIndex != index)
            {
                pkrRound.SelectedIndex = index;
                Round_IndexChanged(this, EventArgs.Empty);
            }
        }

        void Process_GetEventLeaderboardHtmlResponse(EventLeaderboardHtml response)
        {
            if (response != null)
            {
                // A null response keeps the previous rows, and the refresh indicator is still
                // cleared below.
                eventLeaderboard = response;

                for (var i = 0; i < eventLeaderboard.LeaderboardRows.Count; ++i)
                {
                    eventLeaderboard.LeaderboardRows[i].IsOddRow = i % 2 != 0;
                }

                lstLeaderboard.ItemsSource = eventLeaderboard.LeaderboardRows;
            }

            lstLeaderboard.IsRefreshing = false;

            // Runs after IsRefreshing is cleared so a round picked mid-fetch, which was not
            // recorded, now triggers its own fetch.
            Round_IndexChanged(this, EventArgs.Empty);

            if (eventLeaderboard.EventLeaderboard.Event.HasEventMobileBanners)
            {
                banner = eventLeaderboard.EventLeaderboard.Event.EventMobileBanner;
                mobileBanner.IsVisible = true;
                mobileBannerImage.Source = banner.ImageUrl;
            }
        }

        async void Leaderboard_Refreshing(object sender, EventArgs e)
        {
            EventLeaderboardHtml response = await WebService.GetEventLeaderboardHtml(eventLeaderboard.EventLeaderboard);

            // When a duplicate session has been flagged, the response is dropped and not
            // installed.
            if (App.CurrentApp.DuplicateFound) return;

            Process_GetEventLeaderboardHtmlResponse(response);
        }

        void Leaderboard_ItemSelected(object sender, EventArgs e)
        {
            var leaderboardItem = lstLeaderboard.SelectedItem as EventLeaderboardHtmlRow;

            if (leaderboardItem != null && !string.IsNullOrEmpty(leaderboardItem.ID))
            {
                // LeaderboardGoto picks the drill-down. "team" opens the team page with this
                // leaderboard's identifying fields plus the row's ID and name. "scorecard" opens
                // the golfer's scorecards for the shared round. Any other value opens nothing.
                if (eventLeaderboard.LeaderboardGoto == "team")
                {
                    var eventLeaderboardTeamPage = new EventLeaderboardTeamPage(new EventLeaderboard
                    {
                        TeamID = leaderboardItem.ID,
                        TeamName = leaderboardItem.Name,
                        Index = eventLeaderboard.EventLeaderboard.Index,
                        LeaderboardID = eventLeaderboard.EventLeaderboard.LeaderboardID,
                        Type = eventLeaderboard.EventLeaderboard.Type,
                        FlightID = eventLeaderboard.EventLeaderboard.FlightID,
                        Contest = eventLeaderboard.EventLeaderboard.Contest,
                        Name = eventLeaderboard.EventLeaderboard.Name,
                        Event = eventLeaderboard.EventLeaderboard.Event
                    });

                    Navigation.PushAsync(eventLeaderboardTeamPage);
                }
                else if (eventLeaderboard.LeaderboardGoto == "scorecard")
                {
                    // parent.RoundIndex is a string, so "0" for All Rounds converts to 0.
                    var eventGolferScorecardPage = new EventScorecardsPage(
                        new EventGolfer
                        {
                            EventGolferID = leaderboardItem.ID,
                            Name = leaderboardItem.Name,
                            Event = eventLeaderboard.EventLeaderboard.Event
                        },
                        Convert.ToInt32(parent.RoundIndex)
                    );

                    Navigation.PushAsync(eventGolferScorecardPage);
                }
            }

            // Clearing the selection lets the same row be chosen again; the null check above
            // covers the cleared selection.
            lstLeaderboard.SelectedItem = null;
        }

        void Leaderboard_IndexChanged(object sender, EventArgs e)
        {
            // This picker only switches the parent to another child page. The guard skips no
            // selection, positions past parent.Children, and this page's own entry. The picker is
            // then reset to parentIndex so this page keeps showing its own leaderboard; a change
            // event raised by that reset meets the third condition and does nothing.
            if (pkrLeaderboard.SelectedIndex != -1 && parent.Children.Count > pkrLeaderboard.SelectedIndex && pkrLeaderboard.SelectedIndex != parentIndex)
            {
                parent.SelectedItem = parent.Children[pkrLeaderboard.SelectedIndex];
                pkrLeaderboard.SelectedIndex = parentIndex;
            }
        }

        void Round_IndexChanged(object sender, EventArgs e)
        {
            string roundIndex;

            // Position 0 becomes "0", all rounds; otherwise the one-place shift picks the round,
            // e.g. position 2 gives Rounds[1].RoundIndex.
            if (pkrRound.SelectedIndex > 0)
            {
                roundIndex = eventLeaderboard.EventLeaderboard.Rounds[pkrRound.SelectedIndex - 1].RoundIndex;
            }
            else
            {
                roundIndex = "0";
            }

            if (eventLeaderboard.EventLeaderboard.RoundIndex != roundIndex)
            {
                // While a fetch is running the new round is not stored;
                // Process_GetEventLeaderboardHtmlResponse picks it up when the fetch finishes.
                if (!lstLeaderboard.IsRefreshing)
                {
                    // Both copies are updated so the parent and its other pages see the same
                    // round. IsRefreshing is set before the fetch so that picks made during it are
                    // not stored.
                    eventLeaderboard.EventLeaderboard.RoundIndex = roundIndex;
                    parent.RoundIndex = roundIndex;
                    lstLeaderboard.IsRefreshing = true;
                    Leaderboard_Refreshing(this, EventArgs.Empty);
                }
            }
        }
    }
}
