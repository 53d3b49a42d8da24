/*
 * A popup page that records one hole's score: the quick buttons, a picker for 10 to 20 and a clear
 * action all set updateValue and then go through UpdateEventRoundScore_Requested. That method
 * checks the round's maximum, shows a wait popup, sends the score for golferHole and then for each
 * teammate hole, writes each reply's score back onto its hole, closes both popups and reports
 * through TeamScoreUpdated and then ScoreUpdateComplete. Closing with the back button or a
 * background tap reports null instead. If DuplicateFound is set after a send, the method stops
 * before closing anything or reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CYDEVEX.Model;
using CYDEVEX.API;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoringPage : PopupPage {

        EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;
        List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> otherGolferHoles;
        EventRound round;
        /// <summary>
        /// The score text to send: a button's text, a picked value from 10 to 20, or "-1" for
        /// clear; null while the picker is on its empty entry or has no selection.
        /// </summary>
        string updateValue;

        /// <summary>
        /// Gets golferHole's update reply, which can be null, or null when the page is dismissed
        /// without an update.
        /// </summary>
        public Action<EventRoundScoreUpdate> ScoreUpdateComplete;
        public Func<EventGolferRoundScoring.EventGolferRoundScoringGolferHole, Task> TeamScoreUpdated;

        /// <summary>
        /// When otherGolferHoles is given (the teammates in team formats), each of its holes
        /// receives the same score after golferHole.
        /// </summary>
        public ScoringPage(EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole, List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> otherGolferHoles, EventRound round) {

            InitializeComponent();

            this.golferHole = golferHole;
            this.otherGolferHoles = otherGolferHoles;
            this.round = round;
            // The leading empty entry stands for no choice; the quick buttons cover 1 to 9.
            pkrScore.Items.Add("");
            // The bound of 21 stops at 20, so the picker holds 12 entries: the empty one, then 10
            // through 20.
            for (int index = 10; index < 21; index++) {
                pkrScore.Items.Add(index.ToString());
            }
        }

        /// <summary>
        /// Both dismissal paths report null, so ScoreUpdateComplete always hears once whichever way
        /// the page closes.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            ScoreUpdateComplete?.Invoke(null);
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked() {
            ScoreUpdateComplete?.Invoke(null);
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// A null reply leaves the hole's score as it was.
        /// </summary>
        void ProcessUpdateEventRoundScoreResponseForGolfer(EventRoundScoreUpdate response, EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHoleToUpdate) {
            if (response != null) {
                golferHoleToUpdate.Score = response.Score;
            }
        }

        /// <summary>
        /// Convert.ToInt32 reads the clear value as -1, which never passes the cap. A MaxScore that
        /// is not a positive number means no cap. For example, with MaxScore "8", a picked 10
        /// brings up the alert and nothing is sent.
        /// </summary>
        async void UpdateEventRoundScore_Requested(object sender, EventArgs e) {

            // The round's MAXSCORE, when set, caps the score of a hole.
            if (round != null && int.TryParse(round.MaxScore, out int maxScore) && maxScore > 0 && Convert.ToInt32(updateValue) > maxScore) {
                await DisplayAlert("Maximum Score", string.Format("The maximum score for a hole in this round is {0}.", maxScore), "OK");
                return;
            }

            WaitPage waitPage = new WaitPage("Updating event scoring");
            await Navigation.PushPopupAsync(waitPage);

            // Updates are sent one at a time, golferHole first, then each other hole in order.
            var response = await WebService.UpdateEventRoundScore(new EventRoundScoreUpdate { EventRoundID = golferHole.EventRoundID, Hole = golferHole.Hole, Score = updateValue }, User.Current.CurrentEventGolferId);
            if (App.CurrentApp.DuplicateFound)
                return;

            ProcessUpdateEventRoundScoreResponseForGolfer(response, golferHole);
            if (otherGolferHoles != null) {
                foreach (var otherGolferHole in otherGolferHoles) {
                    var otherResponse = await WebService.UpdateEventRoundScore(new EventRoundScoreUpdate { EventRoundID = otherGolferHole.EventRoundID, Hole = otherGolferHole.Hole, Score = updateValue }, User.Current.CurrentEventGolferId);
                    if (App.CurrentApp.DuplicateFound)
                        return;

                    ProcessUpdateEventRoundScoreResponseForGolfer(otherResponse, otherGolferHole);
                }
            }
            // The first pop removes the WaitPage and the second removes this popup page.
            await Navigation.PopPopupAsync();
            await Navigation.PopPopupAsync();

            if (TeamScoreUpdated != null)
                await TeamScoreUpdated(golferHole);
            ScoreUpdateComplete?.Invoke(response);
        }

        void ScoreOther_IndexChanged(object sender, EventArgs e) {
            // ElementAtOrDefault gives null when nothing is selected, so that case resets the
            // button the same way as picking the empty entry.
            var item = pkrScore.Items.ElementAtOrDefault(pkrScore.SelectedIndex);
            if (!string.IsNullOrEmpty(item)) {
                btnScoreOther.Text = item;
                updateValue = item;
            }
            else {
                btnScoreOther.Text = "Other";
                updateValue = null;
            }
        }

        /// <summary>
        /// The pressed button's own text is sent as the score, so each quick button's label must be
        /// the number to record.
        /// </summary>
        void Score_Clicked(object sender, EventArgs e) {
            var button = sender as Button;
            if (button != null) {
                updateValue = button.Text;
                UpdateEventRoundScore_Requested(this, EventArgs.Empty);
            }
        }

        void ScoreOther_Clicked(object sender, EventArgs e) {
            // With no value picked yet, tapping Other opens the picker instead of sending.
            if (string.IsNullOrEmpty(updateValue)) {
                pkrScore.Focus();
            }
            else {
                UpdateEventRoundScore_Requested(this, EventArgs.Empty);
            }
        }

        void ScoreClear_Clicked(object sender, EventArgs e) {
            // The clear action sends "-1" through the same update path as any other value.
            updateValue = "-1";
            UpdateEventRoundScore_Requested(this, EventArgs.Empty);
        }
    }
}
