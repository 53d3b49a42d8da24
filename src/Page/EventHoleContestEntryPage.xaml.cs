/*
 * A modal form for adding or editing one hole contest entry, with a picker of the round's golfers
 * and a measurement text box. The three-argument constructor starts empty. The four-argument one
 * preloads the entry's value and golfer and locks the picker. checkIfCanSave decides whether Save
 * is enabled and runs on picker and text changes. Save sends the contest id, golfer id and text to
 * WebService.AddContestEntry, shows any non-empty response as an error, and then closes the modal.
 */
using System;
using System.Collections.Generic;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.API;
using CYDEVEX.Model;

namespace CYDEVEX.Page
{
    public partial class EventHoleContestEntryPage : ContentPage
    {
        private List<HoleContest> holeContests = new List<HoleContest>();
        private HoleContest contest;
        private HoleContestEntry entry;
        private EventGolferRoundScoring eventGolferRoundScoring;
        private int hole;

        public EventHoleContestEntryPage(EventGolferRoundScoring eventGolferRoundScoring, int hole, HoleContest contest)
        {
            InitializeComponent();

            this.eventGolferRoundScoring = eventGolferRoundScoring;
            this.contest = contest;
            this.hole = hole;

            lblMeasurement.Text = contest.Measurement;

            // Names are added in Golfers order, so a picker index is also an index into Golfers,
            // which btnSave_Clicked depends on.
            foreach (EventGolferRoundScoringGolfer golfer in this.eventGolferRoundScoring.Golfers)
            {
                pkrPlayer.Items.Add(golfer.Name);
            }
        }

        public EventHoleContestEntryPage(EventGolferRoundScoring eventGolferRoundScoring, int hole, HoleContest contest, HoleContestEntry entry)
        {
            InitializeComponent();

            this.eventGolferRoundScoring = eventGolferRoundScoring;
            this.contest = contest;
            this.hole = hole;
            this.entry = entry;

            lblMeasurement.Text = contest.Measurement;
            txtMeasurement.Text = this.entry.Value;

            // If no golfer matches the entry's EventGolferId, selectedIndex stays 0 and the first
            // golfer is shown.
            int index = 0;
            int selectedIndex = 0;

            foreach (EventGolferRoundScoringGolfer golfer in this.eventGolferRoundScoring.Golfers)
            {
                // EventGolferID is converted to int to compare with the entry. If more than one
                // golfer matches, the last match wins.
                if (Convert.ToInt32(golfer.EventGolferID) == entry.EventGolferId)
                {
                    selectedIndex = index;
                }

                pkrPlayer.Items.Add(golfer.Name);
                index++;
            }

            pkrPlayer.SelectedIndex = selectedIndex;
            // The picker is locked, so an edited entry keeps its golfer.
            pkrPlayer.IsEnabled = false;
        }

        private void Player_SelectedIndexChanged(object sender, EventArgs e)
        {
            checkIfCanSave();
        }

        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            // This indexes Golfers with SelectedIndex, which has to be at least 0. checkIfCanSave
            // only enables Save in that case.
            EventGolferRoundScoringGolfer selectedGolfer = eventGolferRoundScoring.Golfers[pkrPlayer.SelectedIndex];
            int eventGolferId = Convert.ToInt32(selectedGolfer.EventGolferID);
            int contestId = contest.Id;
            string value = txtMeasurement.Text;

            await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, new WaitPage("Saving Contest Entry"));
            string response = await CYDEVEX.API.WebService.AddContestEntry(contestId, eventGolferId, value);

            await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(this.Navigation);

            // An empty response means success. Any other text is shown to the user as the error
            // message.
            if (response != "")
            {
                await DisplayAlert("Error", response, "OK");
            }

            // The modal is popped in either case, so after an error the alert shows first and then
            // the form closes.
            await Navigation.PopModalAsync();
        }

        private void checkIfCanSave()
        {
            // For example, index 2 with "14.5" enables Save. Index -1, or empty or null text,
            // disables it.
            if (pkrPlayer.SelectedIndex >= 0 && !string.IsNullOrEmpty(txtMeasurement.Text))
            {
                btnSave.IsEnabled = true;
            }
            else
            {
                btnSave.IsEnabled = false;
            }
        }

        private void Measurement_TextChanged(object sender, TextChangedEventArgs e)
        {
            checkIfCanSave();
        }
    }
}
