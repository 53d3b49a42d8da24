/*
 * Shows a pairing's per-hole scoring for a four-ball event round and lets the group attest or
 * unlock a hole and request an official ruling. The constructor loads round scoring, the team
 * four-ball leaderboard and the event teams, then fills the hole pickers. Choosing a hole rebuilds
 * the list as golfer rows sorted by team, with a leaderboard row after each team. The scoring and
 * leaderboard fields are shared by every rebuild: the initial load, pull-to-refresh, a 30-second
 * timer that runs while the page is visible, and the attest and unlock actions. After each rebuild
 * the attest or unlock button state is worked out again from the list and the hole's attest flag.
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
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class EventAttestFourBallPage : ContentPage
    {
        /// <summary>
        /// The pairing passed to the constructor; its EventRound supplies the event, round number
        /// and IDs for every web request here.
        /// </summary>
        private EventRoundPairing eventRoundPairing;
        /// <summary>
        /// Latest round scoring from the server. The initial load, each refresh, each timer tick
        /// and attest or unlock replace it, and every list rebuild, isScramble and UpdateAttestInfo
        /// read it.
        /// </summary>
        private EventGolferRoundScoring eventGolferRoundScoring;
        /// <summary>
        /// Latest four-ball leaderboard; its rows become the team rows inserted into the list.
        /// </summary>
        private EventLeaderboardHtml leaderboard;
        /// <summary>
        /// The golfer-hole read by the fairway toggle and ScoreUpdateAllowed.
        /// </summary>
        private EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;
        /// <summary>
        /// Source for the timer started by the latest OnAppearing; OnDisappearing cancels it.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Loaded only by the initial load; used to find a team when a leaderboard row is tapped in
        /// bestball format.
        /// </summary>
        private List<EventTeam> eventTeams;
        /// <summary>
        /// One-based hole number sent with an official ruling request; set from the official
        /// picker's zero-based index.
        /// </summary>
        private int officialHole;
        private ICommand refreshCommand;
        /// <summary>
        /// False until the official-hole picker's first selection change, so that change sends no
        /// ruling request.
        /// </summary>
        private bool officialHoleInitialized;

        protected override void OnAppearing()
        {
            // Wires pull-to-refresh to the cached command each time the page appears.
            base.OnAppearing();
            lstGolfers.RefreshCommand = RefreshCommand;

            var interval = TimeSpan.FromSeconds(30);
            // A new source is made for each appearance, and the timer closes over this local
            // rather than the field. An earlier timer therefore still sees its own cancelled
            // source after the field is replaced, and stops on its next tick.
            var source = tokenSource = new CancellationTokenSource();

            Device.StartTimer(interval, () =>
            {
                // Returning false ends Device.StartTimer's repetition; cancellation takes effect
                // only at the next 30-second tick.
                if (source.IsCancellationRequested)
                    return false;
                // The fetch is started on the UI thread without being awaited. The callback
                // returns at once, so a slow request never holds up the timer.
                _ = RefreshEventScoringThreaded(source.Token);
                // Returning true schedules the next tick.
                return true;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cancels the running timer and any refresh in progress that has not yet passed its
            // cancellation checks.
            if (tokenSource != null)
                tokenSource.Cancel();
        }

        /// <summary>
        /// Pull-to-refresh handler: fetches scoring and leaderboard one after the other, rebuilds
        /// the list for the selected hole with team rows, then updates the attest buttons. Event
        /// teams are not reloaded here.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            lstGolfers.IsRefreshing = true;
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"));
            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
            leaderboard = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));
            if (App.CurrentApp.DuplicateFound)
                return;
            await Navigation.PopPopupAsync();
            eventGolferRoundScoring = response;
            // One row per golfer for the selected hole. The final argument is true for every
            // golfer, except in a scramble, where only the first golfer in response order gets
            // true.
            var scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                eventGolferRoundScoring.Golfers.Select((g, i) =>
                    new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex,
                                                                                  false, (!isScramble() || i == 0))));
            // Sorting by FourBallTeamId groups each team's golfers together, so a team row can be
            // placed right after them.
            scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(scoring.OrderBy(p => p.FourBallTeamId));
            // Inserts a team row after the last golfer of each leaderboard team. Example: sorted
            // golfers A, A, B, B and leaderboard rows A then B. A's last golfer is at index 1, so
            // its row goes to index 2, giving A, A, LA, B, B. B's last golfer is then at index 4,
            // so its row goes to 5. A leaderboard team with no golfer in this pairing gets no row.
            foreach (var leaderboardItem in leaderboard.LeaderboardRows)
            {
                var lastItem = scoring.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);
                if (lastItem != null)
                {
                    var lastIndex = scoring.IndexOf(lastItem);
                    if (lastIndex >= 0)
                    {
                        var newItem = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);
                        scoring.Insert(lastIndex + 1, newItem);
                    }
                }
            }
            // Copies each leaderboard row's Overall onto the inserted row whose Leaderboard ID
            // matches.
            foreach (var leaderboardItem in leaderboard.LeaderboardRows)
            {
                var itemRow = scoring.FirstOrDefault(p => p.Leaderboard != null && p.Leaderboard.ID == leaderboardItem.ID);
                if (itemRow != null)
                {
                    itemRow.Leaderboard.Overall = leaderboardItem.Overall;
                }
            }
            lstGolfers.ItemsSource = scoring;
            lstGolfers.IsRefreshing = false;
            UpdateAttestInfo();
        }

        /// <summary>
        /// Stores the pairing and sets the title and round label. It then starts the asynchronous
        /// initial load, which runs here only up to its first await.
        /// </summary>
        public EventAttestFourBallPage(EventRoundPairing eventRoundPairing)
        {
            InitializeComponent();
            this.eventRoundPairing = eventRoundPairing;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            Title = eventRoundPairing.EventRound.Event.Name;
            lblRound.Text = string.Format("Rnd {0}", eventRoundPairing.EventRound.RoundNumber);
            GetEventGolferRoundScoring_Requested(this, EventArgs.Empty);
        }

        /// <summary>
        /// Case-insensitive test of the round format against "scramble"; a null format counts as
        /// not scramble.
        /// </summary>
        private bool isScramble()
        {
            return eventGolferRoundScoring.Format != null && eventGolferRoundScoring.Format.Equals("scramble", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores both responses and fills the two hole pickers with one "Hole n" label per hole,
        /// in Holes order; three holes give "Hole 1", "Hole 2", "Hole 3". Labels are numbered from
        /// each picker's growing count, so picker indexes line up with Holes indexes.
        /// </summary>
        private void ProcessGetEventGolferRoundScoringResponse(EventGolferRoundScoring response, EventLeaderboardHtml leaderboardResponse)
        {
            eventGolferRoundScoring = response;
            leaderboard = leaderboardResponse;
            pkrHole.Items.Clear();
            pkrHoleOfficial.Items.Clear();
            foreach (var hole in eventGolferRoundScoring.Holes)
            {
                pkrHole.Items.Add(string.Format("Hole {0}", pkrHole.Items.Count + 1));
                pkrHoleOfficial.Items.Add(string.Format("Hole {0}", pkrHoleOfficial.Items.Count + 1));
            }

            // Selects the first hole in both pickers only when there are holes; with none, both
            // selections are left as they were.
            if (pkrHole.Items.Count > 0)
            {
                pkrHole.SelectedIndex = 0;
                pkrHoleOfficial.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Initial load: three requests made one after another (scoring, team leaderboard, event
        /// teams) behind a wait popup, then the response is applied to the pickers. Because this is
        /// async void, its exceptions are not returned to the constructor.
        /// </summary>
        private async void GetEventGolferRoundScoring_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event scoring"));
            var response = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
            var leaderboardResponse = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));
            // Event teams are loaded only here.
            eventTeams = await WebService.GetEventTeams(eventRoundPairing.EventRound.Event.EventID);
            if (App.CurrentApp.DuplicateFound)
                return;
            await Navigation.PopPopupAsync();
            ProcessGetEventGolferRoundScoringResponse(response, leaderboardResponse);
        }

        private void ProcessUpdateEventRoundFairwayResponse(EventRoundFairwayUpdate response)
        {
            golferHole.Fairway = response.Fairway;
        }

        /// <summary>
        /// Sends the toggled fairway value for golferHole's round and hole: "0" becomes "1", and
        /// any other value, including null, becomes "0". The local value changes only after the
        /// response arrives, taken from the response's Fairway.
        /// </summary>
        private async void UpdateEventRoundFairway_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Updating event scoring"));
            var response = await WebService.UpdateEventRoundFairway(new EventRoundFairwayUpdate
            {
                EventRoundID = golferHole.EventRoundID,
                Hole = golferHole.Hole,
                Fairway = golferHole.Fairway == "0" ? "1" : "0"
            });

            if (App.CurrentApp.DuplicateFound)
                return;
            await Navigation.PopPopupAsync();
            ProcessUpdateEventRoundFairwayResponse(response);
        }

        /// <summary>
        /// Shows the chosen hole's number, par, handicap and yards, or clears them when the index
        /// has no hole. It then rebuilds the list for that hole with team rows and sizes it.
        /// </summary>
        private void Hole_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (eventGolferRoundScoring.Holes.ElementAtOrDefault(pkrHole.SelectedIndex) != null)
            {
                btnHole.Text = string.Format("Hole {0}", pkrHole.SelectedIndex + 1);
                lblPar.Text = string.Format("Par {0}", eventGolferRoundScoring.Holes[pkrHole.SelectedIndex].Par);
                lblHandicap.Text = string.Format("HCP {0}", eventGolferRoundScoring.Holes[pkrHole.SelectedIndex].Handicap);
                lblYards.Text = string.Format("{0} Yards", eventGolferRoundScoring.Holes[pkrHole.SelectedIndex].Yards);
            }
            else
            {
                btnHole.Text = string.Empty;
                lblPar.Text = string.Empty;
                lblHandicap.Text = string.Empty;
                lblYards.Text = string.Empty;
            }

            var scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                eventGolferRoundScoring.Golfers.Select((g, i) =>
                    new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex,
                                                                                  false, (!isScramble() || i == 0))));
            scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(scoring.OrderBy(p => p.FourBallTeamId));

            foreach (var leaderboardItem in leaderboard.LeaderboardRows)
            {
                var lastItem = scoring.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);
                if (lastItem != null)
                {
                    var lastIndex = scoring.IndexOf(lastItem);
                    if (lastIndex >= 0)
                    {
                        var newItem = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);
                        scoring.Insert(lastIndex + 1, newItem);
                    }
                }
            }
            lstGolfers.ItemsSource = scoring;
            // 20 units per row below five rows, otherwise a fixed 300. Three rows give 60, while
            // four golfers plus two team rows (six) give 300.
            if (scoring.Count < 5)
                this.lstGolfers.HeightRequest = scoring.Count * 20;
            else
                this.lstGolfers.HeightRequest = 300;
            UpdateAttestInfo();
        }

        /// <summary>
        /// Shows the attest button for golfer-attest events and the unlock button otherwise, and
        /// enables it from the current list and the hole's attest flag.
        /// </summary>
        private void UpdateAttestInfo()
        {
            if (eventRoundPairing.EventRound.Event.IsGolferAttest)
            {
                btnOfficial.IsVisible = true;
                // The cast holds because every assignment to ItemsSource in this page uses an
                // ObservableCollection of golfer-hole rows.
                var eventGolferRoundScoringGolferHoles = (ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>)lstGolfers.ItemsSource;
                var allScored = true;

                // Team rows (Leaderboard set) are skipped, and one golfer row with an empty or "0"
                // score leaves the hole unscored. Example: scores "4", "5", "0" stop at the third
                // row with allScored false.
                foreach (var item in eventGolferRoundScoringGolferHoles)
                {
                    if (item.Leaderboard == null)
                    {
                        if (string.IsNullOrEmpty(item.Score) || item.Score == "0")
                        {
                            allScored =  false;
                            break;
                        }
                    }
                }

                // Attest is looked up by the one-based hole number, so the picker index is shifted
                // by one: index 0 reads Attest[1].
                var currentHole = pkrHole.SelectedIndex + 1;

                // Attest is enabled only when every golfer has a score and the hole is not yet
                // attested.
                if (allScored && !eventGolferRoundScoring.Attest[currentHole])
                {
                    btnAttest.IsEnabled = true;
                }
                else
                {
                    btnAttest.IsEnabled = false;
                }
            }
            else
            {
                btnUnlock.IsVisible = true;

                var currentHole = pkrHole.SelectedIndex + 1;

                // Unlock is enabled only for a hole that is already attested.
                if (eventGolferRoundScoring.Attest[currentHole])
                {
                    btnUnlock.IsEnabled = true;
                }
                else
                {
                    btnUnlock.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Sends an official ruling request for officialHole and confirms with an alert only when
        /// the service reports it was sent.
        /// </summary>
        private async Task pkrHoleOfficial_OnDonePressed()
        {
            await Navigation.PushPopupAsync(new WaitPage("Requesting official ruling"));

            var sent = await WebService.OfficialRuling(eventRoundPairing.EventRound.EventRoundID, eventRoundPairing.EventRound.Event.EventID, officialHole);
            if (App.CurrentApp.DuplicateFound)
                return;
            await Navigation.PopPopupAsync();

            if (sent)
            {
                await DisplayAlert("Official Ruling", "Your request for an official ruling has been sent.", "Ok");
            }
        }

        /// <summary>
        /// Every change after the first sends a ruling request at once, without awaiting it, for
        /// the newly picked hole. The first change, such as one made when the picker is filled,
        /// only sets the flag.
        /// </summary>
        private void HoleOfficial_SelectedIndexChanged(object sender, EventArgs e)
        {
            officialHole = pkrHoleOfficial.SelectedIndex + 1;

            if (officialHoleInitialized)
                pkrHoleOfficial_OnDonePressed();

            officialHoleInitialized = true;
        }

        /// <summary>
        /// Does nothing if the hole is already attested. Otherwise it posts "attest" for the
        /// pairing and hole, reloads scoring, rebuilds the golfer rows for the hole and updates the
        /// buttons.
        /// </summary>
        private async void Attest_Clicked(object sender, EventArgs e)
        {
            var currentHole = pkrHole.SelectedIndex + 1;
            if (!eventGolferRoundScoring.Attest[currentHole])
            {
                await Navigation.PushPopupAsync(new WaitPage("Requesting Attest"));

                await WebService.Attest(eventRoundPairing.EventRoundPairingID, currentHole, "attest");

                // Reloading makes Attest reflect the server's new state before UpdateAttestInfo
                // reads it.
                eventGolferRoundScoring = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
                var scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                    eventGolferRoundScoring.Golfers.Select((g, i) =>
                        new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex,
                                                                                      false, (!isScramble() || i == 0))));
                lstGolfers.ItemsSource = scoring;

                UpdateAttestInfo();

                await Navigation.PopPopupAsync();
            }
        }

        /// <summary>
        /// Mirror of Attest_Clicked: acts only on an attested hole and posts "none" to clear it,
        /// then reloads and updates the buttons.
        /// </summary>
        private async void Unlock_Clicked(object sender, EventArgs e)
        {
            var currentHole = pkrHole.SelectedIndex + 1;
            if (eventGolferRoundScoring.Attest[currentHole])
            {
                await Navigation.PushPopupAsync(new WaitPage("Requesting Unlock"));

                await WebService.Attest(eventRoundPairing.EventRoundPairingID, currentHole, "none");

                eventGolferRoundScoring = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
                var scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                    eventGolferRoundScoring.Golfers.Select((g, i) =>
                        new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex,
                                                                                      false, (!isScramble() || i == 0))));
                lstGolfers.ItemsSource = scoring;

                UpdateAttestInfo();

                await Navigation.PopPopupAsync();
            }
        }

        /// <summary>
        /// Opens the official-hole picker; the request itself is sent from that picker's selection
        /// change.
        /// </summary>
        private void Official_Ruling_Clicked(object sender, EventArgs e)
        {
            pkrHoleOfficial.Focus();
        }

        /// <summary>
        /// Golfer rows open that golfer's scorecards for this round; in bestball format, team rows
        /// open the team's scorecards.
        /// </summary>
        private void Golfer_ItemSelected(object sender, EventArgs e)
        {
            if (lstGolfers.SelectedItem != null)
            {
                var hole = (EventGolferRoundScoring.EventGolferRoundScoringGolferHole)lstGolfers.SelectedItem;
                if (hole != null && hole.Leaderboard == null)
                {
                    // The golfer is matched by EventRoundID, which links the row back to its entry
                    // in Golfers.
                    var golfer = eventGolferRoundScoring.Golfers.First(p => p.EventRoundID == hole.EventRoundID);
                    if (golfer != null)
                    {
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
                    // Team row: a golfer whose FourBallTeamId equals the row's ID is used to find
                    // the event team listing that golfer's ID. The format check above is an exact,
                    // case-sensitive match, unlike isScramble.
                    var golfer = eventGolferRoundScoring.Golfers.First(p => p.FourBallTeamId == hole.Leaderboard.ID);
                    var team = eventTeams.FirstOrDefault(p => p.EventGolferIds.Contains(Convert.ToInt32(golfer.EventGolferID)));
                    // The team scorecards page takes an EventGolfer; it is built from the team's
                    // first golfer ID and the event.
                    var fakeGolfer = new EventGolfer
                    {
                        EventGolferID = Convert.ToString(team.EventGolferIds.First()),
                        Event = eventRoundPairing.EventRound.Event
                    };
                    var page = new EventTeamScorecardsPage(team, fakeGolfer, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));
                    Navigation.PushAsync(page);
                }
            }
            // Clearing the selection lets the same row be tapped again; the null check above makes
            // the resulting selection change do nothing.
            lstGolfers.SelectedItem = null;
        }

        /// <summary>
        /// Opens the hole picker; its selection change rebuilds the list.
        /// </summary>
        private void Hole_Clicked(object sender, EventArgs e)
        {
            pkrHole.Focus();
        }

        /// <summary>
        /// Returns false without a golferHole. Otherwise it returns the matching golfer's IsOpen,
        /// showing an alert, not awaited, when scoring is closed.
        /// </summary>
        private bool ScoreUpdateAllowed()
        {
            if (golferHole == null)
            {
                return false;
            }

            var golfer = eventGolferRoundScoring.Golfers.FirstOrDefault(p => p.EventRoundID == golferHole.EventRoundID);

            var isOpen = golfer.IsOpen;

            if (!isOpen)
                DisplayAlert("Scoring Closed", "Scoring has been closed for this user.", "OK");

            return isOpen;
        }

        /// <summary>
        /// Timer refresh: fetches scoring and leaderboard, then rebuilds the list and buttons on
        /// the main thread. Cancellation is checked before the requests and again before the UI
        /// update. A page that disappeared mid-fetch therefore keeps the new data in its fields,
        /// but its list is not rebuilt.
        /// </summary>
        private async Task RefreshEventScoringThreaded(CancellationToken ct)
        {
            try
            {
                ct.ThrowIfCancellationRequested();
                eventGolferRoundScoring = await WebService.GetEventGolferRoundScoring(eventRoundPairing);
                leaderboard = await WebService.GetEventTeamFourBallLeaderboardHtml(eventRoundPairing.EventRound.Event, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber));
                if (App.CurrentApp.DuplicateFound)
                    return;
                ct.ThrowIfCancellationRequested();
                // The list and buttons are UI state, so the rebuild is queued to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                        eventGolferRoundScoring.Golfers.Select((g, i) =>
                            new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex,
                                                                                          false, (!isScramble() || i == 0))));
                    scoring = new ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(scoring.OrderBy(p => p.FourBallTeamId));
                    foreach (var leaderboardItem in leaderboard.LeaderboardRows)
                    {
                        var lastItem = scoring.LastOrDefault(p => p.FourBallTeamId == leaderboardItem.ID);
                        if (lastItem != null)
                        {
                            var lastIndex = scoring.IndexOf(lastItem);
                            if (lastIndex >= 0)
                            {
                                var newItem = new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(leaderboardItem);
                                scoring.Insert(lastIndex + 1, newItem);
                            }
                        }
                    }
                    lstGolfers.ItemsSource = scoring;
                    UpdateAttestInfo();
                });
            }
            catch (OperationCanceledException e)
            {
                // Both catches write to the console and swallow the exception. Because the timer
                // discards this task, nothing else observes a failure, and the timer keeps
                // running.
                Console.WriteLine("Cancel GetList ex {0}", e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("ex {0}", e.Message);
            }
        }

        /// <summary>
        /// Created on first use and cached, so every appearance assigns the same Command to the
        /// list.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }
    }
}
