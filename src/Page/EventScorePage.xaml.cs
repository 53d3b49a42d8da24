/*
 * Shows one pairing's round scoring one hole at a time and lets the user enter scores, putts and
 * fairways, attest holes their marker scored, and ask for an official ruling. The constructor
 * fetches teams and scoring behind a wait popup, fills the two hole pickers and picks a starting
 * hole; choosing a hole rebuilds the rows, one per golfer or one per team in scramble and
 * foursomes formats, plus pace rows for the signed-in golfer. A timer started on each appearance
 * and the pull-to-refresh command refetch scoring and rebuild the rows the same way. They share
 * eventGolferRoundScoring, eventTeams and the isUpdating flag, which makes the timer skip while a
 * manual refresh or an attest prompt is open. Score, putt and fairway buttons store the tapped row
 * in golferHole and pass ScoreUpdateAllowed before opening an editor or sending an update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.View;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page
{
    public partial class EventScorePage : ContentPage
    {
        /// <summary>
        /// The pairing given to the constructor; its EventRound and Event supply the ids, round
        /// number and name, and the CanAttest, CanNeedRuling, HoleByHoleAttest and
        /// IsManagerOverride switches read across the page.
        /// </summary>
        private EventRoundPairing eventRoundPairing;
        /// <summary>
        /// Latest scoring response, replaced as a whole on every successful fetch or refresh and
        /// read by the format checks, row builders, attest updates and score guards. It is null
        /// until the first fetch succeeds.
        /// </summary>
        private EventGolferRoundScoring eventGolferRoundScoring;
        /// <summary>
        /// Row whose button was last tapped; the score, putt and fairway handlers set it, then
        /// ScoreUpdateAllowed and the fairway update read it.
        /// </summary>
        private EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;
        /// <summary>
        /// Source for the timer of the most recent appearance; OnDisappearing cancels it.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Teams of the event, fetched once in the initial load and not on refresh. While it is
        /// null, scramble and foursomes pages fall back to one row per golfer.
        /// </summary>
        private List<EventTeam> eventTeams;
        /// <summary>
        /// One-based hole picked in the ruling picker and sent with the ruling request.
        /// </summary>
        private int officialHole;
        /// <summary>
        /// False until the ruling picker's first index change; that first change only records the
        /// hole, and every later change also sends the request.
        /// </summary>
        private bool officialHoleInitialized;
        /// <summary>
        /// True while a pull-to-refresh runs or an attest prompt is open; the timer refresh returns
        /// at once while it is set. ScoreUpdateComplete and each attest choice clear it.
        /// </summary>
        private bool isUpdating=false;
        /// <summary>
        /// Set once SetInitialHole has run, so any later load selects hole 1 instead of searching
        /// for the first open hole.
        /// </summary>
        private bool initialHoleSet;

        /// <summary>
        /// Starts a periodic refresh for as long as the page is visible, every 30 seconds when the
        /// event allows attesting and every 300 seconds otherwise, and wires the list's
        /// pull-to-refresh to the cached RefreshCommand.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var refreshTime = 300; //5 minutes
            if(eventRoundPairing.EventRound.Event.CanAttest)
            {
                refreshTime = 30;//30 seconds
            }
            lstGolfers.RefreshCommand = RefreshCommand;
            var timeInterval = TimeSpan.FromSeconds(refreshTime);
            // A new token source on every appearance; the timer keeps its own source in a local,
            // so a timer started by an earlier visit stops once that source is cancelled.
            var source = tokenSource = new CancellationTokenSource();

            // Returning false from the callback stops Device.StartTimer and returning true
            // schedules the next tick. The first timed refresh comes one full interval after
            // appearing, since the constructor has already started the initial load.
            Device.StartTimer(timeInterval, () =>
            {
                if (source.IsCancellationRequested)
                {
                    return false;
                }
                // The timer callback runs on the main thread, and so does the refresh it starts.
                _ = RefreshEventScoringThreaded(source.Token);
                return true;
            });
        }

        /// <summary>
        /// Cancelling makes the timer stop at its next tick and makes a refresh in flight stop at
        /// its next cancellation check. The null test covers the page disappearing before it ever
        /// appeared.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
        }

        /// <summary>
        /// Resets the hole attest store, sets the title to the event name and the round label, then
        /// starts the initial load. That load is an async void handler, so the constructor returns
        /// before any data arrives and the pickers fill later.
        /// </summary>
        public EventScorePage(EventRoundPairing eventRoundPairing)
        {
            InitializeComponent();
            // Starts the store empty, so no marked hole is prompted on this page until
            // SetHoleAttests refills it from this pairing's scoring.
            User.Current.HoleAttests = new UserHoleAttests();
            this.eventRoundPairing = eventRoundPairing;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            Title = eventRoundPairing.EventRound.Event.Name;
            lblRound.Text = string.Format("Rnd {0}", eventRoundPairing.EventRound.RoundNumber);
            GetEventGolferRoundScoring_Requested(this, EventArgs.Empty);
        }

        /// <summary>
        /// True when the response's Format equals "scramble", ignoring case under the current
        /// culture; a null Format counts as not scramble. It reads eventGolferRoundScoring, so it
        /// needs a loaded response.
        /// </summary>
        private bool isScramble() {
            if (eventGolferRoundScoring.Format !=null && eventGolferRoundScoring.Format.Equals("scramble", StringComparison.CurrentCultureIgnoreCase)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test on RFormat against "foursomes". Either format being true switches the row
        /// builders to one row per team when teams are loaded.
        /// </summary>
        private bool isFoursomes() {
            if (eventGolferRoundScoring.RFormat != null && eventGolferRoundScoring.RFormat.Equals("foursomes", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callback handed to each ScoringPage for when a score update finishes. It alerts when the
        /// server reports both OutOfPosition and ShouldAlert, with TimeBehind in the text, then
        /// offers the attest prompt for the selected hole if that hole is marked. isUpdating is
        /// cleared even when the response is null.
        /// </summary>
        public void ScoreUpdateComplete(EventRoundScoreUpdate response)
        {
            if (response != null)
            {
                if (response.OutOfPosition && response.ShouldAlert)
                {
                    var message = string.Format("Your Pairing is out of position by {0}. Please communicate with the players in your pairing to make up this time.", response.TimeBehind);
                    // The alert is not awaited, so the marked-hole check below runs while the
                    // alert is still showing.
                    DisplayAlert("Out of Position Alert!", message, "Ok");
                }

                // SelectedIndex + 1 turns the zero-based picker index into the one-based hole,
                // e.g. index 4 is hole 5.
                if (ShouldNotifyOfMarkedHole(pkrHole.SelectedIndex + 1))
                {
                    ShowNotifyOfMarkedHole(pkrHole.SelectedIndex + 1);
                }

            }
            isUpdating = false;
        }

        /// <summary>
        /// Handles the initial fetch. A missing response or hole list stops the refresh spinner and
        /// shows an error; otherwise the response is stored first, since the picker selection and
        /// every step after it read eventGolferRoundScoring. Then both pickers get one item per
        /// hole, the starting hole is chosen, and hole contests and hole attests are applied.
        /// </summary>
        private async Task ProcessGetEventGolferRoundScoringResponse(EventGolferRoundScoring response)
        {
            if (response == null || response.Holes == null)
            {
                lstGolfers.IsRefreshing = false;
                await DisplayAlert("", "There was a problem fetching the event scoring.  Please try again later.", "OK");
                return;
            }
            eventGolferRoundScoring = response;
            pkrHole.Items.Clear();
            pkrHoleOfficial.Items.Clear();
            foreach (var hole in eventGolferRoundScoring.Holes)
            {
                // Items.Count + 1 numbers the items as they are added, so 18 holes give "Hole 1"
                // to "Hole 18" in both pickers.
                pkrHole.Items.Add(string.Format("Hole {0}", pkrHole.Items.Count + 1));
                pkrHoleOfficial.Items.Add(string.Format("Hole {0}", pkrHoleOfficial.Items.Count + 1));
            }

            // Only the first load searches for the user's first open hole; a later call selects
            // hole 1 when there are holes.
            if (!initialHoleSet)
            {
                SetInitialHole();
            }
            else
            {

                if (pkrHole.Items.Count > 0)
                {
                    pkrHole.SelectedIndex = 0;
                    pkrHoleOfficial.SelectedIndex = 0;
                }
            }

            // ShowNotifyOfMarkedHole is not awaited here, so the contest and attest steps run
            // while the prompt is open.
            if (ShouldNotifyOfMarkedHole(pkrHole.SelectedIndex + 1))
            {
                ShowNotifyOfMarkedHole(pkrHole.SelectedIndex + 1);
            }

            SetHoleContests(eventGolferRoundScoring);
            await SetHoleAttests(eventGolferRoundScoring);
        }


        /// <summary>
        /// Shows the bottom container only when at least one hole contest matches both the selected
        /// one-based hole and this round's EventRoundID read as an int. For example, picker index 6
        /// is hole 7, and the container shows when some contest has HoleId 7 and the same RoundId.
        /// </summary>
        private void SetHoleContests(CYDEVEX.Model.EventGolferRoundScoring scoring)
        {
            int currentHole = pkrHole.SelectedIndex + 1;
            int currentRoundId = Convert.ToInt32(scoring.EventRoundPairing.EventRound.EventRoundID);
            var contestItems = scoring.HoleContests.Where(p => p.HoleId == currentHole && p.RoundId == currentRoundId).ToList();
            if (contestItems.Count > 0)
            {
                containerBottom.IsVisible = true;
            }
            else
            {
                containerBottom.IsVisible = false;
            }
        }

        /// <summary>
        /// Chooses the starting hole for the signed-in golfer. The pairing's Hole text is reduced
        /// to its digits for the hole the group started on, e.g. "10B" gives 10. From there the
        /// search walks forward, wrapping from 18 to 1, and selects the first hole whose scores are
        /// not all entered, "0" marking an empty score. With no signed-in golfer it selects hole 1.
        /// </summary>
        private void SetInitialHole()
        {

            if (User.Current.CurrentEventGolferId != null)
            {
                var currentRoundOn = Convert.ToInt32(new string(eventGolferRoundScoring.EventRoundPairing.Hole.Where(c => Char.IsDigit(c)).ToArray()));
                // Stays null unless the signed-in golfer's own row has a score-for id; then it
                // holds that id and the second search below is used.
                int? scoreForGolferId = null;
                foreach (var golfer in eventGolferRoundScoring.Golfers)
                {
                    if (golfer.EventGolferScoreForId != null)
                    {
                        if (!string.IsNullOrEmpty(golfer.EventGolferID))
                        {
                            var golferId = Convert.ToInt32(golfer.EventGolferID);
                            if (golferId == User.Current.CurrentEventGolferId.Value)
                            {
                                scoreForGolferId = Convert.ToInt32(golfer.EventGolferScoreForId);
                            }
                        }
                    }
                }

                if (!scoreForGolferId.HasValue)
                {
                    // Example: starting on 10 with holes 10 and 11 fully scored and a "0" on hole
                    // 12, the loop selects 12. If every hole is complete, the loop comes back
                    // round to 10 and 10 stays selected.
                    int loopHole = currentRoundOn;
                    do
                    {
                        bool holeComplete = true;
                        foreach (var golfer in eventGolferRoundScoring.Golfers)
                        {
                            // A hole counts as complete only when every golfer's score at that
                            // index is not "0". Scores is indexed by hole minus one, so hole 18
                            // reads index 17.
                            holeComplete = holeComplete && golfer.Scores[loopHole - 1] != "0";
                        }
                        if (!holeComplete)
                        {
                            currentRoundOn = loopHole;
                            break;
                        }
                        loopHole += 1;
                        // Wrapping from 18 to 1 lets a round started on a later hole also check
                        // the holes before its start.
                        if (loopHole > 18)
                        {
                            loopHole = 1;
                        }
                    } while (loopHole != currentRoundOn);
                    // The picker index is the hole minus one, and both pickers are set to the same
                    // hole.
                    pkrHole.SelectedIndex = currentRoundOn - 1;
                    pkrHoleOfficial.SelectedIndex = currentRoundOn - 1;
                }
                else
                {
                    // Same lap as above, but only scores of the golfer whose id matches scoreForGolferId
                    // decide completeness. If no golfer matches, every hole counts as complete and
                    // the starting hole is kept.
                    int loopHole = currentRoundOn;
                    do
                    {
                        bool holeComplete = true;
                        foreach (var golfer in eventGolferRoundScoring.Golfers)
                        {
                            var golferId = Convert.ToInt32(golfer.EventGolferID);
                            // This branch runs only when scoreForGolferId has a value, so the ?? 0
                            // default never applies here.
                            if (golferId == (scoreForGolferId??0))
                            {

                                holeComplete = holeComplete && golfer.Scores[loopHole - 1] != "0";
                            }
                        }
                        if (!holeComplete)
                        {
                            currentRoundOn = loopHole;
                            break;
                        }
                        loopHole += 1;
                        if (loopHole > 18)
                        {
                            loopHole = 1;
                        }
                    } while (loopHole != currentRoundOn);
                    pkrHole.SelectedIndex = currentRoundOn - 1;
                    pkrHoleOfficial.SelectedIndex = currentRoundOn - 1;
                }

            }
            else
            {
                // No signed-in golfer, so hole 1 is selected when there are holes.
                if (pkrHole.Items.Count > 0)
                {
                    pkrHole.SelectedIndex = 0;
                    pkrHoleOfficial.SelectedIndex = 0;
                }
            }

            // Set after either branch, so any later load skips the search.
            initialHoleSet = true;
        }

        /// <summary>
        /// Initial load: opens a wait popup, fetches the event's teams and then the pairing's
        /// scoring, closes the popup and hands the scoring on. Teams load first, so the first row
        /// build can already group team formats. When the app reports DuplicateFound it returns
        /// before closing the popup or processing the response.
        /// </summary>
        private async void GetEventGolferRoundScoring_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"), true);
            
            eventTeams = await WebService.GetEventTeams(eventRoundPairing.EventRound.Event.EventID);
            
            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);

            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            await ProcessGetEventGolferRoundScoringResponse(response);
        }

        /// <summary>
        /// Copies the fairway value the server returned onto the row stored by Fairway_Clicked.
        /// </summary>
        private void ProcessUpdateEventRoundFairwayResponse(EventRoundFairwayUpdate response)
        {
            golferHole.Fairway = response.Fairway;
        }

        /// <summary>
        /// Toggles the tapped row's fairway flag: "0" is sent as "1" and any other value as "0",
        /// with the round and hole taken from the row. A wait popup covers the call, and
        /// DuplicateFound returns before closing it or applying the response.
        /// </summary>
        private async void UpdateEventRoundFairway_Requested(object sender, EventArgs e)
        {

            await Navigation.PushPopupAsync(new WaitPage("Updating event scoring"), true);

            var requestInfo = new EventRoundFairwayUpdate()
            {
                EventRoundID = this.golferHole.EventRoundID,
                Hole = this.golferHole.Hole,
                Fairway = this.golferHole.Fairway == "0" ? "1" : "0"
            };

            var response = await WebService.UpdateEventRoundFairway(requestInfo);

            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            ProcessUpdateEventRoundFairwayResponse(response);
        }

        /// <summary>
        /// Rebuilds the page for the selected hole: the header labels, the rows, the pace rows for
        /// the signed-in golfer, the list height and attest button layout, the attest flags, the
        /// attest prompt and the hole contests.
        /// </summary>
        private void Hole_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault gives null for index -1 or an index past the end, so the labels
            // are cleared instead of the lookup throwing.
            var hole = eventGolferRoundScoring.Holes.ElementAtOrDefault(pkrHole.SelectedIndex);

            if (hole != null)
            {
                btnHole.Text = string.Format("Hole {0}", pkrHole.SelectedIndex + 1);
                lblPar.Text = string.Format("Par {0}", hole.Par);
                lblHandicap.Text = string.Format("HCP {0}", hole.Handicap);
                lblYards.Text = string.Format("{0} Yards", hole.Yards);
            }
            else
            {
                btnHole.Text = string.Empty;
                lblPar.Text = string.Empty;
                lblHandicap.Text = string.Empty;
                lblYards.Text = string.Empty;
            }

            ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> observableList = null;

            // Team formats group golfers: the first golfer met from each team gets a row named for
            // the team and later teammates are skipped. Grouping needs eventTeams; without it the
            // per-golfer branch below is used.
            if ((isScramble() || isFoursomes()) && eventTeams != null)
            {
                var currentHoleIndex = pkrHole.SelectedIndex;
                var selectedHole = eventGolferRoundScoring.Holes[currentHoleIndex];
                var allEventTeams = new List<EventTeam>();
                var tempObservableList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                foreach (var golfer in eventGolferRoundScoring.Golfers)
                {
                    // A golfer with no team gives a null team; each such golfer gets a row of its
                    // own under its own name.
                    var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));

                    // allEventTeams holds the teams that already have a row. A null team is added
                    // too but never blocks a row, since the null test passes first.
                    if (team == null || !allEventTeams.Contains(team))
                    {

                        allEventTeams.Add(team);

                        if (team != null && isFoursomes())
                        {
                            var names = new List<string>();
                            // A second pass over every golfer collects, in Golfers order, the
                            // names of all golfers whose team has the same EventTeamId.
                            foreach (var teamGolfer in eventGolferRoundScoring.Golfers)
                            {
                                var eventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));
                                if (eventTeam != null && eventTeam.EventTeamId == team.EventTeamId)
                                {
                                    names.Add(teamGolfer.Name);
                                }
                            }
                            // Foursomes rows show every member of the team, in Golfers order,
                            // joined by "|". For example "A|B". Only the first build joins them;
                            // a later hole change would join the joined name again.
                            if (!golfer.isFoursome)
                            {
                                golfer.Name = string.Join("|", names);
                            }
                            golfer.isTeam = true;
                            golfer.isFoursome = true;
                        }
                        else if (team != null && isScramble())
                        {
                            // Scramble rows take the team's name and are flagged as team rows.
                            golfer.Name = team.Name;
                            golfer.isTeam = true;
                        }
                        else if (team != null)
                        {
                            golfer.Name = team.Name;
                        }

                        // Each team row is built for the selected hole index with true as the last
                        // argument.
                        var holeRow = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, selectedHole, currentHoleIndex, false, true);
                        tempObservableList.Add(holeRow);
                    }
                }
                observableList = tempObservableList;
            }
            else
            {
                // One row per golfer for the selected hole. The last argument is true for every
                // golfer unless the format is scramble, where only the first golfer gets true; a
                // scramble with three golfers and no teams loaded gives true, false, false.
                observableList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
            }

            // Pace rows: when the signed-in golfer has a row with round pace data, a header row is
            // appended, then two rows for the selected hole's pace entry, the second also given
            // that entry's TimeBehind.
            if (User.Current.CurrentEventGolferId != null)
            {

                
                // Leaderboard == null keeps golfer rows and skips other row kinds; the row's
                // EventGolferID is compared as an int with the signed-in golfer's id. In team
                // formats only a team's first golfer has a row, so for another teammate no row
                // matches and no pace rows are added.
                var currGolfer = observableList.FirstOrDefault(p => p.Leaderboard == null &&  !string.IsNullOrEmpty(p.EventGolferID) && Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId.Value);

                if (currGolfer != null && currGolfer.golfer.RoundPace != null)
                {
                    var currPace = currGolfer.golfer.RoundPace;

                    var header = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(new EventRoundHolePace
                    {
                        IsHeader = true
                    });

                    observableList.Add(header);

                    // Pace entries use one-based hole numbers; when the selected hole has none,
                    // only the header row is added.
                    var hp = currPace.HoleParPaces.FirstOrDefault(p => p.Hole == pkrHole.SelectedIndex + 1);

                    if (hp != null)
                    {
                        observableList.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(hp));

                        var totalTimeBehind = hp.TimeBehind;

                        if (hp != null)
                        {
                            observableList.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(hp, totalTimeBehind));
                        }
                    }
                }
            }

            lstGolfers.ItemsSource = observableList;

            // With rulings enabled, the list is 20 units per row below five rows, e.g. three rows
            // give 60, and 300 from five rows on; the attest button shows and the hole button
            // takes one column. Otherwise the hole button spans two columns and the height is left
            // unchanged.
            if (eventRoundPairing.EventRound.Event.CanNeedRuling)
            {
                if (observableList.Count < 5)
                {
                    lstGolfers.HeightRequest = observableList.Count * 20;
                }
                else
                {
                    lstGolfers.HeightRequest = 300;
                }

                btnAttest.IsVisible = true;
                Grid.SetColumnSpan(btnHole, 1);

            }
            else {
                btnAttest.IsVisible = false;
                Grid.SetColumnSpan(btnHole, 2);
            }

            // Runs after ItemsSource is assigned, because UpdateAttestInfo casts ItemsSource back
            // to the row collection.
            UpdateAttestInfo();

            // Not awaited, so the handler finishes its contest step while the prompt is open.
            if (ShouldNotifyOfMarkedHole(pkrHole.SelectedIndex + 1))
            {
                ShowNotifyOfMarkedHole(pkrHole.SelectedIndex + 1);
            }

            SetHoleContests(eventGolferRoundScoring);
        }

        /// <summary>
        /// Sets NotAttesting on every row shown. When the event can attest it is the inverse of the
        /// Attest flag for the selected one-based hole, so all rows share one value; otherwise
        /// every row is marked as not attesting. It expects ItemsSource to hold the row collection.
        /// </summary>
        private void UpdateAttestInfo()
        {
            if (eventRoundPairing.EventRound.Event.CanAttest)
            {
                var currentList = (ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>)lstGolfers.ItemsSource;

                var currentHole = pkrHole.SelectedIndex + 1;
                // Attest is read by one-based hole, e.g. hole 1 reads Attest[1];
                // ScoreUpdateAllowed reads it the same way.
                var hasAttested = eventGolferRoundScoring.Attest[currentHole];

                foreach (var h in currentList)
                {
                    h.NotAttesting = !hasAttested;
                }
            }
            else
            {
                var currentList = (ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>)lstGolfers.ItemsSource;

                foreach (var h in currentList)
                {
                    h.NotAttesting = true;
                }
            }
        }

        /// <summary>
        /// Stores the chosen one-based hole, and after the first change sends the ruling request.
        /// The request's task is not awaited, so the handler returns at once.
        /// </summary>
        private void HoleOfficial_SelectedIndexChanged(object sender, EventArgs e)
        {
            officialHole = pkrHoleOfficial.SelectedIndex + 1;

            if (officialHoleInitialized)
            {
                pkrHoleOfficial_OnDonePressed();
            }

            officialHoleInitialized = true;
        }

        /// <summary>
        /// Asks for confirmation, then focuses the ruling picker so a hole can be chosen; that
        /// choice reaches HoleOfficial_SelectedIndexChanged, which sends the request.
        /// ShowNotifyOfMarkedHole also calls this with null arguments for its third choice.
        /// </summary>
        private async void Official_Ruling_Clicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Confirm Need Ruling", "Asking for a ruling will send a message to all the managers and officials for this event.  Do you want to continue?", "Yes", "No");
            if (answer)
            {
                pkrHoleOfficial.Focus();
            }
        }

        /// <summary>
        /// Row taps: a score row opens the scorecards page for its golfer, and a pace row fetches
        /// the pairing's pace scorecard behind a wait popup and opens it when one comes back. The
        /// selection is cleared at the end so the same row can be tapped again.
        /// </summary>
        private async void Golfer_ItemSelected(object sender, EventArgs e)
        {
            if (lstGolfers.SelectedItem != null)
            {
                var hole = (EventGolferRoundScoring.EventGolferRoundScoringGolferHole)lstGolfers.SelectedItem;
                if (hole != null && hole.HolePace == null)
                {
                    // The golfer is found by EventRoundID, the same key ScoreUpdateAllowed and the
                    // teammate lists use.
                    var golfer = eventGolferRoundScoring.Golfers.First(p => p.EventRoundID == hole.EventRoundID);
                    if (golfer != null)
                    {
                        if ((isScramble() || isFoursomes()) && eventTeams != null)
                        {
                            var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));
                            // In team formats the scorecards page gets the team's name, or the
                            // golfer's own name when no team holds that golfer; the round number
                            // is passed as an int.
                            Navigation.PushAsync(new EventScorecardsPage(new EventGolfer() { EventGolferID = golfer.EventGolferID, Name = team?.Name ?? golfer.Name, Event = eventRoundPairing.EventRound.Event }, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber)));
                        }
                        else
                        {
                            Navigation.PushAsync(new EventScorecardsPage(new EventGolfer() { EventGolferID = golfer.EventGolferID, Name = golfer.Name, Event = eventRoundPairing.EventRound.Event }, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber)));
                        }
                    }
                }
                else if (hole != null && hole.HolePace != null)
                {
                    var pairingId = eventGolferRoundScoring.EventRoundPairing.EventRoundPairingID;
                    await Navigation.PushPopupAsync(new WaitPage("Fetching scorecard"), true);
                    var response = await WebService.GetEventPairingPaceScorecard(pairingId);
                    await Navigation.PopPopupAsync(true);
                    if (response != null)
                    {
                        await Navigation.PushAsync(new EventScorecardPacePage(response));
                    }
                }
            }
 
            lstGolfers.SelectedItem = null;
        }

        /// <summary>
        /// Each row's buttons carry the row as their BindingContext. It is stored in golferHole
        /// before the guard because ScoreUpdateAllowed reads it; a failed cast leaves golferHole
        /// null.
        /// </summary>
        private void Fairway_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;

            if (button != null)
            {
                golferHole = button.BindingContext as EventGolferRoundScoring.EventGolferRoundScoringGolferHole;
                if (!ScoreUpdateAllowed())
                {
                    return;
                }

                if (golferHole != null)
                {
                    UpdateEventRoundFairway_Requested(sender, e);
                }
            }
        }

        /// <summary>
        /// Opens the putting popup for the tapped row. In team formats it also passes rows for the
        /// selected hole for every teammate in the same team, found through EventGolferIds and
        /// leaving out the tapped golfer by EventRoundID; otherwise the list is null. A golfer in
        /// no team gets an empty list.
        /// </summary>
        private void Putt_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;

            if (button != null)
            {
                golferHole = button.BindingContext as EventGolferRoundScoring.EventGolferRoundScoringGolferHole;
                if (!ScoreUpdateAllowed())
                {
                    return;
                }

                if (golferHole != null)
                {
                    if (lstGolfers.ItemsSource is ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>)
                    {
                        if ((isScramble() || isFoursomes()) && eventTeams != null)
                        {
                            var currentHoleIndex = pkrHole.SelectedIndex;
                            var selectedHole = eventGolferRoundScoring.Holes[currentHoleIndex];
                            var currentEventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golferHole.EventGolferID)));
                            var allGolferHoles = new List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();

                            foreach (var golfer in eventGolferRoundScoring.Golfers)
                            {
                                if (golfer.EventRoundID != golferHole.EventRoundID && currentEventTeam != null && currentEventTeam.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)))
                                {
                                    var teammateHole = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, selectedHole, currentHoleIndex, false, true);
                                    allGolferHoles.Add(teammateHole);
                                }
                            }
                            Navigation.PushPopupAsync(new PuttingPage(golferHole, allGolferHoles, eventRoundPairing.EventRound.Event), true);
                            return;
                        }
                    }

                    Navigation.PushPopupAsync(new PuttingPage(golferHole, null, eventRoundPairing.EventRound.Event), true);
                }
            }
        }

        /// <summary>
        /// Opens the scoring popup for the tapped row, with the teammate list built as in
        /// Putt_Clicked and the pairing's round, which stays null when the pairing has none.
        /// ScoreUpdateComplete is attached to each page, so its result reaches the out-of-position
        /// alert and the attest check here.
        /// </summary>
        private void Score_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            EventRound round = null;

            if (eventRoundPairing != null && eventRoundPairing.EventRound != null)
            {
                round = eventRoundPairing.EventRound;
            }

            if (button != null)
            {
                golferHole = button.BindingContext as EventGolferRoundScoring.EventGolferRoundScoringGolferHole;
                if (!ScoreUpdateAllowed())
                {
                    return;
                }

                if (golferHole != null)
                {
                    if (lstGolfers.ItemsSource is ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>)
                    {
                        if ((isScramble() || isFoursomes()) && eventTeams != null)
                        {
                            var currentHoleIndex = pkrHole.SelectedIndex;
                            var selectedHole = eventGolferRoundScoring.Holes[currentHoleIndex];
                            var currentEventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golferHole.EventGolferID)));
                            var allGolferHoles = new List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();

                            foreach (var golfer in eventGolferRoundScoring.Golfers)
                            {
                                if (golfer.EventRoundID != golferHole.EventRoundID && currentEventTeam != null && currentEventTeam.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)))
                                {
                                    var teammateHole = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, selectedHole, currentHoleIndex, false, true);
                                    allGolferHoles.Add(teammateHole);
                                }
                            }
                            var page = new ScoringPage(golferHole, allGolferHoles, round);
                            page.ScoreUpdateComplete = ScoreUpdateComplete;
                            Navigation.PushPopupAsync(page, true);
                            return;
                        }
                    }
                    var scoringPage = new ScoringPage(golferHole, null, round);
                    scoringPage.ScoreUpdateComplete = ScoreUpdateComplete;
                    Navigation.PushPopupAsync(scoringPage, true);
                }
            }
        }

        /// <summary>
        /// Focusing the hole picker lets the user choose a hole, and the choice is handled like any
        /// other index change.
        /// </summary>
        private void Hole_Clicked(object sender, EventArgs e)
        {
            pkrHole.Focus();
        }

        /// <summary>
        /// Checks in order: the scoring's Attest flag for the selected hole, then the tapped
        /// golfer's own attest for that hole, which a manager override lets through, then the
        /// golfer's IsOpen flag. Each refusal shows an alert that is not awaited and returns false.
        /// </summary>
        private bool ScoreUpdateAllowed()
        {
            var currentHole = pkrHole.SelectedIndex + 1;
            if (eventGolferRoundScoring.Attest[currentHole])
            {
                DisplayAlert("Scores Attested", "Touch “Need Official Ruling” to request an official or manager to come and unlock scores", "OK");
                return false;
            }

            var golfer = eventGolferRoundScoring.Golfers.FirstOrDefault(p => p.EventRoundID == golferHole.EventRoundID);
            if (golfer != null)
            {
                if (golfer.HoleAttests != null)
                {
                    var holeAttest = golfer.HoleAttests.FirstOrDefault(p => p.Hole == currentHole);
                    if (holeAttest != null)
                    {
                        if (holeAttest.AttestedAt != null)
                        {
                            // IsManagerOverride only lifts the per-golfer attest lock; a hole
                            // locked by the Attest flag above stays locked.
                            if (eventRoundPairing != null && eventRoundPairing.EventRound != null && eventRoundPairing.EventRound.Event != null && eventRoundPairing.EventRound.Event.IsManagerOverride)
                            {
                                return true;                                
                            }
                            DisplayAlert("Hole Attested", "Scoring has been closed for this user on this hole.", "OK");

                            return false;
                        }
                    }
                }
            }

            if (golferHole == null)
            {
                return false;
            }

            // Reads IsOpen from the golfer matched by the tapped row's EventRoundID, the same
            // match as above.
            var isOpen = eventGolferRoundScoring.Golfers.FirstOrDefault(p => p.EventRoundID == golferHole.EventRoundID).IsOpen;

            if (!isOpen)
            {
                DisplayAlert("Scoring Closed", "Scoring has been closed for this user.", "OK");
            }

            return isOpen;
        }


        /// <summary>
        /// Timer refresh: returns at once while isUpdating is set, fetches scoring without a wait
        /// popup, stops at the cancellation checks, stores the response and queues the row rebuild
        /// to the main thread, then applies hole contests and attests. Cancellation and other
        /// exceptions from these steps are caught and written to the console, so the task the timer
        /// discards does not fault.
        /// </summary>
        private async Task RefreshEventScoringThreaded(CancellationToken ct)
        {
            if (isUpdating)
            {
                return;
            }

            try
            {
                // Cancellation here skips the fetch; the check after the fetch drops a response
                // that arrives after the page has disappeared.
                ct.ThrowIfCancellationRequested();

                var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);

                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }

                ct.ThrowIfCancellationRequested();

                if (response == null || response.Holes == null)
                {
                    lstGolfers.IsRefreshing = false;
                    await DisplayAlert("", "There was a problem fetching the event scoring.  Please try again later.", "OK");
                    return;
                }

                // The new data is assigned before the rebuild is queued to the UI thread.
                eventGolferRoundScoring = response;

                // Rebuilds the rows with the same grouping and pace logic as a hole change, on the
                // picker's current hole, so a refresh keeps the user on the hole they are viewing.
                // Header labels, list height, the attest button and the attest prompt are left
                // alone.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> observableList = null;
                    if ((isScramble() || isFoursomes()) && eventTeams != null)
                    {
                        var currentHoleIndex = pkrHole.SelectedIndex;
                        var selectedHole = eventGolferRoundScoring.Holes[currentHoleIndex];
                        var allEventTeams = new List<EventTeam>();
                        var tempObservableList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();

                        foreach (var golfer in eventGolferRoundScoring.Golfers)
                        {
                            var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));

                            if (team == null || !allEventTeams.Contains(team))
                            {

                                allEventTeams.Add(team);

                                if (team != null && isFoursomes())
                                {
                                    var names = new List<string>();
                                    foreach (var teamGolfer in eventGolferRoundScoring.Golfers)
                                    {
                                        var eventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));
                                        if (eventTeam != null && eventTeam.EventTeamId == team.EventTeamId)
                                        {
                                            names.Add(teamGolfer.Name);
                                        }
                                    }
                                    golfer.Name = string.Join("|", names);
                                    golfer.isTeam = true;
                                    golfer.isFoursome = true;
                                }
                                else if (team != null && isScramble())
                                {
                                    golfer.Name = team.Name;
                                    golfer.isTeam = true;
                                }
                                else if (team != null)
                                {
                                    golfer.Name = team.Name;
                                }

                                var holeRow = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, selectedHole, currentHoleIndex, false, true);

                                tempObservableList.Add(holeRow);
                            }
                        }

                        observableList = tempObservableList;
                    }
                    else
                    {
                        observableList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                    }

                    if (User.Current.CurrentEventGolferId != null)
                    {


                        var currGolfer = observableList.FirstOrDefault(p => p.Leaderboard == null && !string.IsNullOrEmpty(p.EventGolferID) && Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId.Value);

                        if (currGolfer != null && currGolfer.golfer.RoundPace != null)
                        {
                            var currPace = currGolfer.golfer.RoundPace;

                            var header = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(new EventRoundHolePace
                            {
                                IsHeader = true
                            });

                            observableList.Add(header);

                            var hp = currPace.HoleParPaces.FirstOrDefault(p => p.Hole == pkrHole.SelectedIndex + 1);

                            if (hp != null)
                            {
                                observableList.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(hp));

                                var totalTimeBehind = hp.TimeBehind;

                                if (hp != null)
                                {
                                    observableList.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(hp, totalTimeBehind));
                                }
                            }
                        }
                    }

                    lstGolfers.ItemsSource = observableList;
                    UpdateAttestInfo();

                });

                // These run right after the rebuild is queued, without waiting for it, and use the
                // response stored above.
                SetHoleContests(eventGolferRoundScoring);
                await SetHoleAttests(eventGolferRoundScoring);

            }
            catch (OperationCanceledException ex)
            {
                Console.WriteLine("Cancel GetList ex {0}", ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ex {0}", ex.Message);
            }
        }


        /// <summary>
        /// Created on first read of RefreshCommand and reused afterwards.
        /// </summary>
        private ICommand refreshCommand;

        /// <summary>
        /// Pull-to-refresh: sets isUpdating so the timer skips, fetches scoring behind a wait
        /// popup, and rebuilds the rows for the current hole like the other builders. It then stops
        /// the spinner, clears isUpdating and applies attest flags, hole contests and attest
        /// prompts. isUpdating is cleared here only after a successful rebuild, otherwise later by
        /// ScoreUpdateComplete or an attest choice.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            lstGolfers.IsRefreshing = true;
            isUpdating = true;
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"), true);

            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);

            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            if (response == null || response.Holes == null)
            {
                lstGolfers.IsRefreshing = false;
                await DisplayAlert("", "There was a problem fetching the event scoring.  Please try again later.", "OK");
                return;
            }

            eventGolferRoundScoring = response;

            ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> observableList = null;

            if ((isScramble() || isFoursomes()) && eventTeams != null)
            {
                var currentHoleIndex = pkrHole.SelectedIndex;
                var selectedHole = eventGolferRoundScoring.Holes[currentHoleIndex];
                var allEventTeams = new List<EventTeam>();
                var tempObservableList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                foreach (var golfer in eventGolferRoundScoring.Golfers)
                {
                    var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));
                    if (team == null || !allEventTeams.Contains(team))
                    {
                        allEventTeams.Add(team);

                        if (team != null && isFoursomes())
                        {
                            var names = new List<string>();
                            foreach (var teamGolfer in eventGolferRoundScoring.Golfers)
                            {
                                var eventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));
                                if (eventTeam != null && eventTeam.EventTeamId == team.EventTeamId)
                                {
                                    names.Add(teamGolfer.Name);
                                }
                            }
                            golfer.Name = string.Join("|", names);
                            golfer.isTeam = true;
                            golfer.isFoursome = true;
                        }
                        else if (team != null && isScramble())
                        {
                            golfer.Name = team.Name;
                            golfer.isTeam = true;
                        }
                        else if (team != null)
                        {
                            golfer.Name = team.Name;
                        }

                        var holeRow = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, selectedHole, currentHoleIndex, false, true);
                        tempObservableList.Add(holeRow);
                    }
                }
                observableList = tempObservableList;
            }
            else
            {
                observableList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
            }

            if (User.Current.CurrentEventGolferId != null)
            {


                var currGolfer = observableList.FirstOrDefault(p => p.Leaderboard == null && !string.IsNullOrEmpty(p.EventGolferID) && Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId.Value);

                if (currGolfer != null && currGolfer.golfer.RoundPace != null)
                {
                    var currPace = currGolfer.golfer.RoundPace;

                    var header = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(new EventRoundHolePace
                    {
                        IsHeader = true
                    });

                    observableList.Add(header);

                    var hp = currPace.HoleParPaces.FirstOrDefault(p => p.Hole == pkrHole.SelectedIndex + 1);

                    if (hp != null)
                    {
                        observableList.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(hp));

                        var totalTimeBehind = hp.TimeBehind;

                        if (hp != null)
                        {
                            observableList.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(hp, totalTimeBehind));
                        }
                    }
                }
            }

            // ItemsSource is assigned before UpdateAttestInfo, which casts it back to the row
            // collection.
            lstGolfers.ItemsSource = observableList;
            lstGolfers.IsRefreshing = false;
            isUpdating = false;

            UpdateAttestInfo();
            SetHoleContests(eventGolferRoundScoring);
            await SetHoleAttests(eventGolferRoundScoring);
        }

        /// <summary>
        /// Built once and cached, so every appearance assigns the same command; Command runs the
        /// refresh through an async lambda whose task it does not return.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        /// <summary>
        /// Sends the ruling request for officialHole with the round and event ids behind a wait
        /// popup, and confirms when the service reports it sent; a false result shows nothing.
        /// DuplicateFound returns before closing the popup.
        /// </summary>
        private async Task pkrHoleOfficial_OnDonePressed()
        {
            await Navigation.PushPopupAsync(new WaitPage("Requesting official ruling"), true);

            var sent = await WebService.OfficialRuling(eventRoundPairing.EventRound.EventRoundID, eventRoundPairing.EventRound.Event.EventID, officialHole);

            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            if (sent)
            {
                await DisplayAlert("Official Ruling", "Your request for an official ruling has been sent.", "Ok");
            }
        }

        /// <summary>
        /// Copies the signed-in golfer's hole attests from the response into the shared store, then
        /// for each hole from 1 to 18 that should be notified opens the attest prompt and waits for
        /// the user's choice before checking the next hole, so two marked holes give two prompts in
        /// turn.
        /// </summary>
        private async Task SetHoleAttests(EventGolferRoundScoring roundScoring)
        {
            if (User.Current.CurrentEventGolferId != null)
            {
                var currentUser = roundScoring.Golfers.FirstOrDefault(p => Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId.Value);
                if (currentUser != null && currentUser.HoleAttests != null)
                {
                    User.Current.HoleAttests.SetHoleAttests(currentUser.HoleAttests);
                }
            }

            for (var i = 1; i <= 18; i++)
            {
                if (ShouldNotifyOfMarkedHole(i))
                {
                    await ShowNotifyOfMarkedHole(i);
                }
            }
        }

        /// <summary>
        /// Returns false when the event is known and hole-by-hole attesting is off; otherwise the
        /// attest store decides for the hole, and false is returned when there is no store.
        /// </summary>
        private bool ShouldNotifyOfMarkedHole(int hole)
        {
            if (eventRoundPairing.EventRound != null && eventRoundPairing.EventRound.Event != null )
            {
                var e = eventRoundPairing.EventRound.Event;
                if (!e.HoleByHoleAttest) {
                    return false;
                }
            }

            if (User.Current.HoleAttests != null)
            {
                return User.Current.HoleAttests.ShouldNotifyMarked(hole);
            }

            return false;
        }

        /// <summary>
        /// Opens an attest popup for one hole the signed-in golfer's marker scored and completes
        /// only when a choice is made; isUpdating is set so the timer refresh waits meanwhile.
        /// Choice 1 records the attest locally and on the server. Choice 2 records an incorrect
        /// score locally, sends a false attest and tells the user to have the marker re-enter it.
        /// Choice 3 marks the score incorrect and starts the ruling confirmation. Each closes the
        /// popup and clears isUpdating before completing.
        /// </summary>
        private async Task<bool> ShowNotifyOfMarkedHole(int hole)
        {
            // The task is completed inside the button callback, so callers awaiting this method
            // wait until the user picks a choice.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            isUpdating = true;
            var holeAttest = User.Current.HoleAttests.HoleAttests.FirstOrDefault(p => p.Hole == hole);
            if (holeAttest != null)
            {
                // The signed-in golfer's row supplies the EventRoundID that names the round on the
                // attest calls.
                var golfer = eventGolferRoundScoring.Golfers.FirstOrDefault(p => Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId);
                var markerUser = holeAttest.MarkerUser;
                var score = holeAttest.Score;
                // The message names the marker, the score and the hole from the stored attest.
                var message = $"Your marker \"{markerUser}\" entered a {score} on hole {hole} for you.  Touch \"I Attest\" to certify this score.  \n \n If you don't agree with the score, touch \"Incorrect Score\" and ask your marker to enter the correct score.";
                var page = new AttestAlertPage(async (int button) =>
                {
                    switch(button)
                    {
                        case 1:
                            User.Current.HoleAttests.SetAttested(hole);
                            await WebService.AttestHole(Convert.ToInt32(golfer.EventRoundID), hole, true);
                            await Navigation.PopPopupAsync(true);
                            isUpdating = false;
                            tcs.SetResult(true);
                            break;
                        case 2:
                            User.Current.HoleAttests.SetIncorrectScore(hole);
                            await WebService.AttestHole(Convert.ToInt32(golfer.EventRoundID), hole, false);
                            await Navigation.PopPopupAsync(true);
                            isUpdating = false;
                            await DisplayAlert("Incorrect Score", "Please ask your marker to enter the correct score for this hole.  After the correct score is entered, pull down to refresh this screen and attest or certify the score.", "OK");
                            tcs.SetResult(true);
                            break;
                        case 3:
                            User.Current.HoleAttests.SetIncorrectScore(hole);
                            await Navigation.PopPopupAsync(true);
                            isUpdating = false;
                            Official_Ruling_Clicked(null, null);
                            tcs.SetResult(true);
                            break;
                    }
                }, "Attest Score Alert", message, "I Attest", "Incorrect Score", "");

                await Navigation.PushPopupAsync(page, true);
            }
            return await tcs.Task;
        }

        /// <summary>
        /// When the hole picker gains focus and the signed-in golfer's attest for the selected hole
        /// has no MarkedAt yet, asks the server for fresh attest data for that hole and puts the
        /// reply into the shared store. The check reads the golfer's attests from the last
        /// response, not from the store.
        /// </summary>
        private async void pkrHole_Focused(object sender, FocusEventArgs e)
        {
            if (User.Current.CurrentEventGolferId != null)
            {
                var currentUser = eventGolferRoundScoring.Golfers.FirstOrDefault(p => Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId.Value);
                if (currentUser != null && currentUser.HoleAttests != null)
                {
                    var holeAttest = currentUser.HoleAttests.FirstOrDefault(p => p.Hole == pkrHole.SelectedIndex + 1);
                    if (holeAttest != null)
                    {
                        if (holeAttest.MarkedAt == null)
                        {
                            var holes = await WebService.AttestHoleQuickCheck(Convert.ToInt32(currentUser.EventRoundID), pkrHole.SelectedIndex + 1);

                            if (holes != null)
                            {
                                User.Current.HoleAttests.SetHoleAttests(holes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the contests page for the selected one-based hole, passing the whole scoring
        /// response.
        /// </summary>
        private async void HoleContest_Clicked(object sender, EventArgs e)
        {
            int currentHole = pkrHole.SelectedIndex + 1;
            var nextPage = new EventHoleContestsPage(eventGolferRoundScoring, currentHole);
            await Navigation.PushAsync(nextPage);

        }
    }
}
