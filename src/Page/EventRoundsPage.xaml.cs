/*
 * Lists an event's rounds and moves the user on to round pairings. Rounds load behind a wait popup
 * on the first OnAppeared while eventRounds is still null. With one round its pairings page opens
 * at once. With several, the round last picked through Round_ItemSelected, which is stored on the
 * event, reopens. isAttest is passed unchanged to each pairings page opened here, and
 * NavigateCurrentGolferAttest looks for the user's own pairing to open an attest page.
 */
using CYDEVEX.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CYDEVEX.API;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventRoundsPage : ContentPage, IApperable
    {
        Event event_;
        IEnumerable<EventRound> eventRounds;
        /// <summary>
        /// Set only by the constructor and forwarded to each EventPairingsPage this page opens.
        /// </summary>
        bool isAttest = false;

        public EventRoundsPage(Event event_, bool isAttest = false)
        {
            InitializeComponent();

            this.event_ = event_;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            this.isAttest = isAttest;
        }

        void ProcessGetEventRoundsResponse(IEnumerable<EventRound> response)
        {
            eventRounds = response;
            lstRounds.ItemsSource = eventRounds;

            if (eventRounds.Count() == 1)
            {
                // With exactly one round, either branch below opens that round's pairings page
                // with animation off, going past the list.
                EventRound singleRound = eventRounds.First();

                if(singleRound.Event.SecureScoring
                   && singleRound.Event.CanScore
                   && singleRound.Event.SecureScoringType == Event.ScoringType.Golfer)
                {
                    Navigation.PushAsync(new EventPairingsPage(eventRounds.First(), isAttest), false);
                }
                else
                    Navigation.PushAsync(new EventPairingsPage(eventRounds.First(), isAttest), false);
            }
            else
            {
                // With zero or several rounds the list stays visible, unless the event holds a
                // round ID that appears in this response; that round's pairings then open on top.
                if (!string.IsNullOrEmpty(event_.LastEventRoundID))
                {
                    EventRound lastRound = eventRounds.FirstOrDefault(ev => ev.EventRoundID == event_.LastEventRoundID);
                    if (lastRound != null)
                    {
                        Navigation.PushAsync(new EventPairingsPage(lastRound, isAttest));
                    }
                }
            }
        }

        async void GetEventRounds_Requested(object sender, EventArgs e)
        {
            WaitPage waitPage = new WaitPage("Fetching event rounds");
            await Navigation.PushPopupAsync(waitPage);

            var response = await WebService.GetEventRounds(event_);
            if (App.CurrentApp.DuplicateFound)
                return;

            await Navigation.PopPopupAsync();

            ProcessGetEventRoundsResponse(response);
        }

        /// <summary>
        /// Fetches only while eventRounds is null. Once the list is loaded, returning to this page
        /// shows the cached list and does not navigate on its own.
        /// </summary>
        public void OnAppeared()
        {
            if (eventRounds == null)
            {
                GetEventRounds_Requested(this, EventArgs.Empty);
            }
        }

        void Round_ItemSelected(object sender, EventArgs e)
        {
            var eventRound = lstRounds.SelectedItem as EventRound;
            if (eventRound != null)
            {
                // Storing the chosen round on the event lets the next load of this page reopen it
                // automatically.
                eventRound.Event.LastEventRoundID = eventRound.EventRoundID;
                Navigation.PushAsync(new EventPairingsPage(eventRound, isAttest));
            }
            lstRounds.SelectedItem = null;
        }

        async Task NavigateCurrentGolferAttest(EventRound round)
        {
            WaitPage waitPage = new WaitPage("Fetching event scoring");
            await Navigation.PushPopupAsync(waitPage);

            var response = await WebService.GetEventRoundPairings(round);

            EventRoundPairing myPairing = null;
            int pairingCount = 0;

            // A golfer entry matches when it contains both the user's first and last name,
            // ignoring case. pairingCount counts every match in every pairing. Two or more matches
            // fall back to the full pairings list, as does no match.
            foreach (var pairing in response)
            {
                foreach (var golfer in pairing.Golfers)
                {
                    if (golfer.ToLower().Contains(User.Current.FirstName.ToLower()) && golfer.ToLower().Contains(User.Current.LastName.ToLower()))
                    {
                        myPairing = pairing;
                        pairingCount++;
                    }
                }
            }

            // Falls back to the general pairings page for this round when no golfer entry matched
            // or more than one did.
            if (myPairing == null || pairingCount > 1)
            {
                await Navigation.PopPopupAsync();
                Navigation.PushAsync(new EventPairingsPage(round, isAttest));
            }
            else
            {
                await Navigation.PopPopupAsync();
                // Only the format string "bestball" gets the four-ball attest page; every other
                // format gets the standard attest page. The wait popup is popped in both outcomes
                // before the push.
                if (round.Format == "bestball")
                {
                    EventAttestFourBallPage page = new EventAttestFourBallPage(myPairing);
                    Navigation.PushAsync(page);
                }
                else
                {
                    EventAttestPage page = new EventAttestPage(myPairing);
                    Navigation.PushAsync(page);
                }
            }
        }
    }
}
