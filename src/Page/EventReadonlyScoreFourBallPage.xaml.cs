/*
 * Shows a read-only, per-hole view of an event round's scoring, with team summary rows taken from
 * a four-ball leaderboard. The constructor starts an async load of round scoring, leaderboard and
 * event teams, which fills the hole picker. Hole_SelectedIndexChanged and ExecuteRefreshCommand
 * each rebuild the list for the selected hole from the shared eventGolferRoundScoring, leaderboard
 * and eventTeams fields. In scramble and foursomes formats, once teams are loaded, golfers are
 * collapsed into one row per team; rows are then sorted by FourBallTeamId, and a leaderboard row
 * is placed after each team's group. While the page is visible, a timer refetches scoring and
 * leaderboard into those fields without rebuilding the list, and selecting a row opens a golfer or
 * team scorecard page.
 */
using CYDEVEX.Model;
using CYDEVEX.API;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    public partial class EventReadonlyScoreFourBallPage : ContentPage
    {
        /// <summary>
        /// Given at construction; supplies the event, the round number and the request key for
        /// every fetch on this page.
        /// </summary>
        private EventRoundPairing eventRoundPairing;
        /// <summary>
        /// Current scoring for the round. It is replaced by the initial load, by pull-to-refresh
        /// and by the timed background refresh, and it is read by every list build and by the
        /// format checks.
        /// </summary>
        private EventGolferRoundScoring eventGolferRoundScoring;
        /// <summary>
        /// Four-ball leaderboard whose rows become the team summary rows. It is replaced at the
        /// same points as the scoring field.
        /// </summary>
        private EventLeaderboardHtml leaderboard;
        /// <summary>
        /// The golfer-hole that the fairway update and ScoreUpdateAllowed act on; both methods read
        /// it without assigning it.
        /// </summary>
        private EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;
        /// <summary>
        /// Held so that OnDisappearing can cancel the timer started by the latest OnAppearing.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Fetched only in the initial load and never refreshed. While it is null, team grouping is
        /// skipped and each golfer gets its own row.
        /// </summary>
        private List<EventTeam> eventTeams;
        /// <summary>
        /// Cache behind RefreshCommand, so that one Command instance is reused.
        /// </summary>
        private ICommand refreshCommand;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Pull-to-refresh on the list runs ExecuteRefreshCommand, which is the path that both
            // refetches and rebuilds the rows.
            lstGolfers.RefreshCommand = RefreshCommand;

            TimeSpan interval = TimeSpan.FromSeconds(300);
            var source = tokenSource = new CancellationTokenSource();

            // The timer fires every 300 seconds. It stops only on a tick after the token is
            // cancelled, so one more tick can fire after the page disappears. A new token source
            // is made on each appearance and kept in a local, so each visit's timer reads its own.
            Device.StartTimer(interval, () =>
            {
                if (source.IsCancellationRequested)
                {
                    return false;
                }

                // The periodic refresh runs on the main thread, as the timer callback does, and only
                // replaces the scoring and leaderboard fields. The list shows the new data on the
                // next hole change or pull-to-refresh.
                _ = RefreshEventScoringThreaded(source.Token);


                return true; // True = Repeat again, False = Stop the timer
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (tokenSource != null)
            {
                // Cancelling makes the timer's next tick return false. A refresh already in flight
                // checks the token only before and after its fetches.
                tokenSource.Cancel();
            }
        }



        /// <summary>
        /// Pull-to-refresh handler. It refetches scoring and leaderboard but not the teams, then
        /// rebuilds the rows for the picker's current hole as Hole_SelectedIndexChanged does. It
        /// also copies each leaderboard row's Overall onto the matching team row.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            // Keeps the pull indicator showing until the rebuilt list is assigned at the end of
            // the method.
            lstGolfers.IsRefreshing = true;



            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"), true);

            EventGolferRoundScoring response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
            leaderboard = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

            // On a duplicate, the method returns before the wait popup is popped, before the
            // scoring field is replaced and before IsRefreshing is cleared. The leaderboard field
            // has already been replaced by then.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            eventGolferRoundScoring = response;

            ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> items = null;
            // Team grouping applies when Format is scramble or RFormat is foursomes.
            if (isScramble() || isFoursomes())
            {
                if (eventTeams != null)
                {
                    int selectedHoleIndex = pkrHole.SelectedIndex;
                    // The hole is looked up once for all rows, so the picker must have a valid
                    // selection before this runs.
                    EventGolferRoundScoringHole hole = eventGolferRoundScoring.Holes[selectedHoleIndex];
                    List<EventTeam> processedTeams = new List<EventTeam>();
                    ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> scrambleItems = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                    foreach (EventGolferRoundScoringGolfer golfer in eventGolferRoundScoring.Golfers)
                    {
                        // A golfer's team is the first team whose EventGolferIds contains the
                        // golfer's ID converted to int.
                        EventTeam team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));
                        // One row per team: the first golfer of each team produces it, and later
                        // teammates are skipped. Golfers with no team all pass through, because
                        // the null check comes first. For example, with A and B on T1, C on no
                        // team and D on T2, the rows are A, C and D.
                        if (team == null || !processedTeams.Contains(team))
                        {
                            processedTeams.Add(team);

                            if (team != null && isFoursomes())
                            {
                                // Find corresponding golfers
                                List<string> golferNames = new List<string>();
                                foreach (EventGolferRoundScoringGolfer teamGolfer in eventGolferRoundScoring.Golfers)
                                {
                                    EventTeam innerTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));
                                    if (innerTeam != null && innerTeam.EventTeamId == team.EventTeamId)
                                    {
                                        golferNames.Add(teamGolfer.Name);
                                    }
                                }
                                // Writes the teammates' names, joined with '|', onto the first
                                // teammate's golfer object, so the change stays on the shared
                                // scoring data. For example, A and B become "A|B".
                                golfer.Name = string.Join('|', golferNames);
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

                            // The last argument is true for every team row, unlike the per-golfer
                            // builds below.
                            EventGolferRoundScoring.EventGolferRoundScoringGolferHole scrambleItem = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, hole, selectedHoleIndex, false, true);
                            scrambleItems.Add(scrambleItem);
                        }
                    }
                    items = scrambleItems;
                }
                else
                {
                    // Without teams, each golfer gets its own row. The last argument is true for
                    // every golfer unless the format is scramble, in which case it is true only
                    // for the first golfer (i == 0).
                    items = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                }
            }
            else
            {
                // Neither scramble nor foursomes applies here, so isScramble() is false and the
                // last argument is true for every golfer.
                items = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
            }

            // OrderBy is stable, so golfers that share a FourBallTeamId stay in server order, and
            // each team's rows end up next to each other.
            items = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(items.OrderBy(p => p.FourBallTeamId));
            foreach (EventLeaderboardHtmlRow leaderboardItem in leaderboard.LeaderboardRows)
            {
                // The match is the last row of the team's group, so the summary row lands directly
                // after the group. For example, [3,3,5,5] with leaderboard IDs 3 and 5 becomes
                // [3,3,L3,5,5,L5]. A leaderboard ID with no matching row inserts nothing.
                EventGolferRoundScoring.EventGolferRoundScoringGolferHole match = items.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);
                if (match != null)
                {
                    int matchIndex = items.IndexOf(match);
                    if (matchIndex >= 0)
                    {
                        EventGolferRoundScoring.EventGolferRoundScoringGolferHole teamRow = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);
                        items.Insert(matchIndex + 1, teamRow);
                    }
                }
            }

            // Second pass, run only on refresh: finds the team row whose Leaderboard ID matches
            // and copies that row's Overall onto it.
            foreach (EventLeaderboardHtmlRow leaderboardItem in leaderboard.LeaderboardRows)
            {
                EventGolferRoundScoring.EventGolferRoundScoringGolferHole teamRow = items.FirstOrDefault(p => p.Leaderboard != null && p.Leaderboard.ID == leaderboardItem.ID);

                if (teamRow != null)
                {
                    teamRow.Leaderboard.Overall = leaderboardItem.Overall;
                }
            }

            // Assigning a new collection replaces the whole list at once.
            lstGolfers.ItemsSource = items;
            lstGolfers.IsRefreshing = false;
        }

        /// <summary>
        /// Builds the page and starts loading. The loader is async void, so the constructor returns
        /// before any data arrives and the picker fills later.
        /// </summary>
        public EventReadonlyScoreFourBallPage(EventRoundPairing eventRoundPairing)
		{
			InitializeComponent();
            this.eventRoundPairing = eventRoundPairing;
            // An empty title leaves the back button on pages pushed from here without text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            this.Title = eventRoundPairing.EventRound.Event.Name;
            lblRound.Text = string.Format("Rnd {0}", eventRoundPairing.EventRound.RoundNumber);

            // Called with sender and args because the loader has an event-handler signature.
            GetEventGolferRoundScoring_Requested(this, EventArgs.Empty);
        }

        /// <summary>
        /// True only when Format matches "scramble", ignoring case. A null Format gives false, but
        /// the scoring field must already be loaded.
        /// </summary>
        private bool isScramble()
        {
            return eventGolferRoundScoring.Format != null && eventGolferRoundScoring.Format.Equals("scramble", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same check as isScramble, but it reads RFormat and compares it with "foursomes".
        /// </summary>
        private bool isFoursomes()
        {
            return eventGolferRoundScoring.RFormat != null && eventGolferRoundScoring.RFormat.Equals("foursomes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores the fetched data and rebuilds the hole picker. Selecting the first hole is the
        /// step that leads to the list being shown.
        /// </summary>
        private void ProcessGetEventGolferRoundScoringResponse(EventGolferRoundScoring response, EventLeaderboardHtml leaderboardResponse)
        {
            eventGolferRoundScoring = response;
            leaderboard = leaderboardResponse;

            pkrHole.Items.Clear();

            foreach (EventGolferRoundScoringHole hole in eventGolferRoundScoring.Holes)
            {
                // Labels come from the running count, not from the hole object, so holes are
                // numbered 1..n in list order; for example, 18 holes give "Hole 1" to "Hole 18".
                pkrHole.Items.Add(string.Format("Hole {0}", pkrHole.Items.Count + 1));
            }

            // With no holes, the picker is left with no selection.
            if (pkrHole.Items.Count > 0)
            {
                pkrHole.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Initial load. Under a wait popup it fetches scoring, leaderboard and then teams in
        /// sequence, then hands the results to ProcessGetEventGolferRoundScoringResponse.
        /// </summary>
        private async void GetEventGolferRoundScoring_Requested(object sender, EventArgs e)
        {

            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"), true);

            EventGolferRoundScoring response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
            EventLeaderboardHtml leaderboardResponse = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));
            // The only place eventTeams is filled, so team grouping reflects the teams as they
            // were at page creation.
            eventTeams = await WebService.GetEventTeams(eventRoundPairing.EventRound.Event.EventID);

            // On a duplicate, the method returns before the popup is popped and before the picker
            // is filled, so no hole is selected.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            ProcessGetEventGolferRoundScoringResponse(response, leaderboardResponse);
        }

        private void ProcessUpdateEventRoundFairwayResponse(EventRoundFairwayUpdate response)
        {
            // Stores the server's returned value rather than the value that was requested.
            golferHole.Fairway = response.Fairway;
        }

        private async void UpdateEventRoundFairway_Requested(object sender, EventArgs e)
        {

            await Navigation.PushPopupAsync(new WaitPage("Updating event scoring"), true);

            // Toggles the fairway flag: "0" is sent as "1", and any other value, including "1" or
            // null, is sent as "0".
            EventRoundFairwayUpdate response = await WebService.UpdateEventRoundFairway(new EventRoundFairwayUpdate
            {
                EventRoundID = golferHole.EventRoundID,
                Hole = golferHole.Hole,
                Fairway = (golferHole.Fairway == "0" ? "1" : "0"),
            });

            // As in the other fetches, a duplicate returns before the popup is popped and leaves
            // golferHole unchanged.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            ProcessUpdateEventRoundFairwayResponse(response);
        }

        /// <summary>
        /// Updates the hole header and rebuilds the list for the selected hole. It runs the same
        /// grouping, sorting and summary-row insertion as ExecuteRefreshCommand, but without
        /// refetching and without the Overall copy.
        /// </summary>
        private void Hole_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault gives null for an index of -1 or one past the end, and the else
            // branch then blanks the header labels.
            EventGolferRoundScoringHole selectedHole = eventGolferRoundScoring.Holes.ElementAtOrDefault(pkrHole.SelectedIndex);
            if (selectedHole != null)
            {
                btnHole.Text = string.Format("Hole {0}", pkrHole.SelectedIndex + 1);
                lblPar.Text = string.Format("Par {0}", selectedHole.Par);
                lblHandicap.Text = string.Format("HCP {0}", selectedHole.Handicap);
                lblYards.Text = string.Format("{0} Yards", selectedHole.Yards);
            }
            else
            {
                btnHole.Text = string.Empty;
                lblPar.Text = string.Empty;
                lblHandicap.Text = string.Empty;
                lblYards.Text = string.Empty;
            }

            ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> items =  null;
            if (isScramble() || isFoursomes())
            {
                if (eventTeams != null)
                {
                    int selectedHoleIndex = pkrHole.SelectedIndex;
                    EventGolferRoundScoringHole hole = eventGolferRoundScoring.Holes[selectedHoleIndex];
                    List<EventTeam> processedTeams = new List<EventTeam>();
                    ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> scrambleItems = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                    foreach (EventGolferRoundScoringGolfer golfer in eventGolferRoundScoring.Golfers)
                    {
                        EventTeam team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));
                        if (team == null || !processedTeams.Contains(team))
                        {
                            processedTeams.Add(team);

                            if (team != null && isFoursomes())
                            {
                                // Find corresponding golfers
                                List<string> golferNames = new List<string>();
                                foreach (EventGolferRoundScoringGolfer teamGolfer in eventGolferRoundScoring.Golfers)
                                {
                                    EventTeam innerTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));
                                    if (innerTeam != null && innerTeam.EventTeamId == team.EventTeamId)
                                    {
                                        golferNames.Add(teamGolfer.Name);
                                    }
                                }
                                // Only the first build joins the names; a later hole change would
                                // join the joined name again.
                                if (!golfer.isFoursome)
                                {
                                    golfer.Name = string.Join('|', golferNames);
                                }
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

                            EventGolferRoundScoring.EventGolferRoundScoringGolferHole scrambleItem = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, hole, selectedHoleIndex, false, true);
                            scrambleItems.Add(scrambleItem);
                        }
                    }
                    items = scrambleItems;
                }
                else
                {
                    // Without teams, the last argument is true for each golfer unless the format
                    // is scramble, where only index 0 gets true.
                    items = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                }
            }
            else
            {
                items = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
            }
            // Stable sort by FourBallTeamId followed by a summary row after each team's last row,
            // as in ExecuteRefreshCommand; the worked example there applies here too.
            items = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(items.OrderBy(p => p.FourBallTeamId));
            foreach (EventLeaderboardHtmlRow leaderboardItem in leaderboard.LeaderboardRows) {
                EventGolferRoundScoring.EventGolferRoundScoringGolferHole match = items.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);
                if (match != null) {
                    int matchIndex = items.IndexOf(match);
                    if (matchIndex >= 0) {
                        EventGolferRoundScoring.EventGolferRoundScoringGolferHole teamRow = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);
                        items.Insert(matchIndex + 1, teamRow);
                    }
                }
            }
            lstGolfers.ItemsSource = items;
        }

        /// <summary>
        /// Opens a scorecard for the tapped row. A golfer row opens that golfer's scorecards for
        /// this round; a leaderboard row in bestball format opens the team's scorecards.
        /// </summary>
        private void Golfer_ItemSelected(object sender, EventArgs e)
        {
            if (lstGolfers.SelectedItem != null)
            {
                EventGolferRoundScoring.EventGolferRoundScoringGolferHole hole = (EventGolferRoundScoring.EventGolferRoundScoringGolferHole)lstGolfers.SelectedItem;

                // Must not be a team row/leaderboard
                if (hole != null && hole.Leaderboard == null)
                {
                    // First requires a golfer with the row's EventRoundID and matches on that ID,
                    // not on list position.
                    EventGolferRoundScoringGolfer golfer = eventGolferRoundScoring.Golfers.First(p => p.EventRoundID == hole.EventRoundID);
                    if (golfer != null)
                    {
                        // The new page receives a fresh EventGolfer built from the matched golfer
                        // and this round's number converted to int.
                        Navigation.PushAsync(new EventScorecardsPage(new EventGolfer
                        {
                            EventGolferID = golfer.EventGolferID,
                            Name = golfer.Name,
                            Event = eventRoundPairing.EventRound.Event
                        }, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber)));
                    }
                }
                else if (hole.Leaderboard != null && eventGolferRoundScoring.Format == "bestball")
                {
                    // Get the golfer that matches the FourBallTeamId
                    EventGolferRoundScoringGolfer golfer = eventGolferRoundScoring.Golfers.First(p => p.FourBallTeamId == hole.Leaderboard.ID);
                    // This branch runs only for leaderboard rows when Format equals "bestball"
                    // exactly, which is case-sensitive, unlike isScramble. The golfer found by
                    // FourBallTeamId is used only to look up its team, so eventTeams must be
                    // loaded.
                    EventTeam team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));

                    // The team page is keyed by the team's first golfer ID, converted to string.
                    EventGolfer eventGolfer = new EventGolfer
                    {
                        EventGolferID = Convert.ToString(team.EventGolferIds.First()),
                        Event = eventRoundPairing.EventRound.Event
                    };

                    EventTeamScorecardsPage page = new EventTeamScorecardsPage(team, eventGolfer, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

                    this.Navigation.PushAsync(page);
                }
            }
            // Clearing the selection lets the same row be tapped again. When the handler runs with
            // no selection, the null check at the top skips all navigation.
            lstGolfers.SelectedItem = null;
        }

        private void Hole_Clicked(object sender, EventArgs e)
        {
            // Focusing the picker opens its hole list from the hole button.
            pkrHole.Focus();
        }

        /// <summary>
        /// Returns false when no golferHole is set. Otherwise it returns the IsOpen flag of the
        /// golfer that shares golferHole's EventRoundID.
        /// </summary>
        private bool ScoreUpdateAllowed()
        {
            if (golferHole == null)
            {
                return false;
            }

            bool isOpen = eventGolferRoundScoring.Golfers.FirstOrDefault(p => p.EventRoundID == golferHole.EventRoundID).IsOpen;
            if (!isOpen)
            {
                // The alert is not awaited, so false is returned while the alert is still showing.
                DisplayAlert("Scoring Closed", "Scoring has been closed for this user.", "OK");
            }
            return isOpen;
        }

        // Refresh
        private async Task RefreshEventScoringThreaded(CancellationToken ct)
        {

            try
            {
                // An early check, so a tick that lands after cancellation makes no network calls.
                ct.ThrowIfCancellationRequested(); // Cancelled?

                // Writes the shared fields directly; the visible rows keep their old objects until
                // the next rebuild.
                eventGolferRoundScoring = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
                leaderboard = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));

                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }

                // The fields are already replaced by this point, so a cancellation caught here
                // only ends the method with a log line.
                ct.ThrowIfCancellationRequested(); // Cancelled?
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine("Cancel GetList ex {0}", e.Message);
            }
            catch (Exception ex)
            {
                // Other failures are only logged. The timer discards this task, so nothing else
                // observes the error, and later ticks keep running.
                Console.WriteLine("ex {0}", ex.Message);
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Created on first read and cached, so each later read returns the same Command,
                // which runs ExecuteRefreshCommand.
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }
    }
}
