/*
 * Shows one contest leaderboard as a child of an EventLeaderboardsPage, with striped rows, a
 * leaderboard picker, a round picker and an optional tappable banner. A round change goes through
 * Round_IndexChanged, which stores the round on the leaderboard and on the parent, then starts
 * Leaderboard_Refreshing. The fetched result is handled by
 * Process_GetEventLeaderboardHtmlResponse, which rebinds the rows and calls Round_IndexChanged
 * again, so a round picked during a refresh is fetched next. OnAppeared matches the round picker
 * to the parent's RoundIndex, which is shared by pages on the same parent. Choosing another
 * leaderboard switches the parent's selected child instead of reloading this page.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.API;
using CYDEVEX.Model;

namespace CYDEVEX.Page
{
    public partial class EventLeaderboardContestPage : ContentPage, IApperable
    {
        private EventLeaderboardHtml eventLeaderboard;
        private EventLeaderboardsPage parent;
        private EventBanner banner;
        private int parentIndex;

        public EventLeaderboardContestPage(EventLeaderboardHtml eventLeaderboard, EventLeaderboardsPage parent)
        {
            InitializeComponent();

            this.eventLeaderboard = eventLeaderboard;
            this.parent = parent;

            // index only grows on rows that don't match, so it equals the position at the match.
            // For example, with [A, B, C] and this B: A makes index 1, B sets parentIndex = 1, and
            // C makes index 2. With no match, parentIndex stays 0.
            int index = 0;
            foreach (EventLeaderboardHtml leaderboard in parent.EventLeaderboards)
            {
                if (leaderboard == eventLeaderboard)
                {
                    parentIndex = index;
                }
                else
                {
                    index++;
                }

                pkrLeaderboard.Items.Add(leaderboard.EventLeaderboard.Name);
            }
            pkrLeaderboard.SelectedIndex = parentIndex;

            // Picker position 0 is "All Rounds" and position n is Rounds[n-1]. Round_IndexChanged
            // and OnAppeared both rely on this offset of one.
            pkrRound.Items.Add("All Rounds");
            foreach (EventLeaderboardRound round in eventLeaderboard.EventLeaderboard.Rounds)
            {
                pkrRound.Items.Add(string.Format("Round {0}", round.RoundIndex));
            }
            pkrRound.SelectedIndex = 0;


            index = 0;
            while (index < eventLeaderboard.LeaderboardRows.Count)
            {
                // Rows at positions 1, 3, 5 and so on are flagged odd. For example, with four
                // rows, only the second and fourth have IsOddRow true.
                eventLeaderboard.LeaderboardRows[index].IsOddRow = (index % 2 != 0);
                index++;
            }

            lstLeaderboard.ItemsSource = eventLeaderboard.LeaderboardRows;

            // Any leaderboard whose name starts with "Team", in any letter case, gets "Team" as
            // the label. All others get "Player".
            if (eventLeaderboard.EventLeaderboard.Name.StartsWith("Team", StringComparison.InvariantCultureIgnoreCase))
            {
                lblName.Text = "Team";
            }
            else
            {
                lblName.Text = "Player";
            }

            if (eventLeaderboard.EventLeaderboard.Event.HasEventMobileBanners)
            {
                banner = eventLeaderboard.EventLeaderboard.Event.EventMobileBanner;
                mobileBanner.IsVisible = true;
                mobileBannerImage.Source = banner.ImageUrl;
            }

            // The handler reads the banner field at tap time, so it uses a banner set later by a
            // refresh. With no banner, or an empty Url, a tap does nothing.
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += async (s, e) =>
            {
                if (banner != null && !string.IsNullOrEmpty(banner.Url))
                {
                    Device.OpenUri(new Uri(banner.Url));
                }
            };
            mobileBanner.GestureRecognizers.Add(gestureRecognizer);


            if (eventLeaderboard.EventLeaderboard.Contest != null)
            {
                lblMeasurement.Text = eventLeaderboard.EventLeaderboard.Contest.ContestMeasurement;

            }
            else
            {
                lblMeasurement.Text = "";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void OnAppeared()
        {
            // selectedIndex stays 0 ("All Rounds") when the parent's RoundIndex matches no round.
            // For example, with rounds "1" and "2" and parent "2", the match is at x = 1, so the
            // picker goes to 2.
            int selectedIndex = 0;
            for (int x = 0; x < eventLeaderboard.EventLeaderboard.Rounds.Count; x++)
            {
                EventLeaderboardRound round = eventLeaderboard.EventLeaderboard.Rounds[x];

                if (parent.RoundIndex == round.RoundIndex)
                {
                    selectedIndex = x + 1;
                    break;
                }
            }

            // Round_IndexChanged is called directly after the change. It fetches only if the
            // leaderboard's stored round differs.
            if (pkrRound.SelectedIndex != selectedIndex)
            {
                pkrRound.SelectedIndex = selectedIndex;
                Round_IndexChanged(this, EventArgs.Empty);
            }
        }

        private void Process_GetEventLeaderboardHtmlResponse(EventLeaderboardHtml response)
        {
            // A null response keeps the old rows. The refreshing state is still cleared below.
            if (response != null)
            {
                eventLeaderboard = response;

                int index = 0;
                while (index < eventLeaderboard.LeaderboardRows.Count)
                {
                    eventLeaderboard.LeaderboardRows[index].IsOddRow = (index % 2 != 0);
                    index++;
                }

                lstLeaderboard.ItemsSource = eventLeaderboard.LeaderboardRows;
            }

            // IsRefreshing has to be cleared before calling Round_IndexChanged, or its guard would
            // skip the fetch for a round picked while this refresh was running.
            lstLeaderboard.IsRefreshing = false;
            Round_IndexChanged(this, new EventArgs());

            // This reads the current eventLeaderboard, which is still the previous one when the
            // response was null.
            if (eventLeaderboard.EventLeaderboard.Event.HasEventMobileBanners)
            {
                banner = eventLeaderboard.EventLeaderboard.Event.EventMobileBanner;
                mobileBanner.IsVisible = true;
                mobileBannerImage.Source = banner.ImageUrl;
            }
        }

        private async void Leaderboard_Refreshing(object sender, EventArgs e)
        {
            EventLeaderboardHtml response = await WebService.GetEventLeaderboardHtml(eventLeaderboard.EventLeaderboard);

            // When the app has flagged a duplicate, the response is not processed, so IsRefreshing
            // is left as it was.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            Process_GetEventLeaderboardHtmlResponse(response);
        }

        private void Leaderboard_ItemSelected(object sender, EventArgs e)
        {
            EventLeaderboardHtmlRow selectedLeaderboardRow = lstLeaderboard.SelectedItem as EventLeaderboardHtmlRow;
            if (selectedLeaderboardRow != null)
            {
                if (!string.IsNullOrEmpty(selectedLeaderboardRow.ID))
                {
                    // "team" pushes a team page for the tapped row, and "scorecard" pushes the
                    // row's scorecards. Any other value opens nothing.
                    if (eventLeaderboard.LeaderboardGoto == "team")
                    {
                        // This local shadows the field, so the initializer reads the field through
                        // this.
                        EventLeaderboard eventLeaderboard = new EventLeaderboard()
                        {
                            TeamID = selectedLeaderboardRow.ID,
                            TeamName = selectedLeaderboardRow.Name,
                            Index = this.eventLeaderboard.EventLeaderboard.Index,
                            LeaderboardID = this.eventLeaderboard.EventLeaderboard.LeaderboardID,
                            Type = this.eventLeaderboard.EventLeaderboard.Type,
                            FlightID = this.eventLeaderboard.EventLeaderboard.FlightID,
                            Contest = this.eventLeaderboard.EventLeaderboard.Contest,
                            Name = this.eventLeaderboard.EventLeaderboard.Name,
                            Event = this.eventLeaderboard.EventLeaderboard.Event,
                        };

                        Navigation.PushAsync(new EventLeaderboardTeamPage(eventLeaderboard));
                    }
                    else if (eventLeaderboard.LeaderboardGoto == "scorecard")
                    {                        
                        // parent.RoundIndex is "0" for All Rounds, so the scorecards page gets
                        // round 0 in that case.
                        Navigation.PushAsync(new EventScorecardsPage(new EventGolfer() { EventGolferID = selectedLeaderboardRow.ID, Name = selectedLeaderboardRow.Name, Event = eventLeaderboard.EventLeaderboard.Event }, Convert.ToInt32(parent.RoundIndex)));
                    }
                }
            }

            // The selection is cleared even when nothing was opened, so the same row can be tapped
            // again.
            lstLeaderboard.SelectedItem = null;
        }

        private void Leaderboard_IndexChanged(object sender, EventArgs e)
        {
            // The picker is set back to parentIndex, so this page keeps naming its own leaderboard
            // while the parent switches to the child at the chosen position. The parentIndex check
            // stops that reset from firing another switch, and the Count check keeps the index in
            // range.
            if (pkrLeaderboard.SelectedIndex != -1 && parent.Children.Count > pkrLeaderboard.SelectedIndex && pkrLeaderboard.SelectedIndex != parentIndex)
            {
                parent.SelectedItem = parent.Children[pkrLeaderboard.SelectedIndex];
                pkrLeaderboard.SelectedIndex = parentIndex;
            }
        }

        private void Round_IndexChanged(object sender, EventArgs e)
        {
            // For example, picker position 2 gives Rounds[1].RoundIndex, and position 0 gives "0"
            // for All Rounds.
            string index;
            if (pkrRound.SelectedIndex > 0)
            {
                index = eventLeaderboard.EventLeaderboard.Rounds[pkrRound.SelectedIndex-1].RoundIndex;
            }
            else
            {
                index = "0";
            }

            if (eventLeaderboard.EventLeaderboard.RoundIndex != index)
            {
                // Skips fetching while a refresh is running, to avoid overlapping requests; the
                // round is stored only when its fetch starts, so the refresh's completion calls
                // back here and picks up the change.
                if (!lstLeaderboard.IsRefreshing)
                {
                    // The round is stored on the leaderboard that is passed to the fetch, and on
                    // the parent, so OnAppeared and scorecard navigation see the same round.
                    eventLeaderboard.EventLeaderboard.RoundIndex = index;
                    parent.RoundIndex = index;

                    // Setting this flag blocks further fetches from this method until the
                    // completion handler clears it.
                    lstLeaderboard.IsRefreshing = true;
                    Leaderboard_Refreshing(this, EventArgs.Empty);
                }
            }
        }
    }
}
