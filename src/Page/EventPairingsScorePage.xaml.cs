/*
 * Lists every golfer of an event round, one row per golfer, and opens the scoring page for the
 * tapped golfer's pairing. Pairings are fetched as soon as the page is built, behind a wait popup,
 * and a duplicate stops the load before the popup is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page {
    public partial class EventPairingsScorePage : ContentPage {
        EventRound eventRound;
        bool managerOverride;

        public EventPairingsScorePage(EventRound eventRound,bool managerOverride = false) {
            InitializeComponent();
            this.eventRound = eventRound;
            this.managerOverride = managerOverride;
            NavigationPage.SetBackButtonTitle(this,string.Empty);
            GetEventRoundPairings_Requested(this,EventArgs.Empty);
        }

        void ProcessGetEventRoundPairingsResponse(IEnumerable<EventRoundPairing> response) {
            // A pairing with four golfers yields four rows, each keeping the pairing and the
            // golfer's position within it.
            var sorted = response.SelectMany(p => p.Golfers.Select((g,index) => new EventRoundPairing.EventRoundPairingGolfer(p,index)));
            sorted = sorted.OrderBy(p => p.Title);
            lstPairings.ItemsSource = sorted;
        }

        async void GetEventRoundPairings_Requested(object sender,EventArgs e) {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event golfers"),true);
            var response = await API.WebService.GetEventRoundPairings(eventRound);
            if(App.CurrentApp.DuplicateFound) {
                return;
            }
            await Navigation.PopPopupAsync(true);
            ProcessGetEventRoundPairingsResponse(response);
        }

        void Pairing_ItemSelected(object sender,EventArgs e) {
            var pairingGolfer = lstPairings.SelectedItem as EventRoundPairing.EventRoundPairingGolfer;
            if(pairingGolfer != null) {
                // Best-ball rounds use the four-ball scoring page and any other format the
                // standard one; both receive the whole pairing, not just the golfer.
                if(eventRound.Format == "bestball") {
                    Navigation.PushAsync(new EventScoreFourBallPage(pairingGolfer.EventRoundPairing));
                }
                else {
                    Navigation.PushAsync(new EventScorePage(pairingGolfer.EventRoundPairing));
                }
            }
            // Clearing the selection lets the same golfer be tapped again.
            lstPairings.SelectedItem = null;
        }
    }
}
