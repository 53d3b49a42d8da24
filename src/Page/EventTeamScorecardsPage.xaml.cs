/*
 * Builds a swipeable set of scorecard pages, one for each round where the team's scoring and this
 * golfer's own scoring share a round number. The constructor stores the team and golfer, then
 * starts the fetch. The fetch shows a wait popup, gathers the golfer's per-round scorings, pairs
 * each team round with one of them and adds a child page for each pair. While this page is
 * visible, the enclosing tab bar is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using CYDEVEX.API;
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class EventTeamScorecardsPage : CarouselPage
    {
        private EventTeam eventTeam;
        private EventGolfer eventGolfer;
        private IEnumerable<EventGolferRoundScoring> eventGolferRoundScorings;
        /// <summary>
        /// Defaults to -1 when the caller names no round.
        /// </summary>
        private int requestedRound;

        public EventTeamScorecardsPage(EventTeam eventTeam, EventGolfer eventGolfer, int requestedRound = -1)
        {
            InitializeComponent();
            this.eventTeam = eventTeam;
            this.eventGolfer = eventGolfer;

            // Makes the back button on pages pushed above this one show no title text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            this.requestedRound = requestedRound;

            // Runs without being awaited, because a constructor cannot await, so child pages
            // appear only once the fetch completes.
            GetEventTeamRounds_Requested(this, EventArgs.Empty);
        }

        /// <summary>
        /// The grandparent is cast to TabbedPageExtended, so this page must sit two levels below
        /// one; OnDisappearing shows the tab bar again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            (this.Parent.Parent as TabbedPageExtended).TabBarHidden = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (this.Parent.Parent as TabbedPageExtended).TabBarHidden = false;
        }

        private async void GetEventTeamRounds_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scorecards"));

            var eventGolfersResponse = new List<EventGolferRoundScoring>();

            // Fetch scoring for the individual golfer for each round she played.
            foreach (var round in await WebService.GetEventGolferRounds(eventGolfer))
            {
                // Checked before and after each fetch, so the method returns without adding any
                // pages once the app flags a duplicate.
                if (App.CurrentApp.DuplicateFound) { return; }
                var eventGolferRoundScoring = await WebService.GetEventGolferRoundScoring(round);
                if (App.CurrentApp.DuplicateFound) { return; }
                // A round with no scoring returned is skipped and cannot be paired later.
                if (eventGolferRoundScoring != null)
                {
                    eventGolfersResponse.Add(eventGolferRoundScoring);
                }
            }

            // For example, if the golfer has scorings for rounds 1 and 2 but team scoring lists
            // rounds 1, 2 and 3, only two pages are added.
            var eventTeamResponse = await WebService.GetEventTeamScoring(eventTeam.EventTeamId);
            if (eventTeamResponse != null)
            {
                foreach (var eventTeamRound in eventTeamResponse)
                {
                    // Each team round needs a golfer scoring with the same round number; a team round
                    // without one gets no page. RoundNumber is converted to int to match Team.Round.
                    var golferRoundScoring = eventGolfersResponse.FirstOrDefault(p => Convert.ToInt32(p.EventGolferRound.RoundNumber) == eventTeamRound.Team.Round);
                    if (golferRoundScoring != null)
                        this.Children.Add(new EventTeamScorecardPage(golferRoundScoring, eventTeamRound));
                }
            }

            // Closes the wait popup pushed at the start, after all pages have been added.
            await Navigation.PopPopupAsync();
        }
    }
}
