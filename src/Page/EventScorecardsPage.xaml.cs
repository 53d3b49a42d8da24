/*
 * Builds a swipeable set of scorecards for one golfer. The constructor starts a load that fetches
 * the golfer's rounds and then each round's scoring in turn, skipping null results. It passes the
 * list to ProcessGetEventGolferRoundsResponse, which rebuilds the carousel children.
 * requestedRound limits the cards to one round number; zero or below keeps every round. The tab
 * bar of an enclosing extended tabbed page is hidden while this page shows and restored when it
 * leaves.
 */
using System;
using System.Collections.Generic;
using CYDEVEX.Model;
using CYDEVEX.API;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Timers;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventScorecardsPage : CarouselPage
    {
        EventGolfer eventGolfer;
        IEnumerable<EventGolferRoundScoring> eventGolferRoundScorings;
        /// <summary>
        /// Defaults to -1, meaning all rounds; a positive value is compared with each round's
        /// RoundNumber.
        /// </summary>
        int requestedRound;

        public EventScorecardsPage(EventGolfer eventGolfer, int requestedRound = -1)
        {
            InitializeComponent();

            this.eventGolfer = eventGolfer;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            this.requestedRound = requestedRound;

            GetEventGolferRounds_Requested(this, EventArgs.Empty);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Looks two levels up, where a tabbed container sits when this page is inside a
            // navigation page within it; any other parent makes the cast null, and nothing
            // changes.
            var tabbed = this.Parent.Parent as TabbedPageExtended;
            if(tabbed != null) {
                tabbed.TabBarHidden = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var tabbed = this.Parent.Parent as TabbedPageExtended;
            if (tabbed != null)
            {
                tabbed.TabBarHidden = false;
            }
        }

        void ProcessGetEventGolferRoundsResponse(IEnumerable<EventGolferRoundScoring> response)
        {
            eventGolferRoundScorings = response;
            // Cleared first, so a reload replaces the cards instead of adding to them.
            Children.Clear();
            try{
                foreach (var eventGolferRoundScoring in eventGolferRoundScorings)
                {
                    if (requestedRound <= 0 || Convert.ToInt32(eventGolferRoundScoring.EventGolferRound.RoundNumber) == requestedRound)
                    {
                        // Each matching round gets its plain card, then a handicap card when
                        // EventUseHandicap is "1". For example, two rounds with handicap give four
                        // cards before any pace cards.
                        Children.Add(new EventScorecardPage(eventGolferRoundScoring, false, false));
                  
                        if(eventGolfer.Event.EventUseHandicap == "1")
                            Children.Add(new EventScorecardPage(eventGolferRoundScoring, true, false));
                    }
                }

                // Pace-of-play cards come after all scorecards, in a second pass over the same
                // rounds, and only when at least one scorecard was added.
                if(Children.Count > 0 && eventGolfer.Event.HasPaceOfPlay)
                {
                    foreach (var eventGolferRoundScoring in eventGolferRoundScorings)
                    {
                        if (requestedRound <= 0 || Convert.ToInt32(eventGolferRoundScoring.EventGolferRound.RoundNumber) == requestedRound)
                        {
                            Children.Add(new EventScorecardPage(eventGolferRoundScoring, false, true));
                        }
                    }
                }
            } catch(Exception e)
            {
                // A RoundNumber that Convert.ToInt32 cannot parse ends up here, and the cards
                // added before it stay in the carousel.
                Console.WriteLine(e.Message); 
            }
        }

        async void GetEventGolferRounds_Requested(object sender, EventArgs e)
        {
            WaitPage waitPage = new WaitPage("Fetching event scorecards");
            await Navigation.PushPopupAsync(waitPage);

            var response = new List<EventGolferRoundScoring>();
            
            var roundResponse = await WebService.GetEventGolferRounds(eventGolfer);
            
            foreach (var eventRound in roundResponse)
            {
                // The duplicate check runs before and after each scoring request, so the loop can
                // stop part-way without building any cards.
                if (App.CurrentApp.DuplicateFound)
                    return;

                var scoringResponse = await WebService.GetEventGolferRoundScoring(eventRound);
                if (App.CurrentApp.DuplicateFound)
                    return;

                if(scoringResponse != null) 
                {
                    response.Add(scoringResponse);
                }
            }

            await Navigation.PopPopupAsync();

            ProcessGetEventGolferRoundsResponse(response);
        }
    }
}
