/*
 * A popup that sets a putt value for one hole, with the option of copying it to other golfers'
 * holes. The fixed buttons send their own text. The Other picker sets a pending value and sends it
 * on a second press, and Clear sends "-1". Every path sets updateValue and then calls
 * UpdateEventRoundPutt_Requested, which sends one update per hole in turn and writes each returned
 * putt back onto that hole. After the last update it pops the wait popup and then this popup.
 */
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CYDEVEX.Model;
using CYDEVEX.API;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuttingPage : PopupPage {

        EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;
        /// <summary>
        /// Null when only the one hole is updated; otherwise each hole here is sent the same value
        /// after the main hole.
        /// </summary>
        IEnumerable<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> otherGolferHoles;
        /// <summary>
        /// Shared by all the handlers; this is the text the next update sends as the putt.
        /// </summary>
        string updateValue;
        Event event_;

        public PuttingPage(EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole, IEnumerable<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> otherGolferHoles = null, Event event_ = null) {

            InitializeComponent();

            this.golferHole = golferHole;
            this.otherGolferHoles = otherGolferHoles;
            this.event_ = event_;
            // The blank first entry lets the picker be cleared. The loop stops before 21, so the
            // entries after it are 6 through 20.
            pkrPutt.Items.Add("");
            for(int index = 6; index < 21; index++) {
                pkrPutt.Items.Add(index.ToString());           
            }
        }

        void ProcessUpdateEventRoundPuttResponseForGolfer(EventRoundPuttUpdate response, EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHoleToUpdate) {
            // A null response leaves the hole's existing putt unchanged.
            if (response != null) {
                golferHoleToUpdate.Putt = response.Putt;
            }
        }

        async void UpdateEventRoundPutt_Requested(object sender, System.EventArgs e) {

            EventRoundPuttUpdate response = null;

            WaitPage waitPage = new WaitPage("Updating event putting");
            await Navigation.PushPopupAsync(waitPage);

            response = await WebService.UpdateEventRoundPutt(new EventRoundPuttUpdate { EventRoundID = golferHole.EventRoundID, Hole = golferHole.Hole, Putt = updateValue });
            if (App.CurrentApp.DuplicateFound)
                return;

            ProcessUpdateEventRoundPuttResponseForGolfer(response, golferHole);
            if (otherGolferHoles != null) {
                foreach (var otherGolferHole in otherGolferHoles) {
                    response = await WebService.UpdateEventRoundPutt(new EventRoundPuttUpdate { EventRoundID = otherGolferHole.EventRoundID, Hole = otherGolferHole.Hole, Putt = updateValue });
                    if (App.CurrentApp.DuplicateFound)
                        return;

                    ProcessUpdateEventRoundPuttResponseForGolfer(response, otherGolferHole);
                }
            }
            // The first pop removes the wait popup and the second closes this putting popup.
            await Navigation.PopPopupAsync();
            await Navigation.PopPopupAsync();
        }

        void PuttOther_IndexChanged(object sender, System.EventArgs e) {
            // ElementAtOrDefault returns null for a SelectedIndex of -1, and the check below
            // treats that like the blank entry.
            var item = pkrPutt.Items.ElementAtOrDefault(pkrPutt.SelectedIndex);
            if (!string.IsNullOrEmpty(item)) {
                btnPuttOther.Text = item;
                updateValue = item;
            } 
            else {
                // Choosing the blank entry restores the button label and clears the pending value.
                btnPuttOther.Text = "Other";
                updateValue = null;
            }
        }

        void Putt_Clicked(object sender, System.EventArgs e) {
            var button = sender as Button;
            if (button != null) {
                updateValue = button.Text;
                UpdateEventRoundPutt_Requested(this, System.EventArgs.Empty);
            }
        }

        void PuttOther_Clicked(object sender, System.EventArgs e) {
            // With no value chosen yet, the first press opens the picker, and a later press sends
            // the value once one is picked.
            if (string.IsNullOrEmpty(updateValue)) {
                pkrPutt.Focus();
            }
            else {
                UpdateEventRoundPutt_Requested(this, System.EventArgs.Empty);
            }
        }

        void PuttClear_Clicked(object sender, System.EventArgs e) {
            updateValue = "-1";    
            UpdateEventRoundPutt_Requested(this, System.EventArgs.Empty);
        }
    }
}
