/*
 * Lists an event's rounds for scoring, and often skips the list. With a single round it opens that
 * round's pairings, or under golfer secure scoring the current user's own pairing; with several
 * rounds it reopens the round chosen last. Manager-override events load in the constructor, others
 * on the first OnAppeared. NavigateCurrentGolferScoring finds the user's pairing by name and falls
 * back to the pairings list when the match is not unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page {
    public partial class EventRoundsScorePage : ContentPage, IApperable {
        Event event_;
        /// <summary>
        /// Null until the first load finishes; OnAppeared uses that to load only once.
        /// </summary>
        IEnumerable<EventRound> eventRounds;

        public EventRoundsScorePage(Event event_) {
            InitializeComponent();
            this.event_ = event_;
            NavigationPage.SetBackButtonTitle(this,string.Empty);
            if(this.event_.IsManagerOverride) {
                GetEventRounds_Requested(this,EventArgs.Empty);
            }
        }

        public void OnAppeared() {
            // With manager override the constructor has already started the load.
            if(eventRounds == null && !event_.IsManagerOverride) {
                GetEventRounds_Requested(this,EventArgs.Empty);
            }
        }

        void ProcessGetEventRoundsResponse(IEnumerable<EventRound> response) {
            eventRounds = response;
            lstRounds.ItemsSource = eventRounds;
            // A single round skips the list and opens scoring for that round directly.
            if(eventRounds.Count() == 1) {
                var round = eventRounds.First();
                if(round.Event.SecureScoring && round.Event.CanScore && round.Event.SecureScoringType == Event.ScoringType.Golfer) {
                    NavigateCurrentGolferScoring(round);
                }
                else {
                    // Pushed without animation, since the user did not choose it.
                    Navigation.PushAsync(new EventPairingsScorePage(eventRounds.First()),false);
                }
            }
            else if(!string.IsNullOrEmpty(event_.LastEventRoundID)) {
                // LastEventRoundID is set in Round_ItemSelected, so coming back to a multi-round
                // event reopens the round picked before; an ID no longer listed opens nothing.
                var round = eventRounds.FirstOrDefault(ev => ev.EventRoundID == event_.LastEventRoundID);
                if(round != null) {
                    Navigation.PushAsync(new EventPairingsScorePage(round));
                }
            }
        }

        async void GetEventRounds_Requested(object sender,EventArgs e) {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event rounds"),true);
            var response = await API.WebService.GetEventRounds(event_);
            if(App.CurrentApp.DuplicateFound) {
                return;
            }
            await Navigation.PopPopupAsync(true);
            ProcessGetEventRoundsResponse(response);
        }

        async void Round_ItemSelected(object sender,EventArgs e) {
            var round = lstRounds.SelectedItem as EventRound;
            if(round != null) {
                if(round.Event.SecureScoring && round.Event.CanScore && round.Event.SecureScoringType == Event.ScoringType.Golfer) {
                    await NavigateCurrentGolferScoring(round);

                }
                else {
                    // Recorded only on the pairings path, not when golfer secure scoring opens the
                    // user's own pairing.
                    round.Event.LastEventRoundID = round.EventRoundID;
                    Navigation.PushAsync(new EventPairingsScorePage(round));
                }
            }
            lstRounds.SelectedItem = null;
        }

        async Task NavigateCurrentGolferScoring(EventRound round) {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"),true);

            var pairings = await API.WebService.GetEventRoundPairings(round);
            EventRoundPairing selectedPairing = null;
            var counter = 0;
            foreach(var pairing in pairings) {
                foreach(var golfer in pairing.Golfers) {
                    // Matching is case-insensitive substring matching on the golfer's name, not
                    // exact equality.
                    var golferName = golfer.ToLower();
                    var firstName = CYDEVEX.Model.User.Current.FirstName.ToLower();
                    var lastName = CYDEVEX.Model.User.Current.LastName.ToLower();
                    // Every matching golfer counts, across all pairings; e.g. a user named Ann Lee
                    // matches both "Ann Lee" and "Joann Leeds", counter reaches 2, and the
                    // pairings list opens instead.
                    if(golferName.Contains(firstName) && golferName.Contains(lastName)) {
                        selectedPairing = pairing;
                        counter++;
                    }
                }
            }
            // With no match or several matches, the user picks from the pairings list; with
            // exactly one, that golfer's pairing opens directly.
            if(selectedPairing == null || counter > 1) {
                await Navigation.PopPopupAsync(true);
                Navigation.PushAsync(new EventPairingsScorePage(round));
            }
            else {
                await Navigation.PopPopupAsync(true);
                if(round.Format == "bestball") {
                    Navigation.PushAsync(new EventScoreFourBallPage(selectedPairing));
                }
                else {
                    Navigation.PushAsync(new EventScorePage(selectedPairing));
                }
            }
        }
    }
}
