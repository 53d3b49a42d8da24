/*
 * Shows one match-status leaderboard with a leaderboard picker and a round picker inside the
 * parent page that holds the leaderboards. Picking a leaderboard selects that child of the parent.
 * Picking a round stores it on both the leaderboard and the parent before a fetch refreshes the
 * list. While the page is shown, it also listens for "golfer_clicked" messages from match cells
 * and opens that golfer's scorecard. Process_GetEventLeaderboardHtmlResponse calls
 * Round_IndexChanged after each fetch, so a round chosen during the fetch is requested next.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.Model;
using CYDEVEX.API;
using CYDEVEX.Cell;

namespace CYDEVEX.Page
{
    public partial class EventLeaderboardMatchStatusPage : ContentPage, IApperable
    {
        private EventLeaderboardHtml eventLeaderboard;
        private EventLeaderboardsPage parent;
        Model.EventBanner banner;

        /// <summary>
        /// Index of this page's leaderboard in parent.EventLeaderboards, or 0 if it is absent; the
        /// leaderboard picker is put back on it after a switch.
        /// </summary>
        int parentIndex;

        public EventLeaderboardMatchStatusPage(EventLeaderboardHtml eventLeaderboard, EventLeaderboardsPage parent)
        {
            InitializeComponent();

            this.eventLeaderboard = eventLeaderboard;
            this.parent = parent;

            // Only entries before the match advance i, so the match's position lands in
            // parentIndex. With [A, B, C] and B shown, A makes i 1 and B records 1.
            var i = 0;
            foreach (var aLeaderboard in parent.EventLeaderboards)
            {
                if (aLeaderboard == eventLeaderboard)
                {
                    parentIndex = i;
                } else {
                    i++;
                }

                pkrLeaderboard.Items.Add(aLeaderboard.EventLeaderboard.Name);
            }

            pkrLeaderboard.SelectedIndex = parentIndex;

            // Round picker entry 0 is all rounds, and entry k above 0 maps to Rounds[k-1], which
            // OnAppeared and Round_IndexChanged assume.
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
            // Opens whatever banner the field holds when tapped, so a banner replaced by a later
            // response takes effect. No banner, or an empty URL, does nothing.
            tapGestureRecognizer.Tapped += async (s, e) => {
                if (banner != null && !string.IsNullOrEmpty(banner.Url))
                {
                    Device.OpenUri(new Uri(banner.Url));
                }
            };

            mobileBanner.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// The subscription is keyed to this page instance and held only while the page is shown, so
        /// a page no longer shown does not take the tap. The AllowEventNavigation flag stops a
        /// double tap from pushing two scorecard pages.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The callback receives the sending cell message and opens the scorecard for its
            // EventGolferId at the shared round, converted to a number.
            MessagingCenter.Subscribe<LeaderboardMatchCellMessage>(this, "golfer_clicked", (cell) => {

                if (!App.CurrentApp.AllowEventNavigation)
                    return;

                App.CurrentApp.AllowEventNavigation = false;
                Navigation.PushAsync(new EventScorecardsPage(new EventGolfer { EventGolferID = Convert.ToString(cell.EventGolferId), Name = "Foo", Event = eventLeaderboard.EventLeaderboard.Event }, Convert.ToInt32(parent.RoundIndex)));
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Must name the same sender type and message as the Subscribe call, or the callback
            // stays registered.
            MessagingCenter.Unsubscribe<LeaderboardMatchCellMessage>(this, "golfer_clicked");
        }

        /// <summary>
        /// Realigns the round picker with the parent's shared round, which a sibling page may have
        /// changed. A match at position i gives index i + 1, and none gives 0. The handler is
        /// called directly only when the index actually changes.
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
        /// A null response keeps the current rows; otherwise the odd-row flags are recomputed for
        /// the new rows. IsRefreshing is cleared before Round_IndexChanged, since that method does
        /// nothing while it is set.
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

            // If DuplicateFound is set, the response is not applied and IsRefreshing keeps its
            // value.
            if (App.CurrentApp.DuplicateFound)
                return;

            Process_GetEventLeaderboardHtmlResponse(response);
        }

        /// <summary>
        /// Only rows with an ID open a page, chosen by LeaderboardGoto, and any other value opens
        /// nothing. Setting SelectedItem to null afterwards lets the same row be tapped again. It
        /// also re-fires this handler with no item, which the null check ignores.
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
                        Navigation.PushAsync(new EventLeaderboardTeamPage(new EventLeaderboard { TeamID = row.ID, TeamName = row.Name, Index = eventLeaderboard.EventLeaderboard.Index, LeaderboardID = eventLeaderboard.EventLeaderboard.LeaderboardID, Type = eventLeaderboard.EventLeaderboard.Type, FlightID = eventLeaderboard.EventLeaderboard.FlightID, Contest = eventLeaderboard.EventLeaderboard.Contest, Name = eventLeaderboard.EventLeaderboard.Name, Event = eventLeaderboard.EventLeaderboard.Event }));
                    }
                    else if (eventLeaderboard.LeaderboardGoto == "scorecard")
                    {
                        Navigation.PushAsync(new EventScorecardsPage(new EventGolfer { EventGolferID = row.ID, Name = row.Name, Event = eventLeaderboard.EventLeaderboard.Event }, Convert.ToInt32(parent.RoundIndex)));
                    }
                }
            }

            lstLeaderboard.SelectedItem = null;
        }

        /// <summary>
        /// The bounds check skips -1 (no selection) and indexes past parent.Children. After
        /// switching the parent, the picker returns to parentIndex.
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
                // Example: selected index 3 takes Rounds[2].RoundIndex, and index 0 gives "0" for
                // all rounds.
                roundValue = eventLeaderboard.EventLeaderboard.Rounds[pkrRound.SelectedIndex-1].RoundIndex;
            } else {
                roundValue = "0";
            }

            if (eventLeaderboard.EventLeaderboard.RoundIndex != roundValue)
            {
                // While a fetch is running, nothing is updated; the follow-up check after the
                // response starts the next fetch.
                if (!lstLeaderboard.IsRefreshing)
                {
                    eventLeaderboard.EventLeaderboard.RoundIndex = roundValue;
                    // The parent copy lets sibling pages sync their pickers in OnAppeared.
                    parent.RoundIndex = roundValue;

                    lstLeaderboard.IsRefreshing = true;
                    Leaderboard_Refreshing(this, EventArgs.Empty);
                }
            }
        }
    }
}
