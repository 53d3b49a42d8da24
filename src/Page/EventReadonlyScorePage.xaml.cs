/*
 * Shows, read-only, each golfer's or team's scoring on one selected hole of an event round, with a
 * picker to move between holes. The constructor starts fetching the round scoring and the event
 * teams. Filling the picker then selects hole 1, and that selection change builds the list rows.
 * Pull-to-refresh refetches the scoring and rebuilds rows for the current hole, while a
 * five-minute timer running between appearance and disappearance only replaces the stored scoring.
 * In scramble or foursomes rounds with teams loaded, teammates collapse into one row per team;
 * tapping a row opens that golfer's scorecards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using CYDEVEX.Model;
using CYDEVEX.API;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Extensions;

using System.Threading.Tasks;
using System.Threading;
using System.Linq;

namespace CYDEVEX.Page
{
    public partial class EventReadonlyScorePage : Xamarin.Forms.ContentPage
    {
    	/// <summary>
    	/// Set once in the constructor; its EventRound supplies the event, the round number and the
    	/// key for every scoring fetch and row.
    	/// </summary>
    	EventRoundPairing eventRoundPairing;
        /// <summary>
        /// Latest good scoring response; null until the first fetch succeeds, and the format checks
        /// and hole handler read it without a null test.
        /// </summary>
        EventGolferRoundScoring eventGolferRoundScoring;
        EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;

        /// <summary>
        /// Recreated on each appearance and cancelled on disappearance; each timer callback reads
        /// the source of its own appearance to decide whether to keep running.
        /// </summary>
        CancellationTokenSource tokenSource;
        /// <summary>
        /// Loaded once, in the initial fetch; while it is null, rows are built one per golfer even
        /// in team formats.
        /// </summary>
        List<EventTeam> eventTeams = null;
        ICommand refreshCommand;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            lstGolfers.RefreshCommand = RefreshCommand;

            // 300 seconds, so the first timed refetch comes five minutes after the page appears,
            // then every five minutes.
            var aTimerInterval = TimeSpan.FromSeconds(300);
            // The local copy lets a callback from an earlier appearance check its own, already
            // cancelled source after the field has moved on to a newer one.
            var source = tokenSource = new System.Threading.CancellationTokenSource();

            Device.StartTimer(aTimerInterval, () =>
            {
                // Returning false ends this timer for good; the next OnAppearing starts a fresh
                // one.
                if (source.IsCancellationRequested == true)
                    return false;
                    
                // The timer callback runs on the main thread, and so does the refresh it starts;
                // the callback returns at the refresh's first await.
                _ = RefreshEventScoringThreaded(source.Token);

                // Returning true makes the timer fire again after another interval.
                return true;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (tokenSource != null)
            {
                // The cancel is seen at the timer's next tick, not at once; a refetch already
                // under way checks the token again after its request returns.
                tokenSource.Cancel();
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Built on first read and cached, so every read returns the same command object.
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        /// <summary>
        /// Pull-to-refresh: refetches the scoring and rebuilds rows for the hole the picker shows
        /// now, with the teams loaded at construction; the picker items are left as they are.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            lstGolfers.IsRefreshing = true;

            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"));

            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);

            // When DuplicateFound is set the method stops here, before any change to the list.
            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }

            await Navigation.PopPopupAsync();

            // A null response, or one without holes, leaves the stored scoring and the rows as
            // they were and only reports the failure.
            if (response == null || response.Holes == null)
            {
                lstGolfers.IsRefreshing = false;

                await DisplayAlert("", "There was a problem fetching the event scoring.  Please try again later.", "OK");
            }
            else
            {
                eventGolferRoundScoring = response;

                ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> golferHoles = null;

                // Team rows need a team format and a loaded team list; without the teams this
                // falls through to one row per golfer below.
                if (isScramble() == true || isFoursomes() == true)
                {
                    if (eventTeams != null)
                    {
                        // Picker items were added in Holes order, so the picker index is also the
                        // index into Holes.
                        var holeIndex = pkrHole.SelectedIndex;
                        var hole = eventGolferRoundScoring.Holes[holeIndex];

                        var processedTeams = new List<EventTeam>();
                        var holeList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                        foreach (var golfer in eventGolferRoundScoring.Golfers)
                        {
                            // A golfer's EventGolferID is converted to int and looked up in each
                            // team's EventGolferIds; the first team that holds it is used.
                            var eventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));
                            // The first golfer of each team, in Golfers order, stands for the
                            // team; later teammates are skipped. Teams are compared by reference.
                            // A golfer with no team gets a row of its own under its own name.
                            if (eventTeam == null || processedTeams.Contains(eventTeam) == false)
                            {
                                // Example: golfers A and B in team T, C with no team, D in team U
                                // give rows A, C, D. Adding null for C does no harm because the
                                // null test comes first.
                                processedTeams.Add(eventTeam);

                                // Foursomes is checked before scramble, so it wins when both
                                // match. The row's name becomes every teammate's name in Golfers
                                // order, joined by '|', with teammates matched by EventTeamId; A
                                // and B give "A|B".
                                if (eventTeam != null && isFoursomes() == true)
                                {
                                    var foursomeNames = new List<string>();
                                    foreach (var teamGolfer in eventGolferRoundScoring.Golfers)
                                    {
                                        var teamEventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));
                                        if (teamEventTeam != null && teamEventTeam.EventTeamId == eventTeam.EventTeamId)
                                        {
                                            foursomeNames.Add(teamGolfer.Name);
                                        }
                                    }

                                    // This writes into the golfer object of the fresh response, so
                                    // each refresh joins the unjoined names again.
                                    golfer.Name = string.Join('|', foursomeNames);
                                    golfer.isTeam = true;
                                    golfer.isFoursome = true;
                                }
                                else if (eventTeam != null && isScramble() == true)
                                { 
                                    // A scramble row takes the team's name in place of the
                                    // golfer's.
                                    golfer.Name = eventTeam.Name;
                                    golfer.isTeam = true;
                                }
                                else if (eventTeam != null)
                                {
                                    golfer.Name = eventTeam.Name;
                                }

                                // Every grouped row passes false and true as the last two
                                // arguments.
                                var item = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, hole, holeIndex, 
                                                                                                         false, true);
                                holeList.Add(item);
                            }
                        }

                        golferHoles = holeList;
                    }
                }

                if (golferHoles == null)
                {
                    // One row per golfer. The last argument is true for every row unless the round
                    // is a scramble, where only the first golfer (i == 0) gets true; four scramble
                    // golfers give true, false, false, false.
                    golferHoles = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, 
                                                                                                                           eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                }

                lstGolfers.ItemsSource = golferHoles;
                lstGolfers.IsRefreshing = false;               
            }
        }

        /// <summary>
        /// Title and round label come from the pairing, and the fetch starts at the end. That
        /// handler is async void and is not awaited, so the constructor returns before any data
        /// arrives and the list stays empty until then.
        /// </summary>
        public EventReadonlyScorePage(EventRoundPairing eventRoundPairing)
        {
            InitializeComponent();

            this.eventRoundPairing = eventRoundPairing;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            Title = eventRoundPairing.EventRound.Event.Name;

            lblRound.Text = string.Format("Rnd {0}", eventRoundPairing.EventRound.RoundNumber);

            GetEventGolferRoundScoring_Requested(this, EventArgs.Empty);
        }

        bool isScramble()
        {
            // Case-insensitive; a null Format counts as not scramble.
            return eventGolferRoundScoring.Format != null && eventGolferRoundScoring.Format.Equals("scramble", StringComparison.OrdinalIgnoreCase);
        }

        bool isFoursomes()
        {
            // Reads RFormat, not Format; a null value counts as not foursomes.
            return eventGolferRoundScoring.RFormat != null && eventGolferRoundScoring.RFormat.Equals("foursomes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores a good response and rebuilds the picker to one item per hole; the rows themselves
        /// are built by the picker's selection handler.
        /// </summary>
        private async Task ProcessGetEventGolferRoundScoringResponse(EventGolferRoundScoring response)
        {
            if (response == null || response.Holes == null)
            {
                lstGolfers.IsRefreshing = false;

                await DisplayAlert("", "There was a problem fetching the event scoring.  Please try again later.", "OK");
            }
            else
            {
                eventGolferRoundScoring = response;

                pkrHole.Items.Clear();
                foreach (var hole in eventGolferRoundScoring.Holes)
                {
                    // The label is numbered from the count before the add, so 18 holes give "Hole
                    // 1" to "Hole 18", with item i standing for Holes[i].
                    pkrHole.Items.Add(string.Format("Hole {0}", pkrHole.Items.Count + 1));
                }
                if (pkrHole.Items.Count > 0)
                {
                    // Setting index 0 raises SelectedIndexChanged, and Hole_SelectedIndexChanged
                    // then builds the first list. With no holes, nothing is selected and no rows
                    // are built.
                    pkrHole.SelectedIndex = 0;
                }
            }
        }

        private async void GetEventGolferRoundScoring_Requested(object sender, System.EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"));

            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);

            // The scoring and the teams are fetched one after the other. The teams are stored
            // before the response is processed, because selecting hole 1 during processing builds
            // the rows and needs them for grouping.
            eventTeams = await WebService.GetEventTeams(eventRoundPairing.EventRound.Event.EventID);

            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }

            await Navigation.PopPopupAsync();

            await ProcessGetEventGolferRoundScoringResponse(response);
        }

        private void ProcessUpdateEventRoundFairwayResponse(EventRoundFairwayUpdate response)
        {
            golferHole.Fairway = response.Fairway;
        }

        private async void UpdateEventRoundFairway_Requested(object sender, System.EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Updating event scoring"));

            var request = new EventRoundFairwayUpdate
            {
                EventRoundID = golferHole.EventRoundID,
                Hole = golferHole.Hole,
                Fairway = golferHole.Fairway == "0" ? "1" : "0"
            };

            var response = await WebService.UpdateEventRoundFairway(request);

            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }

            await Navigation.PopPopupAsync();

            ProcessUpdateEventRoundFairwayResponse(response);
        }

        private void Hole_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // ElementAtOrDefault gives null for an index outside Holes, such as -1 when the picker
            // has no selection; the header labels are then cleared.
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

            ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> golferHoles = null;

            // The same grouping rule as in ExecuteRefreshCommand, but here it runs on golfer
            // objects that earlier builds may already have renamed.
            if (isScramble() == true || isFoursomes() == true)
            {
                if (eventTeams != null)
                {
                    var holeIndex = pkrHole.SelectedIndex;
                    var processedTeams = new List<EventTeam>();
                    var holeList = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                    foreach (var golfer in eventGolferRoundScoring.Golfers)
                    {
                        var eventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));
                        // A golfer with no team gets a row of its own under its own name.
                        if (eventTeam == null || processedTeams.Contains(eventTeam) == false)
                        {
                            processedTeams.Add(eventTeam);

                            if (eventTeam != null && isFoursomes() == true)
                            {
                                var foursomeNames = new List<string>();
                                foreach (var teamGolfer in eventGolferRoundScoring.Golfers)
                                {
                                    var teamEventTeam = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(teamGolfer.EventGolferID)));
                                    if (teamEventTeam != null && teamEventTeam.EventTeamId == eventTeam.EventTeamId)
                                    {
                                        foursomeNames.Add(teamGolfer.Name);
                                    }
                                }

                                // Only the first build joins the names; a later hole change would
                                // join the joined name again.
                                if (golfer.isFoursome == false)
                                {
                                    golfer.Name = string.Join('|', foursomeNames);
                                }
                                golfer.isTeam = true;
                                golfer.isFoursome = true;
                            }
                            else if (eventTeam != null && isScramble() == true)
                            { 
                                golfer.Name = eventTeam.Name;
                                golfer.isTeam = true;
                            }
                            else if (eventTeam != null)
                            {
                                golfer.Name = eventTeam.Name;
                            }

                            var item = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, golfer, hole, holeIndex, 
                                                                                                     false, true);
                            holeList.Add(item);
                        }
                    }

                    golferHoles = holeList;
                }
            }

            if (golferHoles == null)
            {
                golferHoles = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(eventGolferRoundScoring.Golfers.Select((g, i) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, 
                                                                                                                       eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
            }

            lstGolfers.ItemsSource = golferHoles;
        }

        private void Golfer_ItemSelected(object sender, System.EventArgs e)
        {
            if (lstGolfers.SelectedItem != null)
            {
                var hole = (EventGolferRoundScoring.EventGolferRoundScoringGolferHole)lstGolfers.SelectedItem;
                if (hole != null)
                {
                    // A row maps back to its golfer through EventRoundID. For a grouped row this
                    // is the team's first golfer, whose Name may already be the team name or the
                    // joined names.
                    var golfer = eventGolferRoundScoring.Golfers.First(p => p.EventRoundID == hole.EventRoundID);
                    if (golfer != null)
                    {
                        // The round number is converted to int for the scorecards page.
                        Navigation.PushAsync(new EventScorecardsPage(new EventGolfer
                        {
                            EventGolferID = golfer.EventGolferID, 
                            Name = golfer.Name,
                            Event = eventRoundPairing.EventRound.Event
                        }, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber)));
                    }
                }
            }

            // Clearing the selection lets the same row be tapped again.
            lstGolfers.SelectedItem = null;
        }

        private void Hole_Clicked(object sender, System.EventArgs e)
        {
            // Focusing the picker opens its hole list from the hole button.
            pkrHole.Focus();
        }

        private bool ScoreUpdateAllowed()
        {
            if (golferHole == null)
            {
                return false;
            }

            var golfer = eventGolferRoundScoring.Golfers.FirstOrDefault(p => p.EventRoundID == golferHole.EventRoundID);
            var isOpen = golfer.IsOpen;
            if (isOpen == false)
            {
                DisplayAlert("Scoring Closed", "Scoring has been closed for this user.", "OK");
            }

            return isOpen;
        }

        /// <summary>
        /// Timer refetch: it only replaces the stored scoring, and the rows on screen are rebuilt
        /// from it the next time the hole changes.
        /// </summary>
        async Task RefreshEventScoringThreaded(CancellationToken ct)
        {
            try
            {
                // A token already cancelled throws here and is caught below, so no request is
                // sent.
                ct.ThrowIfCancellationRequested();

                var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);

                if (response == null || response.Holes == null)
                {
                    lstGolfers.IsRefreshing = false;

                    await DisplayAlert("", "There was a problem fetching the event scoring.  Please try again later.", "OK");
                    return;
                }
                else
                {
                    eventGolferRoundScoring = response;
                }

                // DuplicateFound is checked only after the new response has been stored.
                if (App.CurrentApp.DuplicateFound == true)
                {
                    return;
                }

                ct.ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation and any other failure are only written to the console, so a timer
                // tick never passes an exception on.
                System.Console.WriteLine("Cancel GetList ex {0}", ex.Message);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ex {0}", ex.Message);
            }
        }
    }
}
