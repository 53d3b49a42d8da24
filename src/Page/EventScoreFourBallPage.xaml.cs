/*
 * Shows one pairing's round hole by hole as a list of golfer or team rows, with team leaderboard
 * rows and pace rows mixed in, and lets the user open score, putt and fairway editors, scorecards,
 * hole contests and official ruling requests. The constructor starts the first load, which fetches
 * teams, scoring and the four-ball leaderboard and then fills the two hole pickers and picks a
 * starting hole. Hole_SelectedIndexChanged, RefreshEventScoringThreaded (run by a timer from
 * OnAppearing) and ExecuteRefreshCommand (pull-to-refresh) each rebuild the list from the shared
 * eventGolferRoundScoring, leaderboard and eventTeams fields. The isUpdating flag is set while a
 * scoring popup is open or a manual refresh runs, and the timer refresh does nothing while it is
 * set. Button handlers store the tapped row in golferHole before ScoreUpdateAllowed and the
 * fairway update read it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.View;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class EventScoreFourBallPage : ContentPage
    {
        /// <summary>
        /// Pairing given to the constructor; its round and event supply the ids, the round number
        /// and the feature flags used by every web call and every row built here.
        /// </summary>
        EventRoundPairing eventRoundPairing;
        /// <summary>
        /// Latest scoring, replaced by the first load, the timer refresh and the manual refresh;
        /// its Holes and Golfers lists are indexed by pkrHole.SelectedIndex when rows are built.
        /// </summary>
        EventGolferRoundScoring eventGolferRoundScoring;
        /// <summary>
        /// Team leaderboard whose rows are placed after each team's last golfer row;
        /// TeamScoreUpdated also replaces it.
        /// </summary>
        EventLeaderboardHtml leaderboard;
        /// <summary>
        /// Row whose fairway, putt or score button was tapped last, set before ScoreUpdateAllowed
        /// runs, and read again by the fairway update after its web call returns.
        /// </summary>
        EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;
        /// <summary>
        /// Source for the timer started by the latest OnAppearing; OnDisappearing cancels it.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Teams fetched once by the first load; while null, scramble and foursomes fall back to
        /// one row per golfer.
        /// </summary>
        List<EventTeam> eventTeams;
        /// <summary>
        /// One-based hole from pkrHoleOfficial, sent with an official ruling request.
        /// </summary>
        int officialHole = 0;
        /// <summary>
        /// Lets the first selection change of pkrHoleOfficial go by without a request; only later
        /// changes send one.
        /// </summary>
        bool officialHoleInitialized;
        /// <summary>
        /// True while a scoring popup is open or a manual refresh runs; the timer refresh returns
        /// at once while it is true.
        /// </summary>
        bool isUpdating = false;
        /// <summary>
        /// Keeps the starting-hole search to a single run.
        /// </summary>
        bool initialHoleSet = false;

        /// <summary>
        /// Starts a repeating refresh each time the page appears: every 300 seconds, or every 30
        /// seconds when the event allows attesting.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            int refreshTime = 300;

            if(eventRoundPairing.EventRound.Event.CanAttest)
            {
                refreshTime = 30;
            }

            // RefreshCommand builds its command once and caches it, so repeated appearances bind
            // the same command.
            lstGolfers.RefreshCommand = this.RefreshCommand;

            var ts = TimeSpan.FromSeconds(refreshTime);
            // A new source is made on each appearance. The timer keeps its own source in a local,
            // so an old timer stops at its next tick once its source is cancelled.
            var source = tokenSource = new CancellationTokenSource();

            // Device.StartTimer keeps firing for as long as the callback returns true.
            Device.StartTimer(ts, () =>
            {
                if (source.IsCancellationRequested)
                    return false;

                // The timer callback runs on the main thread, and so does the refresh it starts;
                // the callback returns at the refresh's first await.
                _ = RefreshEventScoringThreaded(source.Token);

                return true;
            });
        }

        /// <summary>
        /// Cancelling also makes a refresh that is still waiting on the network skip its list
        /// rebuild, through the second cancel check in RefreshEventScoringThreaded.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if(tokenSource != null)
            {
                tokenSource.Cancel();
            }
        }

        /// <summary>
        /// Sets the header from the pairing and starts the first load without waiting for it, so
        /// eventGolferRoundScoring stays null until that load finishes.
        /// </summary>
        public EventScoreFourBallPage(EventRoundPairing eventRoundPairing)
        {
            InitializeComponent();

            // Replaces the current user's HoleAttests with a new object each time this page is
            // built.
            User.Current.HoleAttests = new UserHoleAttests();

            this.eventRoundPairing = eventRoundPairing;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            Title = eventRoundPairing.EventRound.Event.Name;
            lblRound.Text = $"Rnd {eventRoundPairing.EventRound.RoundNumber}";
            // The handler is async void, so the constructor returns at its first await while the
            // wait popup is showing.
            GetEventGolferRoundScoring_Requested(this, EventArgs.Empty);
        }

        /// <summary>
        /// Compares Format without regard to case; a null Format counts as not scramble.
        /// </summary>
        bool isScramble()
        {
            return eventGolferRoundScoring.Format != null && eventGolferRoundScoring.Format.Equals("scramble", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads RFormat, not Format, comparing without regard to case; null counts as not
        /// foursomes.
        /// </summary>
        bool isFoursomes()
        {
            return eventGolferRoundScoring.RFormat != null && eventGolferRoundScoring.RFormat.Equals("foursomes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores the fetched scoring and leaderboard and refills both pickers with one "Hole n"
        /// entry for each entry in Holes, so 18 holes give "Hole 1" to "Hole 18"; the official
        /// picker mirrors the scoring picker.
        /// </summary>
        void ProcessGetEventGolferRoundScoringResponse(EventGolferRoundScoring response, EventLeaderboardHtml leaderboardResponse)
        {
            eventGolferRoundScoring = response;
            leaderboard = leaderboardResponse;

            pkrHole.Items.Clear();
            pkrHoleOfficial.Items.Clear();

            foreach (var hole in eventGolferRoundScoring.Holes)
            {
                pkrHole.Items.Add($"Hole {pkrHole.Items.Count + 1}");
                pkrHoleOfficial.Items.Add($"Hole {pkrHoleOfficial.Items.Count + 1}");
            }

            // The starting-hole search runs on the first load; any later call selects hole 1 when
            // holes exist.
            if(!initialHoleSet)
            {
                SetInitialHole();
            }
            else
            {
                if(pkrHole.Items.Count > 0)
                {
                    pkrHole.SelectedIndex = 0;
                    pkrHoleOfficial.SelectedIndex = 0;
                }
            }
            // Shows or hides the hole contest footer for whichever hole is now selected.
            SetHoleContests(eventGolferRoundScoring);
        }

        /// <summary>
        /// Picks the starting hole. With a signed-in event golfer, it starts from the pairing's
        /// hole and walks forward, wrapping after 18, to the first hole where a counted golfer
        /// still has score "0". Without one, it selects hole 1.
        /// </summary>
        private void SetInitialHole()
        {
            if(User.Current.CurrentEventGolferId != null)
            {
                // Keeps only the digits of the pairing's hole text, so "10A" gives 10.
                var hole = Convert.ToInt32(new string(eventGolferRoundScoring.EventRoundPairing.Hole.Where(char.IsDigit).ToArray()));

                int? teamID = null;

                // Finds the signed-in golfer by EventGolferID and takes that golfer's
                // EventGolferScoreForId as the team to check; it stays null when the golfer is not
                // listed or has no such id.
                foreach (var golfer in eventGolferRoundScoring.Golfers)
                {
                    if (golfer.EventGolferScoreForId != null)
                    {
                        if (!string.IsNullOrEmpty(golfer.EventGolferID))
                        {
                            if (Convert.ToInt32(golfer.EventGolferID) == User.Current.CurrentEventGolferId)
                            {
                                teamID = Convert.ToInt32(golfer.EventGolferScoreForId);
                            }
                        }
                    }
                }

                // No team found: every golfer in the pairing counts when deciding whether a hole
                // is finished.
                if(teamID == null)
                {
                    var loopHole = hole;
                    do
                    {
                        bool holeComplete = true;

                        foreach (var golfer in eventGolferRoundScoring.Golfers)
                        {
                            // Scores is zero-based, so hole 5 reads Scores[4], and "0" marks a
                            // hole with no score yet; one "0" among the golfers makes the hole
                            // unfinished.
                            holeComplete = holeComplete && golfer.Scores[loopHole - 1] != "0";
                        }

                        if (!holeComplete)
                        {
                            hole = loopHole;
                            break;
                        }

                        loopHole++;
                        // The wrap is fixed at 18. Example: starting at 17 with holes 17 and 18
                        // fully scored and hole 1 not, the search stops at 1.
                        if (loopHole > 18)
                        {
                            loopHole = 1;
                        }

                    } while (loopHole != hole);

                    // If the walk came back to the start without finding an unfinished hole, hole
                    // still holds the starting hole. The picker index is hole minus one.
                    pkrHole.SelectedIndex = hole - 1;
                    pkrHoleOfficial.SelectedIndex = hole - 1;
                }
                else
                {
                    // Same walk, but only golfers whose FourBallTeamId equals the team id count;
                    // if none match, every hole counts as finished and the starting hole is kept.
                    var loopHole = hole;
                    do
                    {
                        bool holeComplete = true;
                        foreach (var golfer in eventGolferRoundScoring.Golfers)
                        {
                            // Golfers with no FourBallTeamId are skipped.
                            if(!string.IsNullOrEmpty(golfer.FourBallTeamId))
                            {
                                if (Convert.ToInt32(golfer.FourBallTeamId) == teamID)
                                {
                                    holeComplete = holeComplete && golfer.Scores[loopHole - 1] != "0";
                                }
                            }
                        }

                        if (!holeComplete)
                        {
                            hole = loopHole;
                            break;
                        }

                        loopHole++;
                        if (loopHole > 18)
                        {
                            loopHole = 1;
                        }

                    } while (loopHole != hole);

                    pkrHole.SelectedIndex = hole - 1;
                    pkrHoleOfficial.SelectedIndex = hole - 1;
                }
            }
            else
            {
                // No signed-in event golfer: hole 1, if the pickers have any entries.
                if (pkrHole.Items.Count > 0)
                {
                    pkrHole.SelectedIndex = 0;
                    pkrHoleOfficial.SelectedIndex = 0;
                }
            }

            initialHoleSet = true;
        }

        /// <summary>
        /// Fetches teams, scoring and the leaderboard one after another behind a wait popup, then
        /// applies them. When App.CurrentApp.DuplicateFound is set once the calls return, the
        /// method stops before closing the popup and nothing is applied.
        /// </summary>
        async void GetEventGolferRoundScoring_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"));

            eventTeams = await WebService.GetEventTeams(eventRoundPairing.EventRound.Event.EventID);

            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);

            // The round number is kept as text on the round and converted with Convert.ToInt32 for
            // this call.
            var leaderboardResponse = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync();

            ProcessGetEventGolferRoundScoringResponse(response, leaderboardResponse);
        }

        /// <summary>
        /// Writes the server's fairway value back onto the row held in golferHole.
        /// </summary>
        void ProcessUpdateEventRoundFairwayResponse(EventRoundFairwayUpdate response)
        {
            golferHole.Fairway = response.Fairway;
        }

        /// <summary>
        /// Sends the flipped fairway flag for golferHole's round and hole: "0" becomes "1", and any
        /// other value becomes "0".
        /// </summary>
        async void UpdateEventRoundFairway_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Updating event scoring"));

            var newFairway = new EventRoundFairwayUpdate()
            {
                EventRoundID = golferHole.EventRoundID,
                Hole = golferHole.Hole,
                Fairway = golferHole.Fairway == "0" ? "1" : "0"
            };

            var response = await WebService.UpdateEventRoundFairway(newFairway);

            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync();

            ProcessUpdateEventRoundFairwayResponse(response);
        }

        /// <summary>
        /// Refreshes the header labels and rebuilds the list for the selected hole. Rows are
        /// ordered by FourBallTeamId, each team's leaderboard row goes right after that team's last
        /// row, and the signed-in golfer's pace rows go at the end. After that come the list
        /// height, the attest button, the attest flags and the contest footer.
        /// </summary>
        void Hole_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault yields null for index -1 or past the end, which blanks the labels
            // instead of throwing.
            var hole = eventGolferRoundScoring.Holes.ElementAtOrDefault(pkrHole.SelectedIndex);
            if (hole != null)
            {
                btnHole.Text = $"Hole {pkrHole.SelectedIndex + 1}";
                lblPar.Text = $"Par {hole.Par}";
                lblHandicap.Text = $"HCP {hole.Handicap}";
                lblYards.Text = $"{hole.Yards} Yards";
            }
            else
            {
                btnHole.Text = string.Empty;
                lblPar.Text = string.Empty;
                lblHandicap.Text = string.Empty;
                lblYards.Text = string.Empty;
            }

            ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> holes = null;

            // In scramble and foursomes, with teams loaded, each team gets one row, built from its
            // first golfer in the Golfers order.
            if (isScramble() || isFoursomes())
            {
                if(eventTeams != null)
                {
                    int holeIndex = pkrHole.SelectedIndex;
                    // Indexes Holes directly, so a valid selected hole is needed here.
                    var currentHole = eventGolferRoundScoring.Holes[holeIndex];

                    List<EventTeam> teamsAdded = new List<EventTeam>();
                    ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> values = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                    foreach (var golfer in eventGolferRoundScoring.Golfers)
                    {
                        // A golfer's team is the first team whose EventGolferIds holds that
                        // golfer's id.
                        var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));

                        // A team is added only once. A golfer with no team maps to null and gets a
                        // row of its own under its own name.
                        if(team == null || !teamsAdded.Contains(team))
                        {
                            teamsAdded.Add(team);

                            EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferValue;

                            // Only team formats change the golfer object: foursomes joins the
                            // names, scramble uses the team name and sets isTeam, and other
                            // formats with a team take just the team name.
                            if(team != null && isFoursomes())
                            {
                                List<string> names = new List<string>();

                                foreach (var teamGolfer in eventGolferRoundScoring.Golfers)
                                {
                                    // Collects the names of every golfer in the pairing whose team
                                    // has the same EventTeamId, in Golfers order.
                                    var teamGolferTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));

                                    if(teamGolferTeam != null)
                                    {
                                        if(teamGolferTeam.EventTeamId == team.EventTeamId)
                                        {
                                            names.Add(teamGolfer.Name);
                                        }
                                    }
                                }

                                // Foursomes rows show every teammate's name joined with '|'. The
                                // first golfer's own object is changed, so the name lasts until
                                // scoring is fetched again; only the first build joins it, as a
                                // later hole change would join the joined name again.
                                if(!golfer.isFoursome)
                                {
                                    golfer.Name = String.Join('|', names);
                                }

                                golfer.isTeam = true;
                                golfer.isFoursome = true;
                            }
                            else if(team != null && isScramble())
                            {
                                // Renames the golfer object itself to the team name, so the name
                                // stays until scoring is fetched again.
                                golfer.Name = team.Name;
                                golfer.isTeam = true;
                            }
                            else if(team != null)
                            {
                                golfer.Name = team.Name;
                            }

                            // Team rows always pass true as the last constructor argument.
                            golferValue = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, currentHole, holeIndex, false, true);
                            values.Add(golferValue);
                        }
                    }

                    holes = values;
                }
            }

            if (holes == null)
            {
                // Fallback with one row per golfer. The last argument is true for every row unless
                // the format is scramble, where only the first golfer (i == 0) gets true.
                holes = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
            }

            // OrderBy gives back a new sequence, so holes is remade from it to keep each team's
            // golfers together.
            holes = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(holes.OrderBy(p => p.FourBallTeamId));

            // Each leaderboard row goes right after the last row whose FourBallTeamId equals its
            // ID. Example: rows A1, A2, B1 with leaderboard rows A and B become A1, A2, A, B1, B.
            // A leaderboard row with no matching team is dropped.
            foreach (var leaderboardItem in leaderboard.LeaderboardRows)
            {
                var match = holes.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);

                if (match != null)
                {
                    var index = holes.IndexOf(match);

                    if (index >= 0)
                    {
                        var newLeaderboard = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);

                        holes.Insert(index + 1, newLeaderboard);
                    }
                }
            }

            // Pace rows come from the signed-in golfer's own row; Leaderboard == null keeps
            // leaderboard rows out of the search.
            if (User.Current.CurrentEventGolferId != null)
            {
                // add time behind
                var user = holes.FirstOrDefault(p => p.Leaderboard == null && !string.IsNullOrEmpty(p.EventGolferID) && Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId);

                if (user != null)
                {
                    if (user.golfer.RoundPace != null)
                    {
                        var pace = user.golfer.RoundPace;
                        var paceHeader = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(new EventRoundHolePace() { IsHeader = true });

                        // The pace header is added even when the pace has no entry for this hole.
                        holes.Add(paceHeader);

                        // HoleParPaces is keyed by one-based hole, hence SelectedIndex + 1.
                        var holePar = pace.HoleParPaces.FirstOrDefault(p => p.Hole == pkrHole.SelectedIndex + 1);

                        if (holePar != null)
                        {
                            holes.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(holePar));


                            // A second row is built from the same pace entry together with its
                            // TimeBehind value.
                            var timeBehind = holePar.TimeBehind;
                            if (holePar != null)
                            {
                                holes.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(holePar, timeBehind));
                            }

                        }
                    }
                }
            }

            // Set before UpdateAttestInfo, which reads the rows back from ItemsSource.
            lstGolfers.ItemsSource = holes;

            // When rulings can be requested, the list is 20 units for each row below five rows (3
            // rows give 60) and a fixed 340 otherwise, and the hole button gives up a column to
            // the attest button.
            if (eventRoundPairing.EventRound.Event.CanNeedRuling)
            {
                // if less than 5 set the height to 20x the amount
                if (holes.Count < 5)
                {
                    lstGolfers.HeightRequest = holes.Count * 20;
                }
                else
                {
                    lstGolfers.HeightRequest = 340;
                }
                btnAttest.IsVisible = true;
                btnHole.SetValue(Grid.ColumnSpanProperty, 1);
            }
            else
            {
                btnAttest.IsVisible = false;
                btnHole.SetValue(Grid.ColumnSpanProperty, 2);
            }

            UpdateAttestInfo();
            SetHoleContests(eventGolferRoundScoring);            
        }

        /// <summary>
        /// Sets NotAttesting on every current row. When the event allows attesting, it is the
        /// inverse of the selected hole's Attest value, looked up by one-based hole number (picker
        /// index 6 reads Attest[7]); otherwise it is true for all rows.
        /// </summary>
        void UpdateAttestInfo()
        {
            if (eventRoundPairing.EventRound.Event.CanAttest)
            {
                var listValues = lstGolfers.ItemsSource as ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>;

                int holeNumber = pkrHole.SelectedIndex + 1;
                bool hasAttested = eventGolferRoundScoring.Attest[holeNumber];

                foreach (var l in listValues)
                {
                    l.NotAttesting = !hasAttested;
                }
            }
            else
            {
                var listValues = lstGolfers.ItemsSource as ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>;

                foreach (var l in listValues)
                {
                    l.NotAttesting = true;
                }
            }
        }

        /// <summary>
        /// Records the chosen one-based hole. From the second change on it sends a ruling request,
        /// which is started without being awaited.
        /// </summary>
        void HoleOfficial_SelectedIndexChanged(object sender, EventArgs e)
        {
            officialHole = pkrHoleOfficial.SelectedIndex + 1;

            if (officialHoleInitialized)
            {
                pkrHoleOfficial_OnDonePressed();
            }

            officialHoleInitialized = true;
        }

        /// <summary>
        /// Focusing the official-hole picker opens it; picking a hole there leads to the request.
        /// </summary>
        void Official_Ruling_Clicked(object sender, EventArgs e)
        {
            pkrHoleOfficial.Focus();
        }

        /// <summary>
        /// Handles three kinds of row. A golfer row opens that golfer's scorecards, a pace row
        /// opens the pairing's pace scorecard, and a leaderboard row in bestball opens the team's
        /// scorecards. The selection is cleared each time so the same row can be tapped again.
        /// </summary>
        async void Golfer_ItemSelected(object sender, EventArgs e)
        {
            if (lstGolfers.SelectedItem != null)
            {
                var hole = (EventGolferRoundScoring.EventGolferRoundScoringGolferHole) lstGolfers.SelectedItem;

                if(hole != null && hole.Leaderboard == null && hole.HolePace == null)
                {
                    // Matches the tapped row back to its golfer by EventRoundID.
                    var golfer = eventGolferRoundScoring.Golfers.First(p => p.EventRoundID == hole.EventRoundID);

                    if (golfer != null)
                    {
                        if ((isScramble() || isFoursomes()) && eventTeams != null)
                        {
                            var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));

                            // Team formats show the team name on the scorecard page when the
                            // golfer has a team, and the golfer's name otherwise.
                            await Navigation.PushAsync(new EventScorecardsPage(new EventGolfer { EventGolferID = golfer.EventGolferID, Name = team?.Name ?? golfer.Name, Event = eventRoundPairing.EventRound.Event }, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber)));
                        }
                        else
                        {
                            await Navigation.PushAsync(new EventScorecardsPage(new EventGolfer { EventGolferID = golfer.EventGolferID, Name = golfer.Name, Event = eventRoundPairing.EventRound.Event }, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber)));
                        }

                    }
                }
                else if(hole != null && hole.HolePace != null)
                {
                    // The pace scorecard is fetched for the whole pairing, not for one golfer.
                    var eventPairingId = eventGolferRoundScoring.EventRoundPairing.EventRoundPairingID;

                    await Navigation.PushPopupAsync(new WaitPage("Fetching scorecard"));

                    var response = await WebService.GetEventPairingPaceScorecard(eventPairingId);

                    await Navigation.PopPopupAsync();

                    if(response != null)
                    {
                        await Navigation.PushAsync(new EventScorecardPacePage( response ));
                    }
                }
                else if(hole.Leaderboard != null && eventGolferRoundScoring.Format == "bestball")
                {
                    // Goes from the leaderboard ID to the first golfer with that FourBallTeamId,
                    // then to that golfer's team, and passes the team's first member id.
                    var golfer = eventGolferRoundScoring.Golfers.First(p => p.FourBallTeamId == hole.Leaderboard.ID);

                    var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));

                    var newGolfer = new EventGolfer { EventGolferID = Convert.ToString(team.EventGolferIds.First()), Event = eventRoundPairing.EventRound.Event };

                    var page = new EventTeamScorecardsPage(team, newGolfer, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

                    await Navigation.PushAsync(page);
                }
            }

            lstGolfers.SelectedItem = null;
        }

        /// <summary>
        /// Stores the tapped row in golferHole before the check, because ScoreUpdateAllowed and the
        /// fairway update both read the field.
        /// </summary>
        void Fairway_Clicked(object sender, EventArgs e)
        {
            var button = sender as Xamarin.Forms.Button;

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
        /// Opens the putting popup for the tapped row. In scramble and foursomes with teams loaded,
        /// the teammates' rows for the current hole are passed along; otherwise null is passed. The
        /// push is not awaited.
        /// </summary>
        void Putt_Clicked(object sender, EventArgs e)
        {
            var button = sender as Xamarin.Forms.Button;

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
                            int holeIndex = pkrHole.SelectedIndex;
                            var currentHole = eventGolferRoundScoring.Holes[holeIndex];

                            var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golferHole.EventGolferID)));

                            List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> secondaryGolfers = new List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();

                            foreach (var golfer in eventGolferRoundScoring.Golfers)
                            {
                                // The tapped golfer, found by EventRoundID, is left out of the
                                // teammates.
                                if (golfer.EventRoundID == golferHole.EventRoundID)
                                {
                                    continue;
                                }

                                // Teammates are the other golfers listed in the tapped golfer's
                                // team; with no team the list stays empty and this branch still
                                // returns.
                                if (team != null && team.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)))
                                {
                                    var golferValue = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, currentHole, holeIndex, false, true);
                                    secondaryGolfers.Add(golferValue);
                                }
                            }

                            Navigation.PushPopupAsync(new PuttingPage(golferHole, secondaryGolfers, eventRoundPairing.EventRound.Event));

                            return;
                        }
                    }

                    Navigation.PushPopupAsync(new PuttingPage(golferHole, null, eventRoundPairing.EventRound.Event));
                }
            }
        }

        /// <summary>
        /// Works like Putt_Clicked but opens ScoringPage with two callbacks and sets isUpdating
        /// once the popup is pushed, so timer refreshes wait until ScoreUpdateComplete clears it.
        /// </summary>
        void Score_Clicked(object sender, EventArgs e)
        {
            var button = sender as Xamarin.Forms.Button;

            // Stays null when the pairing or its round is missing; ScoringPage then gets null.
            EventRound eventRound = null;
            if (eventRoundPairing != null && eventRoundPairing.EventRound != null)
            {
                eventRound = eventRoundPairing.EventRound;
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
                            int holeIndex = pkrHole.SelectedIndex;
                            var currentHole = eventGolferRoundScoring.Holes[holeIndex];

                            var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golferHole.EventGolferID)));

                            List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> secondaryGolfers = new List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();

                            foreach (var golfer in eventGolferRoundScoring.Golfers)
                            {
                                if (golfer.EventRoundID == golferHole.EventRoundID)
                                {
                                    continue;
                                }

                                if (team != null && team.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)))
                                {
                                    var golferValue = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, currentHole, holeIndex, false, true);
                                    secondaryGolfers.Add(golferValue);
                                }
                            }

                            var page = new ScoringPage(golferHole, secondaryGolfers, eventRound);
                            // After a team score changes, TeamScoreUpdated refreshes the totals on
                            // the leaderboard rows.
                            page.TeamScoreUpdated = TeamScoreUpdated;
                            page.ScoreUpdateComplete = ScoreUpdateComplete;

                            Navigation.PushPopupAsync(page);
                            isUpdating = true;

                            return;
                        }
                    }

                    var scoringPage = new ScoringPage(golferHole, null, eventRound);
                    scoringPage.TeamScoreUpdated = TeamScoreUpdated;
                    scoringPage.ScoreUpdateComplete = ScoreUpdateComplete;

                    Navigation.PushPopupAsync(scoringPage);
                    isUpdating = true;
                }
            }
        }

        /// <summary>
        /// Fetches the leaderboard again and copies Overall onto the matching leaderboard rows
        /// already in the list, matched by ID. No rows are added or removed, and teams without a
        /// row are ignored.
        /// </summary>
        public async Task TeamScoreUpdated(EventGolferRoundScoring.EventGolferRoundScoringGolferHole hole)
        {
            leaderboard = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

            var holes = lstGolfers.ItemsSource as ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>;
            foreach (var leaderboardItem in leaderboard.LeaderboardRows)
            {
                var match = holes.FirstOrDefault(p => p.Leaderboard != null && p.Leaderboard.ID == leaderboardItem.ID);

                if (match != null)
                {
                    match.Leaderboard.Overall = leaderboardItem.Overall;
                }
            }
        }

        /// <summary>
        /// Clears isUpdating so the timer refresh can run again, and shows an alert when the
        /// response is both out of position and marked for alerting; the alert is not awaited.
        /// </summary>
        public void ScoreUpdateComplete(EventRoundScoreUpdate response)
        {
            isUpdating = false;

            if (response != null && response.OutOfPosition && response.ShouldAlert)
            {
                var message = string.Format("Your Pairing is out of position by {0}. Please communicate with the players in your pairing to make up this time.", response.TimeBehind);
                DisplayAlert("Out of Position Alert!", message, "Ok");
            }
        }

        void Hole_Clicked(object sender, EventArgs e)
        {
            pkrHole.Focus();
        }

        /// <summary>
        /// Blocks edits on an attested hole unless the event has manager override, showing how to
        /// request a ruling. It also needs a tapped row whose golfer, matched by EventRoundID, is
        /// still open. The attest check runs first, so its alert shows even with no row.
        /// </summary>
        private bool ScoreUpdateAllowed()
        {
            int holeNumber = pkrHole.SelectedIndex + 1;
            // Attest is read by one-based hole number.
            bool hasAttested = eventGolferRoundScoring.Attest[holeNumber];

            if (hasAttested)
            {
                if (
                    eventRoundPairing != null
                    && eventRoundPairing.EventRound != null
                    && eventRoundPairing.EventRound.Event != null
                    && eventRoundPairing.EventRound.Event.IsManagerOverride
                )
                {
                    return true;
                }

                DisplayAlert("Scores Attested", "Touch “Need Official Ruling” to request an official or manager to come and unlock scores", "OK");
                return false;
            }

            if (golferHole == null)
            {
                return false;
            }

            var updateScores = true;

            var golfer = eventGolferRoundScoring.Golfers.FirstOrDefault(p => p.EventRoundID == golferHole.EventRoundID);
            updateScores = golfer.IsOpen;

            if (!updateScores)
            {
                DisplayAlert("Scoring Closed", "Scoring has been closed for this user.", "OK");
            }

            return updateScores;
        }

        /// <summary>
        /// Timer refresh. It skips while isUpdating is set, fetches scoring and the leaderboard,
        /// and then rebuilds the rows on the main thread as Hole_SelectedIndexChanged does, leaving
        /// the labels, height and attest button alone. Fetch and cancel exceptions are written to
        /// the console; the queued rebuild runs outside this try.
        /// </summary>
        private async Task RefreshEventScoringThreaded(CancellationToken ct)
        {
            if (isUpdating)
            {
                return;
            }

            try
            {
                // Cancelled before starting: nothing is fetched.
                ct.ThrowIfCancellationRequested();

                // Both fields are written before the cancel check. The list is then rebuilt on the
                // main thread.
                eventGolferRoundScoring = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
                leaderboard = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }

                // Cancelled while fetching: the fields already hold the new data, but the list is
                // not rebuilt.
                ct.ThrowIfCancellationRequested();
                
                Device.BeginInvokeOnMainThread(() =>
                {
                    ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> holes = null;

                    if (isScramble() || isFoursomes())
                    {
                        if (eventTeams != null)
                        {
                            int holeIndex = pkrHole.SelectedIndex;
                            var currentHole = eventGolferRoundScoring.Holes[holeIndex];

                            List<EventTeam> teamsAdded = new List<EventTeam>();
                            ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> values = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                            foreach (var golfer in eventGolferRoundScoring.Golfers)
                            {
                                var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));

                                if (team == null || !teamsAdded.Contains(team))
                                {
                                    teamsAdded.Add(team);

                                    EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferValue;

                                    if(team != null && isFoursomes())
                                    {
                                        List<string> names = new List<string>();

                                        foreach (var teamGolfer in eventGolferRoundScoring.Golfers)
                                        {
                                            var teamGolferTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));

                                            if (teamGolferTeam != null)
                                            {
                                                if (teamGolferTeam.EventTeamId == team.EventTeamId)
                                                {
                                                    names.Add(teamGolfer.Name);
                                                }
                                            }
                                        }

                                        // Unlike the hole-change build, no isFoursome check guards
                                        // this join; here it always runs on scoring that was just
                                        // fetched.
                                        golfer.Name = String.Join('|', names);

                                        golfer.isTeam = true;
                                        golfer.isFoursome = true;
                                    }
                                    else if(team != null && isScramble())
                                    {
                                        golfer.Name = team.Name;
                                        golfer.isTeam = true;
                                    }
                                    else if(team != null)
                                    {
                                        golfer.Name = team.Name;
                                    }

                                    golferValue = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, currentHole, holeIndex, false, true);
                                    values.Add(golferValue);
                                }
                            }

                            holes = values;
                        }
                    }

                    if (holes == null)
                    {
                        holes = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                    }

                    // Same ordering by FourBallTeamId, so each team's golfers sit together before
                    // the leaderboard rows go in.
                    holes = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(holes.OrderBy(p => p.FourBallTeamId));

                    // Inserts each leaderboard row after its team's last row, as in the
                    // hole-change build.
                    foreach(var leaderboardItem in leaderboard.LeaderboardRows)
                    {
                        var match = holes.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);

                        if (match != null)
                        {
                            var index = holes.IndexOf(match);

                            if (index >= 0)
                            {
                                var newLeaderboard = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);

                                holes.Insert(index + 1, newLeaderboard);
                            }
                        }
                    }

                    if (User.Current.CurrentEventGolferId != null)
                    {
                        // add time behind
                        var user = holes.FirstOrDefault(p => p.Leaderboard == null && !string.IsNullOrEmpty(p.EventGolferID) && Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId);

                        if (user != null)
                        {
                            if (user.golfer.RoundPace != null)
                            {
                                var pace = user.golfer.RoundPace;
                                var paceHeader = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(new EventRoundHolePace() { IsHeader = true });

                                holes.Add(paceHeader);

                                var holePar = pace.HoleParPaces.FirstOrDefault(p => p.Hole == pkrHole.SelectedIndex + 1);

                                if (holePar != null)
                                {
                                    holes.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(holePar));


                                    var timeBehind = holePar.TimeBehind;
                                    if (holePar != null)
                                    {
                                        holes.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(holePar, timeBehind));
                                    }

                                }
                            }
                        }
                    }

                    lstGolfers.ItemsSource = holes;
                    // Only the contest footer and the attest flags are refreshed here; the list
                    // height and the attest button keep their earlier state.
                    SetHoleContests(eventGolferRoundScoring);
                    UpdateAttestInfo();
                });
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation reaches here from either ThrowIfCancellationRequested call.
                System.Console.WriteLine($"Cancel GetList ex {ex.Message}");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"ex {ex.Message}");
            }
        }

        /// <summary>
        /// Pull-to-refresh. It sets isUpdating so the timer skips while this runs, fetches behind a
        /// wait popup and always builds one row per golfer, with no team grouping whatever the
        /// format. Leaderboard and pace rows are then added as in the other builds.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            lstGolfers.IsRefreshing = true;
            isUpdating = true;

            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"));
            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
            leaderboard = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

            // On DuplicateFound it stops here, before the popup closes, the scoring is stored or
            // the flags are reset.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync();

            // The scoring field is replaced only after the popup closes; the leaderboard field was
            // already replaced by the second fetch.
            eventGolferRoundScoring = response;

            // The last argument is false only for non-first golfers in scramble, as in the
            // fallback build.
            var holes = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));

            holes = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(holes.OrderBy(p => p.FourBallTeamId));

            foreach (var leaderboardItem in leaderboard.LeaderboardRows)
            {
                var match = holes.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);
                
                if(match != null)
                {
                    var index = holes.IndexOf(match);

                    if(index >= 0)
                    {
                        var newLeaderboard = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);

                        holes.Insert(index + 1, newLeaderboard);
                    }
                }
            }

            if (User.Current.CurrentEventGolferId != null)
            {
                // add time behind
                var user = holes.FirstOrDefault(p => p.Leaderboard == null && !string.IsNullOrEmpty(p.EventGolferID) && Convert.ToInt32(p.EventGolferID) == User.Current.CurrentEventGolferId);

                if (user != null)
                {
                    if (user.golfer.RoundPace != null)
                    {
                        var pace = user.golfer.RoundPace;
                        var paceHeader = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(new EventRoundHolePace() { IsHeader = true });
                        
                        holes.Add(paceHeader);

                        var holePar = pace.HoleParPaces.FirstOrDefault(p => p.Hole == pkrHole.SelectedIndex + 1);

                        if (holePar != null)
                        {
                            holes.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(holePar));


                            var timeBehind = holePar.TimeBehind;
                            if (holePar != null)
                            {
                                holes.Add(new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(holePar, timeBehind));
                            }

                        }                        
                    }
                }
            }

            // The refresh spinner and isUpdating are cleared only once the new rows are in place.
            lstGolfers.ItemsSource = holes;
            lstGolfers.IsRefreshing = false;
            isUpdating = false;
            SetHoleContests(eventGolferRoundScoring);

            UpdateAttestInfo();
        }

        /// <summary>
        /// Built on first use and cached in refreshCommand, so every caller gets the same command
        /// object.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        System.Windows.Input.ICommand refreshCommand;

        /// <summary>
        /// Sends a ruling request for the round, the event and officialHole, and tells the user
        /// only when the service reports that it was sent.
        /// </summary>
        async Task pkrHoleOfficial_OnDonePressed()
        {
            await Navigation.PushPopupAsync(new WaitPage("Requesting official ruling"));

            var sent = await WebService.OfficialRuling(eventRoundPairing.EventRound.EventRoundID, eventRoundPairing.EventRound.Event.EventID, officialHole);

            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync();

            if (sent)
            {
                await DisplayAlert("Official Ruling", "Your request for an official ruling has been sent.", "Ok");
            }
        }

        /// <summary>
        /// Shows the contest footer when any contest matches the selected one-based hole and this
        /// round. Example: picker index 3 is hole 4, so it looks for HoleId 4 with the round's id.
        /// </summary>
        private void SetHoleContests(EventGolferRoundScoring scoring)
        {
            var currentHole = pkrHole.SelectedIndex + 1;
            // The round id is kept as text and converted with Convert.ToInt32 to compare with
            // RoundId.
            var currentRoundId = Convert.ToInt32(scoring.EventRoundPairing.EventRound.EventRoundID);
            if (scoring.HoleContests.Where(p => p.HoleId == currentHole && p.RoundId == currentRoundId).ToList().Count > 0)
            {
                containerBottom.IsVisible = true;
            }
            else
            {
                containerBottom.IsVisible = false;
            }
        }

        /// <summary>
        /// Opens the contest page for the selected one-based hole with the current scoring.
        /// </summary>
        private async void HoleContest_Clicked(System.Object sender, System.EventArgs e)
        {
            var hole = pkrHole.SelectedIndex + 1;
            var page = new EventHoleContestsPage(eventGolferRoundScoring, hole);
            await Navigation.PushAsync(page);
        }
    }
}
