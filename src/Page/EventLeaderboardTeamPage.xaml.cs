/*
 * Shows one team's event leaderboard. The constructor fills the header labels from the given
 * leaderboard and starts a fetch behind a wait popup, and pull-to-refresh repeats the fetch
 * without the popup. Both paths pass the response to ProcessGetEventLeaderboardHtmlResponse, which
 * stripes the rows, sizes the round column, binds the list, stops the refresh spinner and wires
 * the optional banner. Selecting a row opens that golfer's scorecards.
 */
using System;
using CYDEVEX.Model;
using CYDEVEX.API;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventLeaderboardTeamPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and used by every fetch, for the banner and for the event
        /// given to the scorecards page.
        /// </summary>
        EventLeaderboard eventLeaderboard;
        EventLeaderboardHtml eventLeaderboardHtml;
        /// <summary>
        /// Stays null when the event has no mobile banner, so the tap handler then does nothing.
        /// </summary>
        EventBanner banner;

        public EventLeaderboardTeamPage(EventLeaderboard eventLeaderboard)
        {
            InitializeComponent();

            this.eventLeaderboard = eventLeaderboard;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            lblTeamName.Text = eventLeaderboard.TeamName;
            lblEventName.Text = eventLeaderboard.Event.Name;
            lblEventDate.Text = eventLeaderboard.Event.Date;

            // The header labels are already set, and the fetch carries on asynchronously after the
            // constructor returns.
            GetEventLeaderboardHtml_Requested(this, EventArgs.Empty);
        }

        void ProcessGetEventLeaderboardHtmlResponse(EventLeaderboardHtml response)
        {
            if (response != null)
            {
                eventLeaderboardHtml = response;

                for (int i = 0; i < eventLeaderboardHtml.LeaderboardRows.Count; i++)
                {
                    // With a zero-based index, rows 0, 2 and 4 get false and rows 1, 3 and 5 get
                    // true, so every second displayed row is flagged.
                    eventLeaderboardHtml.LeaderboardRows[i].IsOddRow = (i % 2 != 0);
                }
              
                // The round column is 30 units wide only with two or more rounds; a null list or a
                // single round collapses it to zero width.
                if(eventLeaderboardHtml.EventLeaderboard.Rounds != null && eventLeaderboardHtml.EventLeaderboard.Rounds.Count > 1)
                {
                    roundColumn.Width = new GridLength(30);
                }
                else
                {
                    roundColumn.Width = new GridLength(0);
                }
                
                lstTeamLeaderboard.ItemsSource = eventLeaderboardHtml.LeaderboardRows;
            }

            // This runs even on a null response, so a failed pull-to-refresh still stops the
            // spinner.
            lstTeamLeaderboard.IsRefreshing = false;

            // banner display
            if (eventLeaderboard.Event.HasEventMobileBanners)
            {
                banner = eventLeaderboard.Event.EventMobileBanner;
                mobileBanner.IsVisible = true;
                mobileBannerImage.Source = banner.ImageUrl;
            }

            // click handlers for banner: this runs on every load, so the last load's recognizer is
            // replaced rather than joined by another.
            mobileBanner.GestureRecognizers.Clear();
            var bannerTap = new TapGestureRecognizer();
            bannerTap.Tapped += async (s, e) =>
            {
                if (banner != null)
                {
                    if (!string.IsNullOrEmpty(banner.Url))
                    {
                        Device.OpenUri(new Uri(banner.Url));
                    }
                }
            };
            mobileBanner.GestureRecognizers.Add(bannerTap);
        }

        async void GetEventLeaderboardHtml_Requested(object sender, EventArgs e)
        {
            WaitPage waitPage = new WaitPage("Fetching event leaderboard");
            await Navigation.PushPopupAsync(waitPage);

            var response = await WebService.GetEventLeaderboardHtml(eventLeaderboard);
            // When the app flags a duplicate, the method returns before the popup is popped and
            // before the response is processed.
            if (App.CurrentApp.DuplicateFound)
                return;

            await Navigation.PopPopupAsync();

            ProcessGetEventLeaderboardHtmlResponse(response);
        }

        async void TeamLeaderboard_Refreshing(object sender, EventArgs e)
        {
            var response = await WebService.GetEventLeaderboardHtml(eventLeaderboard);
            if (App.CurrentApp.DuplicateFound)
                return;

            ProcessGetEventLeaderboardHtmlResponse(response);
        }

        void TeamLeaderboard_ItemSelected(object sender, EventArgs e)
        {
            var eventLeaderboardRow = lstTeamLeaderboard.SelectedItem as EventLeaderboardHtmlRow;
            if (eventLeaderboardRow != null)
            {
                // A minimal EventGolfer is built from the row's ID and name plus the current
                // event. No round number is passed, so the scorecards page shows every round.
                Navigation.PushAsync(new EventScorecardsPage(new EventGolfer { EventGolferID = eventLeaderboardRow.ID, Name = eventLeaderboardRow.Name, Event = eventLeaderboard.Event }));
            }
            // Resetting the selection lets the same row be tapped again.
            lstTeamLeaderboard.SelectedItem = null;
        }
    }
}
