/*
 * Shows one round pairing's scores hole by hole and lets the user attest a hole, unlock it, or ask
 * for an official ruling. The constructor fetches the round's scoring and fills two hole pickers.
 * Selecting a hole rebuilds the golfer list for that hole and resets the attest and unlock
 * buttons. The same rebuild runs after pull-to-refresh, after attest or unlock, and on a 30-second
 * timer that runs from OnAppearing until OnDisappearing cancels its token. Every rebuild reads the
 * shared eventGolferRoundScoring field, which each fetch replaces, and indexes its Holes with
 * pkrHole.SelectedIndex. Most server calls sit between pushing a WaitPage popup and popping it.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    public partial class EventAttestPage : ContentPage
    {
        /// <summary>
        /// The pairing given to the constructor; it supplies the event, the round number and the
        /// IDs for every server call.
        /// </summary>
        Model.EventRoundPairing eventRoundPairing;
        /// <summary>
        /// Latest scoring from the server, replaced by every fetch on this page; the list rebuild,
        /// isScramble and UpdateAttestInfo all read it.
        /// </summary>
        Model.EventGolferRoundScoring eventGolferRoundScoring;        
        /// <summary>
        /// The fairway toggle and ScoreUpdateAllowed read this; ScoreUpdateAllowed treats null as
        /// not allowed.
        /// </summary>
        Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole golferHole;        
        /// <summary>
        /// Source for the timer started by the latest OnAppearing; OnDisappearing cancels it.
        /// </summary>
        CancellationTokenSource tokenSource;
        /// <summary>
        /// 1-based hole number sent with an official ruling request; for example, picker index 0
        /// gives 1.
        /// </summary>
        int officialHole;
        /// <summary>
        /// Stays false until the official picker's first change, so the programmatic selection in
        /// ProcessGetEventGolferRoundScoringResponse sends no ruling request.
        /// </summary>
        bool officialHoleInitialized;
        /// <summary>
        /// Backing field for RefreshCommand, created on first read.
        /// </summary>
        ICommand refreshCommand;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Hooks pull-to-refresh to ExecuteRefreshCommand.
            lstGolfers.RefreshCommand = RefreshCommand;

            var refreshEvery = TimeSpan.FromSeconds(30);
            // The closure captures the local source, so each timer checks only its own token; a
            // later OnAppearing that replaces tokenSource leaves an earlier, cancelled timer to
            // stop on its next tick.
            var source = tokenSource = new CancellationTokenSource();

            // Device.StartTimer runs this callback on the main thread, and returning false ends
            // the timer. The fetch is started on the main thread without being awaited, so the
            // tick returns at once. A slow fetch can overlap the next tick.
            Device.StartTimer(refreshEvery, () =>
            {
                // Cancellation is seen only on a tick, so the timer ends up to 30 seconds after
                // OnDisappearing without fetching again.
                if (source.IsCancellationRequested)
                {
                    return false;
                }

                _ = RefreshEventScoringThreaded(source.Token);

                return true;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            tokenSource?.Cancel();
        }

        /// <summary>
        /// Refetches scoring and rebuilds the list for the current hole. The pickers are not
        /// refilled, so the selected hole is kept.
        /// </summary>
        public async Task ExecuteRefreshCommand()
        {
            lstGolfers.IsRefreshing = true;

            await PopupNavigation.Instance.PushAsync(new WaitPage("Fetching event scoring"));

            var response = await API.WebService.GetEventGolferRoundScoring(eventRoundPairing);
            if (App.CurrentApp.DuplicateFound) { return; }

            await PopupNavigation.Instance.PopAsync();

            eventGolferRoundScoring = response;

            // Each golfer is paired with the selected hole. The last argument is true for every
            // golfer, or for only the first golfer when the format is scramble; four golfers in a
            // scramble give true, false, false, false.
            lstGolfers.ItemsSource = new ObservableCollection<Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                eventGolferRoundScoring.Golfers.Select((g, i) => new Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));

            lstGolfers.IsRefreshing = false;

            // Must follow the ItemsSource assignment, because UpdateAttestInfo reads the list back
            // from it.
            UpdateAttestInfo();
        }

        public EventAttestPage(Model.EventRoundPairing eventRoundPairing)
        {
            InitializeComponent();

            this.eventRoundPairing = eventRoundPairing;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            Title = eventRoundPairing.EventRound.Event.Name;

            lblRound.Text = string.Format("Rnd {0}", eventRoundPairing.EventRound.RoundNumber);

            // This is async void, so the constructor returns before the scoring arrives; the
            // pickers and list are filled later.
            GetEventGolferRoundScoring_Requested(this, EventArgs.Empty);
        }

        /// <summary>
        /// Compares case-insensitively; a null Format counts as not scramble.
        /// </summary>
        bool isScramble()
        {
            return eventGolferRoundScoring.Format != null && eventGolferRoundScoring.Format.Equals("scramble", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Both pickers are labelled 1..N from their running count, e.g. three holes give "Hole 1",
        /// "Hole 2", "Hole 3". Setting SelectedIndex to 0 fires both change handlers. The official
        /// picker's first change is absorbed by officialHoleInitialized, so no ruling is requested
        /// here.
        /// </summary>
        void ProcessGetEventGolferRoundScoringResponse(Model.EventGolferRoundScoring response)
        {
            eventGolferRoundScoring = response;

            pkrHole.Items.Clear();
            pkrHoleOfficial.Items.Clear();

            // Only the count of holes matters here; each entry's label comes from the picker's
            // running item count.
            foreach (var hole in eventGolferRoundScoring.Holes)
            {
                pkrHole.Items.Add(string.Format("Hole {0}", pkrHole.Items.Count + 1));
                pkrHoleOfficial.Items.Add(string.Format("Hole {0}", pkrHoleOfficial.Items.Count + 1));
            }

            // With no holes, both pickers stay unselected and no list is built.
            if (pkrHole.Items.Count > 0)
            {
                pkrHole.SelectedIndex = 0;
                pkrHoleOfficial.SelectedIndex = 0;
            }
        }

        async void GetEventGolferRoundScoring_Requested(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new WaitPage("Fetching event scoring"));
            var response = await API.WebService.GetEventGolferRoundScoring(eventRoundPairing);
            if (App.CurrentApp.DuplicateFound) { return; }
            await PopupNavigation.Instance.PopAsync();

            ProcessGetEventGolferRoundScoringResponse(response);
        }

        void ProcessUpdateEventRoundFairwayResponse(Model.EventRoundFairwayUpdate response)
        {
            golferHole.Fairway = response.Fairway;
        }

        async void UpdateEventRoundFairway_Requested(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new WaitPage("Updating event scoring"));
            // Sends the opposite fairway value: "0" becomes "1", and any other value becomes "0".
            // The server's reply is then copied back onto golferHole.
            var response = await API.WebService.UpdateEventRoundFairway(new Model.EventRoundFairwayUpdate
            {
                EventRoundID = golferHole.EventRoundID,
                Hole = golferHole.Hole,
                Fairway = golferHole.Fairway == "0" ? "1" : "0",
            });
            if (App.CurrentApp.DuplicateFound) { return; }
            await PopupNavigation.Instance.PopAsync();

            ProcessUpdateEventRoundFairwayResponse(response);
        }

        void Hole_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault returns null for -1 or an index past the end, which clears the
            // labels instead of throwing.
            var hole = eventGolferRoundScoring.Holes.ElementAtOrDefault(pkrHole.SelectedIndex);
            if (hole != null)
            {
                // Shows the 1-based hole number; index 2 gives "Hole 3".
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

            var list = new ObservableCollection<Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                eventGolferRoundScoring.Golfers.Select((g, i) => new Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
            lstGolfers.ItemsSource = list;

            // Sizes the list at 20 per row below five golfers (three golfers give 60) and caps it
            // at 300 from five up.
            if(list.Count < 5)
            {
                lstGolfers.HeightRequest = list.Count * 20;
            }
            else
            {
                lstGolfers.HeightRequest = 300;
            }

            UpdateAttestInfo();
        }

        void UpdateAttestInfo()
        {
            // Events with golfer attest show the attest button; all others show the unlock button
            // used for official rulings.
            if (eventRoundPairing.EventRound.Event.IsGolferAttest)
            {
                //attest
                btnOfficial.IsVisible = true;

                // This cast works because every rebuild on this page assigns an
                // ObservableCollection of this type.
                var list = (ObservableCollection<Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole>)lstGolfers.ItemsSource;

                bool enableAttest = true;
                // Attest is possible only when every golfer has a score that is neither empty nor
                // "0"; an empty list leaves it allowed.
                foreach (var g in list)
                {
                    if (string.IsNullOrEmpty(g.Score) || g.Score == "0")
                    {
                        enableAttest = false;
                        break;
                    }
                }

                var currentHole = pkrHole.SelectedIndex + 1;
                // Attest is keyed by the 1-based hole number, so picker index 0 reads Attest[1].
                bool currentlyAttested = eventGolferRoundScoring.Attest[currentHole];

                if (enableAttest && !currentlyAttested)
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
                //official ruling
                btnUnlock.IsVisible = true;

                var currentHole = pkrHole.SelectedIndex + 1;
                bool currentlyAttested = eventGolferRoundScoring.Attest[currentHole];

                // Unlock is offered only for a hole that is already attested.
                if (currentlyAttested)
                {
                    btnUnlock.IsEnabled = true;
                }
                else
                {
                    btnUnlock.IsEnabled = false;
                }
            }
        }

        void HoleOfficial_SelectedIndexChanged(object sender, EventArgs e)
        {
            officialHole = pkrHoleOfficial.SelectedIndex + 1;

            if (officialHoleInitialized)
            {
                // The request task is not awaited, so the handler returns while it runs.
                pkrHoleOfficial_OnDonePressed();
            }

            officialHoleInitialized = true;
        }

        /// <summary>
        /// Re-checks the hole's attested flag, posts "attest" for that hole, then refetches and
        /// rebuilds so the button reflects the server's state before the popup closes.
        /// </summary>
        async void Attest_Clicked(object sender, EventArgs e)
        {
            var currentHole = pkrHole.SelectedIndex + 1;
            var currentlyAttested = eventGolferRoundScoring.Attest[currentHole];

            if (!currentlyAttested)
            {
                await PopupNavigation.Instance.PushAsync(new WaitPage("Requesting Attest"));
                await API.WebService.Attest(eventRoundPairing.EventRoundPairingID, currentHole, "attest");

                eventGolferRoundScoring = await API.WebService.GetEventGolferRoundScoring(eventRoundPairing);

                var list = new ObservableCollection<Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                    eventGolferRoundScoring.Golfers.Select((g, i) => new Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                lstGolfers.ItemsSource = list;

                UpdateAttestInfo();

                await PopupNavigation.Instance.PopAsync();
            }
        }

        /// <summary>
        /// Mirrors Attest_Clicked, but posts "none" for an attested hole to clear it.
        /// </summary>
        async void Unlock_Clicked(object sender, EventArgs e)
        {
            var currentHole = pkrHole.SelectedIndex + 1;
            bool currentlyAttested = eventGolferRoundScoring.Attest[currentHole];

            if (currentlyAttested)
            {
                await PopupNavigation.Instance.PushAsync(new WaitPage("Requesting Unlock"));
                await API.WebService.Attest(eventRoundPairing.EventRoundPairingID, currentHole, "none");

                eventGolferRoundScoring = await API.WebService.GetEventGolferRoundScoring(eventRoundPairing);

                var list = new ObservableCollection<Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                    eventGolferRoundScoring.Golfers.Select((g, i) => new Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                lstGolfers.ItemsSource = list;

                UpdateAttestInfo();

                await PopupNavigation.Instance.PopAsync();
            }
        }

        void Official_Ruling_Clicked(object sender, EventArgs e)
        {
            // Opens the official picker; a change of hole there sends the ruling request through
            // HoleOfficial_SelectedIndexChanged.
            pkrHoleOfficial.Focus();            
        }

        void Golfer_ItemSelected(object sender, EventArgs e)
        {
            if (lstGolfers.SelectedItem != null)
            {
                var hole = (Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole)lstGolfers.SelectedItem;
                if (hole != null)
                {
                    // Finds the golfer by matching the row's EventRoundID.
                    var golfer = eventGolferRoundScoring.Golfers.First(p => p.EventRoundID == hole.EventRoundID);
                    if (golfer != null)
                    {
                        // Opens that golfer's scorecards for this event, with the round number
                        // converted to an int.
                        Navigation.PushAsync(new EventScorecardsPage(new Model.EventGolfer { EventGolferID = golfer.EventGolferID, Name = golfer.Name, Event = eventRoundPairing.EventRound.Event }, Convert.ToInt32(eventRoundPairing.EventRound.RoundNumber)));
                    }
                }
            }
            // Clearing the selection lets the same row be tapped again; the null check above skips
            // the change event this assignment raises.
            lstGolfers.SelectedItem = null;
        }

        void Hole_Clicked(object sender, EventArgs e)
        {
            pkrHole.Focus();
        }

        bool ScoreUpdateAllowed()
        {
            if (golferHole == null)
            {
                return false;
            }

            var golfer = eventGolferRoundScoring.Golfers.FirstOrDefault(p => p.EventRoundID == golferHole.EventRoundID);
            // When the golfer is not open, the alert is shown without being awaited, and false is
            // returned at once.
            var isOpen = golfer.IsOpen;
            if (!isOpen)
            {
                DisplayAlert("Scoring Closed", "Scoring has been closed for this user.", "OK");
            }
            return isOpen;
        }

        /// <summary>
        /// Refresh for the timer, started on the main thread. The list rebuild is posted to the
        /// main thread because it touches controls. Exceptions are logged and swallowed, so the
        /// timer keeps going.
        /// </summary>
        async Task RefreshEventScoringThreaded(CancellationToken ct)
        {
            try
            {
                // Checked before and after the fetch, so a page that disappeared during the
                // request does not rebuild its list.
                ct.ThrowIfCancellationRequested();

                eventGolferRoundScoring = await API.WebService.GetEventGolferRoundScoring(eventRoundPairing);

                if (App.CurrentApp.DuplicateFound) { return; }

                ct.ThrowIfCancellationRequested();

                Device.BeginInvokeOnMainThread(() =>
                {
                    var list = new ObservableCollection<Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole>(
                                eventGolferRoundScoring.Golfers.Select((g, i) => new Model.EventGolferRoundScoring.EventGolferRoundScoringGolferHole(eventRoundPairing.EventRound.Event, g, eventGolferRoundScoring.Holes[pkrHole.SelectedIndex], pkrHole.SelectedIndex, false, !isScramble() || i == 0)));
                    lstGolfers.ItemsSource = list;

                    UpdateAttestInfo();
                });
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
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        /* Official Ruling Functions */

        async Task pkrHoleOfficial_OnDonePressed()
        {
            await PopupNavigation.Instance.PushAsync(new WaitPage("Requesting official ruling"));

            // Requests a ruling for officialHole, using the round's and event's IDs.
            var sent = await API.WebService.OfficialRuling(eventRoundPairing.EventRound.EventRoundID, eventRoundPairing.EventRound.Event.EventID, officialHole);
            if (App.CurrentApp.DuplicateFound) { return; }

            await PopupNavigation.Instance.PopAsync();

            // The confirmation appears only when the server reports the request as sent.
            if (sent)
            {
                await DisplayAlert("Official Ruling", "Your request for an official ruling has been sent.", "Ok");
            }
        }
    }
}
