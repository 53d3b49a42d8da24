/*
 * Shows one match-points leaderboard with a leaderboard picker and a round picker, inside a parent
 * page that holds all the leaderboards. Picking a leaderboard switches the parent's selected
 * child. Picking a round records it on the leaderboard and on the parent, then fetches and rebinds
 * the list. The parent's RoundIndex is shared, and OnAppeared reads it to realign the round
 * picker. Each response ends by calling Round_IndexChanged again, so a round picked during a fetch
 * is loaded next.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.Model;
using CYDEVEX.API;

namespace CYDEVEX.Page
{
    public partial class EventLeaderboardMatchPointsPage : ContentPage, IApperable
    {
        private EventLeaderboardHtml eventLeaderboard;
        private EventLeaderboardsPage parent;
        Model.EventBanner banner;

        int parentIndex;

        public EventLeaderboardMatchPointsPage(EventLeaderboardHtml eventLeaderboard, EventLeaderboardsPage parent)
        {
            InitializeComponent();

            this.eventLeaderboard = eventLeaderboard;
            this.parent = parent;

            // i counts only the leaderboards before the match, so it ends as the match's position.
            // For [A, B, C] showing B, A raises i to 1 and B records parentIndex 1. With no match,
            // parentIndex stays 0.
            var i = 0;
            foreach (var aLeaderboard in parent.EventLeaderboards)
            {
                if (aLeaderboard == eventLeaderboard)
                {
                    parentIndex = i;
                }
                else {
                    i++;
                }

                // Entries follow the order of EventLeaderboards, and Leaderboard_IndexChanged uses
                // the picked index on parent.Children.
                pkrLeaderboard.Items.Add(aLeaderboard.EventLeaderboard.Name);
            }

            pkrLeaderboard.SelectedIndex = parentIndex;

            // Entry 0 means all rounds; entry k above 0 stands for Rounds[k-1].
            pkrRound.Items.Add("All Rounds");

            foreach (var aRound in eventLeaderboard.EventLeaderboard.Rounds)
            {
                pkrRound.Items.Add(string.Format("Round {0}", aRound.RoundIndex));
            }

            pkrRound.SelectedIndex = 0;

            for (i = 0; i < eventLeaderboard.LeaderboardRows.Count; i++)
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
            // The banner field is read at tap time, so a banner set by a later response is the one
            // opened.
            tapGestureRecognizer.Tapped += async (s, e) => {
                if (banner != null && !string.IsNullOrEmpty(banner.Url))
                {
                    Device.OpenUri(new Uri(banner.Url));
                }
            };

            mobileBanner.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// The picker index is the position of the first round matching the parent's round plus
        /// one, or 0 (All Rounds) with no match. For example, rounds "1", "2", "3" with parent
        /// round "2" give index 2.
        /// </summary>
        public void OnAppeared()
        {
            int index = 0;
            for (int i = 0; i < eventLeaderboard.EventLeaderboard.Rounds.Count; i++)
            {
                EventLeaderboardRound aRound = eventLeaderboard.EventLeaderboard.Rounds[i];

                if (parent.RoundIndex == aRound.RoundIndex)
                {
                    index = i + 1;
                    break;
                }
            }

            if (pkrRound.SelectedIndex != index)
            {
                pkrRound.SelectedIndex = index;
                Round_IndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A null response keeps the current rows. Refreshing is cleared first because
        /// Round_IndexChanged starts no fetch while it is set.
        /// </summary>
        void Process_GetEventLeaderboardHtmlResponse(EventLeaderboardHtml response)
        {
            if (response != null)
            {
                eventLeaderboard = response;

                for (int i = 0; i < eventLeaderboard.LeaderboardRows.Count; i++)
                {
                    eventLeaderboard.LeaderboardRows[i].IsOddRow = i % 2 != 0;
                }

                lstLeaderboard.ItemsSource = eventLeaderboard.LeaderboardRows;
            }

            lstLeaderboard.IsRefreshing = false; 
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
            var response = await WebService.GetEventLeaderboardHtml(eventLeaderboard.EventLeaderboard);

            // With DuplicateFound set, the response is dropped and IsRefreshing is left as it is.
            if (App.CurrentApp.DuplicateFound)
                return;

            Process_GetEventLeaderboardHtmlResponse(response);
        }

        /// <summary>
        /// Rows without an ID, or a LeaderboardGoto other than "team" or "scorecard", open nothing.
        /// Clearing the selection at the end fires this handler again with no item, which the null
        /// check skips.
        /// </summary>
        void Leaderboard_ItemSelected(object sender, EventArgs e)
        {
            var row = lstLeaderboard.SelectedItem as EventLeaderboardHtmlRow;

            if (row != null)
            {
                if (!string.IsNullOrEmpty(row.ID))
                {
                    if (eventLeaderboard.LeaderboardGoto == "team")
                    {
                        Navigation.PushAsync(new EventLeaderboardTeamPage(new EventLeaderboard{TeamID = row.ID, TeamName = row.Name, Index = eventLeaderboard.EventLeaderboard.Index, LeaderboardID = eventLeaderboard.EventLeaderboard.LeaderboardID, Type = eventLeaderboard.EventLeaderboard.Type, FlightID = eventLeaderboard.EventLeaderboard.FlightID, Contest = eventLeaderboard.EventLeaderboard.Contest, Name = eventLeaderboard.EventLeaderboard.Name, Event = eventLeaderboard.EventLeaderboard.Event }));
                    }
                    else if (eventLeaderboard.LeaderboardGoto == "scorecard")
                    {
                        // The shared round goes in as a number, so "0" for all rounds gives 0.
                        Navigation.PushAsync(new EventScorecardsPage(new EventGolfer { EventGolferID = row.ID, Name = row.Name, Event = eventLeaderboard.EventLeaderboard.Event }, Convert.ToInt32(parent.RoundIndex)));
                    }
                }
            }

            lstLeaderboard.SelectedItem = null;
        }

        /// <summary>
        /// After the parent selects the chosen child, the picker is set back to parentIndex so it
        /// keeps naming this page's leaderboard.
        /// </summary>
        void Leaderboard_IndexChanged(object sender, EventArgs e)
        {
            if (pkrLeaderboard.SelectedIndex != -1 && parent.Children.Count > pkrLeaderboard.SelectedIndex)
            {
                if (pkrLeaderboard.SelectedIndex != parentIndex)
                {
                    parent.SelectedItem = parent.Children[pkrLeaderboard.SelectedIndex];
                    pkrLeaderboard.SelectedIndex = parentIndex;
                }
            }
        }

        void Round_IndexChanged(object sender, EventArgs e)
        {
            string roundValue;

            if (pkrRound.SelectedIndex > 0)
            {
                // Example: picker index 2 gives Rounds[1].RoundIndex, and index 0 gives "0".
                roundValue = eventLeaderboard.EventLeaderboard.Rounds[pkrRound.SelectedIndex-1].RoundIndex;
            } else {
                roundValue = "0";
            }

            if (eventLeaderboard.EventLeaderboard.RoundIndex != roundValue)
            {
                // During a fetch nothing is recorded; the check after the response loads the
                // round.
                if (!lstLeaderboard.IsRefreshing)
                {
                    eventLeaderboard.EventLeaderboard.RoundIndex = roundValue;
                    // Kept on the parent so sibling pages follow the round in OnAppeared.
                    parent.RoundIndex = roundValue;

                    lstLeaderboard.IsRefreshing = true;
                    Leaderboard_Refreshing(this, EventArgs.Empty);
                }
            }
        }
    }
}
