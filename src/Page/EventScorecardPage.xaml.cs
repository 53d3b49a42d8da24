/*
 * Shows one golfer's scorecard for an event round in gross, net (handicap) or pace-of-play form,
 * and lets that golfer sign (attest) it. Refresh is the central path: the constructor and the
 * pull-to-refresh command both pass a round scoring into it. It fills the header labels, splits
 * holes into out and in nines, computes totals, stats and pace times, then draws the attest area.
 * Attesting runs OnAttest, then CanAttest, then the web service, then a MessagingCenter broadcast
 * that updates matching pages, then a refresh with no popup. The eventGolferRoundScoring and
 * golfer fields are set by Refresh and read by every other method, so Refresh must run before any
 * attest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.View;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class EventScorecardPage : ContentPage
    {
        /// <summary>
        /// Payload sent through MessagingCenter after a successful or failed attest; subscribers
        /// match it against their own golfer and round before applying it.
        /// </summary>
        public class EventScorecardPageAttestMessage
        {
            /// <summary>
            /// Shared key used both when sending and when subscribing, so the two must stay equal
            /// for the message to arrive.
            /// </summary>
            public static string MessageId = "EventScorecardPageAttestMessage";

            public List<EventGolferRoundScoredBy> HolesScoredBy { get; set; }

            public EventGolferRoundAttest Attest { get; set; }
        }

        /// <summary>
        /// Scoring currently shown; replaced on every Refresh and read by CanAttest, OnAttest and
        /// the refresh command.
        /// </summary>
        private EventGolferRoundScoring eventGolferRoundScoring;

        /// <summary>
        /// Entry in the scoring's Golfers list whose EventGolferID matches the round's event
        /// golfer, or null when none matches.
        /// </summary>
        private EventGolferRoundScoringGolfer golfer;

        /// <summary>
        /// Chosen at construction; switches the card to net scores and the handicap header unless
        /// pace of play is also set.
        /// </summary>
        private bool isHandicap;

        private bool isPaceOfPlay;

        /// <summary>
        /// Backing field for IsRefreshBusy, the property the refresh view can bind to through the
        /// BindingContext set in the constructor.
        /// </summary>
        private bool isBusy;
        public bool IsRefreshBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
            }
        }

        private ICommand refreshCommand;
        /// <summary>
        /// Created lazily on first read and then reused, so each binding gets the same command
        /// instance.
        /// </summary>
        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        /// <summary>
        /// Fetches every round of this event golfer and then each round's scoring, but redraws only
        /// with the scoring whose EventRoundID matches the golfer shown. Other rounds' scorings are
        /// fetched and dropped. showPopup is false when called from OnAttest, whose own wait popup
        /// is already on screen.
        /// </summary>
        private async Task ExecuteRefreshCommand(bool showPopup = true)
        {
            IsBusy = true;

            if (showPopup)
                await Navigation.PushPopupAsync(new WaitPage("Fetching event scorecards"));

            List<EventGolferRoundScoring> scorings = new List<EventGolferRoundScoring>();
            IEnumerable<EventGolferRound> eventGolferRounds;
            // Rounds are looked up by the event golfer of the scoring now shown, so the refresh
            // stays on the same golfer.
            eventGolferRounds = await WebService.GetEventGolferRounds(this.eventGolferRoundScoring.EventGolferRound.EventGolfer);
            foreach (EventGolferRound eventGolferRound in eventGolferRounds)
            {
                // When the app reports a duplicate, the refresh stops fetching right away and then
                // closes its popup and spinner.
                if (App.CurrentApp.DuplicateFound)
                {
                    break;
                }
                var scoring = await WebService.GetEventGolferRoundScoring(eventGolferRound);
                if (App.CurrentApp.DuplicateFound)
                {
                    break;
                }

                // A null golfer means the first Refresh found no match, so no fetched scoring is
                // drawn.
                if (scoring != null && golfer != null && golfer.EventRoundID == scoring.EventGolferRound.EventRoundID)
                {
                    Refresh(scoring);
                }
            }
            if (showPopup)
                await Navigation.PopPopupAsync();

            IsBusy = false;
            // Clears the pull-to-refresh spinner whether or not anything was redrawn.
            refreshview.IsRefreshing = false;
        }

        public EventScorecardPage(EventGolferRoundScoring eventGolferRoundScoring, bool isHandicap, bool isPaceOfPlay = false)
        {
            InitializeComponent();

            // Binds the refresh view to this page so its command and busy state come from
            // RefreshCommand and IsRefreshBusy.
            refreshview.BindingContext = this;

            // Both flags must be set before Refresh, which reads them to choose the card's mode.
            this.isHandicap = isHandicap;
            this.isPaceOfPlay = isPaceOfPlay;

            Refresh(eventGolferRoundScoring);

            // The filter takes messages sent by any EventScorecardPage, so an attest made on one
            // page also updates the other open scorecard pages of the same golfer's round.
            MessagingCenter.Subscribe<EventScorecardPage, EventScorecardPageAttestMessage>(this, EventScorecardPageAttestMessage.MessageId, (s, e) =>
            {
                // The sending page also passes this filter, so it applies the attest to itself as
                // well. A null Attest is ignored.
                if (e.Attest != null && s.golfer?.EventGolferID == this.golfer?.EventGolferID && s.golfer?.EventRoundID == this.golfer?.EventRoundID)
                {
                    this.golfer.Attest = e.Attest;
                    this.UpdateAttest(e.HolesScoredBy, e.Attest);
                }
            });
        }

        /// <summary>
        /// Loads the golfer photo on a pool thread after a 20 ms pause and assigns it to both image
        /// views on the main thread. Nothing happens when there is no golfer or the image string is
        /// empty; an invalid URI throws inside the task.
        /// </summary>
        private async void updateImageSource()
        {
            if (this.golfer != null && !String.IsNullOrEmpty(this.golfer.GolferImage))
            {
                Task.Run(async () =>
                {
                    System.Threading.Thread.Sleep(20);
                    var uri = new Uri(this.golfer.GolferImage);
                    var source = ImageSource.FromUri(uri);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        imgGolfer.Source = imgGolfer2.Source = source;
                    });
                });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads the image again each time the page appears, as well as at the end of every
            // Refresh.
            this.updateImageSource();
        }

        /// <summary>
        /// Redraws the whole card from the given scoring and stores it. When no golfer matches,
        /// both hole lists are emptied and the attest area is hidden.
        /// </summary>
        public void Refresh(EventGolferRoundScoring eventGolferRoundScoring)
        {
            this.eventGolferRoundScoring = eventGolferRoundScoring;

            // Event-level name, date, clubs and courses come first; round-level Club and Course,
            // when not empty, override them just below.
            lblEventName.Text = lblEventName2.Text = eventGolferRoundScoring.EventGolferRound.EventGolfer.Event.Name;
            lblEventDate.Text = lblEventDate2.Text = FormatEventDate(eventGolferRoundScoring.EventGolferRound.Date, eventGolferRoundScoring.EventGolferRound.Time);
            this.lblEventClub.Text = eventGolferRoundScoring.EventGolferRound.EventGolfer.Event.ClubNames;
            this.lblEventCourse.Text = lblEventCourse2.Text = eventGolferRoundScoring.EventGolferRound.EventGolfer.Event.CourseNames;

            if (!String.IsNullOrEmpty(this.eventGolferRoundScoring.EventGolferRound.Club))
            {
                this.lblEventClub.Text = this.eventGolferRoundScoring.EventGolferRound.Club;
            }
            if (!String.IsNullOrEmpty(this.eventGolferRoundScoring.EventGolferRound.Course))
            {
                this.lblEventCourse.Text = lblEventCourse2.Text = this.eventGolferRoundScoring.EventGolferRound.Course;
            }

            // The club header is used only when the club and course texts differ. The hidden
            // header gets height 0 so it takes no space.
            if (!this.lblEventClub.Text.Equals(this.lblEventCourse.Text))
            {
                this.headerWithClub.IsVisible = true;
                this.headerWithoutClub.IsVisible = false;
                this.headerWithoutClub.HeightRequest = 0;
            }
            else
            {
                this.headerWithoutClub.IsVisible = true;
                this.headerWithClub.IsVisible = false;
                this.headerWithClub.HeightRequest = 0;
            }

            this.golfer = this.eventGolferRoundScoring.Golfers.FirstOrDefault(g => g.EventGolferID == eventGolferRoundScoring.EventGolferRound.EventGolfer.EventGolferID);
            if (this.golfer != null)
            {
                // Pace of play wins over handicap when both flags are set. The score column header
                // shows Time, Net or Gross to match.
                if (this.isPaceOfPlay)
                {
                    this.lblGolferName.Text = lblGolferName2.Text = golfer.Name;
                    this.lblEventRound.Text = lblEventRound2.Text = this.FormatRoundDescription(eventGolferRoundScoring.EventGolferRound.RoundNumber, eventGolferRoundScoring.EventGolferRound.TeeInfo);
                    this.lblInScoreHeader.Text = "Time";
                    this.lblOutScoreHeader.Text = "Time";
                }
                else if (this.isHandicap)
                {
                    this.lblGolferName.Text = lblGolferName2.Text = $"{this.golfer.Name} ({this.golfer.Index})";
                    this.lblEventRound.Text = lblEventRound2.Text = $"Course Handicap: {this.golfer.CourseHandicap}";
                    this.lblInScoreHeader.Text = "Net";
                    this.lblOutScoreHeader.Text = "Net";
                }
                else
                {
                    this.lblGolferName.Text = lblGolferName2.Text = golfer.Name;
                    this.lblEventRound.Text = lblEventRound2.Text = this.FormatRoundDescription(eventGolferRoundScoring.EventGolferRound.RoundNumber, eventGolferRoundScoring.EventGolferRound.TeeInfo);
                    this.lblInScoreHeader.Text = "Gross";
                    this.lblOutScoreHeader.Text = "Gross";
                }

                // Each hole is wrapped with the event, golfer, index and handicap flag. Holes
                // numbered 1 to 9 form the out list and 10 to 18 the in list; any other number
                // lands in neither.
                var holes = this.eventGolferRoundScoring.Holes.Select((hole, index) => new EventGolferRoundScoring.EventGolferRoundScoringGolferHole(this.eventGolferRoundScoring.EventGolferRound.EventGolfer.Event, this.golfer, hole, index, this.isHandicap, true));
                var holesOut = holes.Where(p => Convert.ToInt32(p.Hole) >= 1 && Convert.ToInt32(p.Hole) <= 9).ToList();
                var holesIn = holes.Where(p => Convert.ToInt32(p.Hole) >= 10 && Convert.ToInt32(p.Hole) <= 18).ToList();

                // Yards, par and score totals are summed per nine and added together for the total
                // row. In pace mode the gross labels are overwritten later with times.
                int yardsOut = holesOut.Sum(p => Convert.ToInt32(p.Yards));
                int parOut = holesOut.Sum(p => Convert.ToInt32(p.Par));
                int grossOut = holesOut.Sum(p => Convert.ToInt32(p.Score));

                int yardsIn = holesIn.Sum(p => Convert.ToInt32(p.Yards));
                int parIn = holesIn.Sum(p => Convert.ToInt32(p.Par));
                int grossIn = holesIn.Sum(p => Convert.ToInt32(p.Score));

                lblOutYards.Text = Convert.ToString(yardsOut);
                lblOutPar.Text = Convert.ToString(parOut);
                lblOutGross.Text = Convert.ToString(grossOut);

                lblInYards.Text = Convert.ToString(yardsIn);
                lblInPar.Text = Convert.ToString(parIn);
                lblInGross.Text = Convert.ToString(grossIn);

                lblTotalYards.Text = Convert.ToString(yardsOut + yardsIn);
                lblTotalPar.Text = Convert.ToString(parOut + parIn);
                lblTotalGross.Text = Convert.ToString(grossOut + grossIn);

                {//stats
                    // A hole counts as played when its score is not zero, and that count is the
                    // GIR denominator.
                    int holePlayedCount = holesOut.Count(s => Convert.ToInt32(s.Score) != 0) + holesIn.Count(s => Convert.ToInt32(s.Score) != 0);
                    // Holes with par above 3 are the ones with a tee-shot fairway, so this count
                    // is the FWY denominator. For example, a
                    // course with four par-3 holes gives 14.
                    int fairwayHoleCount = holesOut.Count(p => Convert.ToInt32(p.Par) > 3) + holesIn.Count(p => Convert.ToInt32(p.Par) > 3);

                    // FWY 11/18
                    int fwyCount = this.golfer.Fairways.Sum(p => Convert.ToInt32(p));
                    // GIR and fairway entries are summed as integers, so each hit adds its value
                    // to the count.
                    int girHitCount = this.golfer.GIRs.Sum(g => Convert.ToInt32(g));
                    // Negative putt entries are skipped in both the sum and the count. For
                    // example, putts 2, 1 and -1 give a sum of 3 over 2 holes, shown as PUTTS 1.50
                    // (3).
                    int puttsSum = this.golfer.Putts.Sum(p => Convert.ToInt32(p) >= 0 ? Convert.ToInt32(p) : 0);
                    int puttsHoleCount = this.golfer.Putts.Sum(p => Convert.ToInt32(p) < 0 ? 0 : 1);
                    this.lblStatsFairway.Text = $"FWY {fwyCount}/{fairwayHoleCount} ({(double)fwyCount / (double)fairwayHoleCount:P0})";
                    this.lblStatsGIR.Text = $"GIR {girHitCount}/{holePlayedCount} ({(double)girHitCount / (double)holePlayedCount:P0})";
                    // With no putt entries at all, the bare label avoids dividing by zero.
                    if (puttsHoleCount > 0)
                    {
                        this.lblStatsPutts.Text = $"PUTTS {(double)puttsSum / (double)puttsHoleCount:0.00} ({puttsSum})";
                    }
                    else
                    {
                        this.lblStatsPutts.Text = $"PUTTS";
                    }
                }

                // Rows alternate within each nine, starting with index 0 as an even row, so each
                // list begins its striping afresh.
                for (int i = 0; i < holesOut.Count; i++)
                {
                    holesOut[i].IsOddRow = i % 2 != 0;
                }
                for (int i = 0; i < holesIn.Count; i++)
                {
                    holesIn[i].IsOddRow = i % 2 != 0;
                }

                int paceSumIn = 0;
                int paceSumOut = 0;
                if (this.isPaceOfPlay)
                {
                    // Starts at hole 1 unless CurrentHole holds digits; its non-digit characters
                    // are stripped first, so H7 gives 7.
                    int lastPlayedHole = 1;
                    string currentHole = this.eventGolferRoundScoring.CurrentHole;
                    if (!String.IsNullOrEmpty(currentHole))
                    {
                        currentHole = new string(currentHole.Where(c => Char.IsDigit(c)).ToArray());
                        lastPlayedHole = Convert.ToInt32(currentHole);
                    }

                    int count = 1;
                    int index = lastPlayedHole;

                    // One slot per hole, indexed by hole number minus one, all zero until filled
                    // below.
                    List<long> grossPace = new List<long>(18);
                    for (int i = 0; i < 18; i++)
                    {
                        grossPace.Add(0);
                    }

                    // Paces appear to be cumulative times. The start hole's time is its value
                    // minus Pace.Time, and a zero value leaves the slot at zero.
                    if (this.golfer.Pace.Paces[index - 1] != 0)
                    {
                        grossPace[index - 1] = this.golfer.Pace.Paces[index - 1] - this.golfer.Pace.Time;
                    }
                    else
                    {
                        grossPace[index - 1] = 0;
                    }

                    // Walks the 17 holes after the start hole, wrapping from 18 to 1. Each hole's
                    // time is its value minus the previous hole's, and hole 1's previous is hole
                    // 18. For example, a start at hole 17 fills 18, then 1, then 2 up to 16.
                    for (; count < 18; count++)
                    {
                        index = index + 1;
                        if (index > 18)
                        {
                            index = 1;
                        }

                        int prevHoleIndex = index - 1;
                        if (prevHoleIndex == 0)
                            prevHoleIndex = 18;

                        var prevHolePace = this.golfer.Pace.Paces[prevHoleIndex - 1];
                        var curHolePace = this.golfer.Pace.Paces[index - 1];
                        if (curHolePace == 0)
                        {
                            grossPace[index - 1] = 0;
                        }
                        else
                        {
                            grossPace[index - 1] = curHolePace - prevHolePace;
                        }
                    }

                    for (int i = 0; i < 18; i++)
                    {
                        // Values are treated as seconds and capped at 3599 so they fit mm:ss; 125
                        // gives 02:05, and zero gives an empty cell.
                        int paceTotalSeconds = (int)grossPace[i];
                        if (paceTotalSeconds > 3599) { paceTotalSeconds = 3599; }
                        TimeSpan span = new TimeSpan(0, 0, paceTotalSeconds);
                        var strOut = span.ToString(@"mm\:ss");
                        if (span.TotalMinutes > 60)
                        {
                            strOut = span.ToString(@"h\:mm");
                        }
                        if (paceTotalSeconds == 0)
                            strOut = "";
                        // The first nine entries go to holesOut and the rest to holesIn. This
                        // assumes each list holds exactly nine holes.
                        if (i < 9)
                        {
                            holesOut[i].Time = strOut;
                            paceSumOut += paceTotalSeconds;
                        }
                        else
                        {
                            holesIn[i - 9].Time = strOut;
                            paceSumIn += paceTotalSeconds;
                        }
                    }

                    // The nine and total sums are shown as hh:mm in the labels that show gross
                    // scores in other modes.
                    int totalSum = paceSumIn + paceSumOut;

                    TimeSpan paceOutspan = new TimeSpan(0, 0, paceSumOut);
                    TimeSpan paceInspan = new TimeSpan(0, 0, paceSumIn);
                    TimeSpan paceTotalspan = new TimeSpan(0, 0, totalSum);

                    lblOutGross.Text = paceOutspan.ToString(@"hh\:mm");
                    lblInGross.Text = paceInspan.ToString(@"hh\:mm");
                    lblTotalGross.Text = paceTotalspan.ToString(@"hh\:mm");
                }

                this.lstScorecardOut.ItemsSource = holesOut;
                this.lstScorecardIn.ItemsSource = holesIn;
            }
            else
            {
                // Empty lists clear any rows from an earlier scoring when no golfer matches.
                this.lstScorecardOut.ItemsSource = new List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
                this.lstScorecardIn.ItemsSource = new List<EventGolferRoundScoring.EventGolferRoundScoringGolferHole>();
            }

            // Attestation is shown only for events that exchange scorecards, and only when the
            // round's golfer was found.
            if (this.golfer != null && this.eventGolferRoundScoring.EventGolferRound.EventGolfer.Event.ExchangeScorecard)
            {
                // Passes the golfer's own scorer list and attest state; the broadcast path passes
                // the sender's values instead.
                UpdateAttest(this.golfer.ScoredBy, this.golfer.Attest);
            }
            else
            {
                this.attestContainer.IsVisible = false;
            }

            this.updateImageSource();
        }

        /// <summary>
        /// Clears the selection in both nines after any tap so no row stays highlighted.
        /// </summary>
        private void Scorecard_ItemSelected(object sender, EventArgs e)
        {
            this.lstScorecardOut.SelectedItem = null;
            this.lstScorecardIn.SelectedItem = null;
        }
        /// <summary>
        /// Shows the attest area, scorer name and signing details. The area is tappable only when
        /// this card belongs to the current user; otherwise the button text is cleared unless the
        /// card is already attested.
        /// </summary>
        private void UpdateAttest(List<EventGolferRoundScoredBy> holesScoredBy, EventGolferRoundAttest attest)
        {
            if (Convert.ToInt32(this.eventGolferRoundScoring.EventGolferRound.EventGolfer.EventGolferID) == User.Current.CurrentEventGolferId)
            {
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    this.OnAttest(s, e);
                };

                // The tap handler is added only when the container has none, so repeated refreshes
                // do not stack handlers that would open several attest flows.
                if (this.attestContainer.GestureRecognizers.Count == 0)
                {
                    this.attestContainer.GestureRecognizers.Add(tap);
                }
            }
            else
            {
                this.attestBtn.Text = "";
            }

            this.attestContainer.IsVisible = true;

            // Uses the last entry with a non-zero ScorerId; when every ScorerId is zero, the
            // scorer name is hidden.
            var holesScoredByScorer = holesScoredBy.LastOrDefault(p => p.ScorerId != 0);
            if (holesScoredByScorer != null)
            {
                this.attestScorerName.Text = holesScoredByScorer.Name;
                this.attestScorerName.IsVisible = true;
            }
            else
            {
                this.attestScorerName.IsVisible = false;
            }

            if (attest.IsAttested)
            {
                this.attestBtn.Text = attest.AttestedBy;

                // AttestedAt is read as Unix seconds and shown in local time; for example, 86400
                // is one day after the Unix epoch in UTC.
                DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                TimeSpan span = TimeSpan.FromSeconds(attest.AttestedAt);

                DateTime dateTime = utcDateTime.Add(span).ToLocalTime();

                this.attestDetailsDate.Text = dateTime.ToShortDateString();
                this.attestDetailsTime.Text = dateTime.ToShortTimeString();
                this.attestDetailsContainer.IsVisible = true;
            }
            else
            {
                this.attestDetailsContainer.IsVisible = false;
            }
        }

        /// <summary>
        /// Signs the card after a completeness check and a confirmation. It then updates the local
        /// labels, broadcasts the result and refreshes silently. An already attested card ignores
        /// the tap.
        /// </summary>
        private async Task OnAttest(object sender, EventArgs e)
        {
            if (this.golfer.Attest.IsAttested)
            {
                return;
            }

            if (!this.CanAttest())
            {
                await this.DisplayAlert("Incomplete Scorecard", "Scores for all holes must be entered before attesting. Please verify you have scores entered for all holes.", "OK");
                return;
            }

            var doIt = false;
            // Best-ball rounds get wording that asks the golfer to check their partner's scores
            // too; every other format gets the single-golfer text.
            if (this.eventGolferRoundScoring.Format == "bestball")
            {
                doIt = await this.DisplayAlert("Scorecard Attest", "Please review the hole-by-hole scores for you and your partner for accuracy.  If you agree with the scores press “Attest” to electronically sign your card.  If you do not agree with any score, please confer with your marker and make corrections.  If you need assistance, please go to the official scoring area.", "Attest", "Cancel");
            }
            else
            {
                doIt = await this.DisplayAlert("Scorecard Attest", "Please review your hole-by-hole scores for accuracy.  If you agree with the scores press “Attest” to electronically sign your card.  If you do not agree with any score, please confer with your marker and make corrections.  If you need assistance, please go to the official scoring area.", "Attest", "Cancel");
            }
            if (doIt)
            {
                await Navigation.PushPopupAsync(new WaitPage("Scorecard Attest"));

                // The server is called with the golfer's round id. A null result leaves the labels
                // as they were, but the message is still sent with a null Attest, which
                // subscribers ignore.
                var attest = await WebService.UpdateEventGolferRoundAttest(Convert.ToInt32(this.golfer.EventRoundID));
                if (attest != null)
                {
                    this.attestBtn.Text = attest.AttestedBy;

                    DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    TimeSpan span = TimeSpan.FromSeconds(attest.AttestedAt);

                    DateTime dateTime = utcDateTime.Add(span).ToLocalTime();

                    this.attestDetailsDate.Text = dateTime.ToShortDateString();
                    this.attestDetailsTime.Text = dateTime.ToShortTimeString();
                    this.attestDetailsContainer.IsVisible = true;
                }

                EventScorecardPageAttestMessage busEvent = new EventScorecardPageAttestMessage
                {
                    HolesScoredBy = this.golfer.ScoredBy,
                    Attest = attest
                };

                MessagingCenter.Send<EventScorecardPage, EventScorecardPageAttestMessage>(this, EventScorecardPageAttestMessage.MessageId, busEvent);

                // Refreshes under the wait popup pushed above, so it passes false to avoid a
                // second popup. The popup is removed only after the refresh ends.
                await this.ExecuteRefreshCommand(false);

                await Navigation.PopPopupAsync();

                // Without an attest from the server nothing was signed.
                if (attest == null)
                {
                    return;
                }

                if (eventGolferRoundScoring.Format == "bestball")
                {
                    await this.DisplayAlert("Congratulations!", "Your team’s scorecard has been attested. Thank you for playing.", "OK");
                }
                else
                {
                    await this.DisplayAlert("Congratulations!", "Your scorecard has been signed. Thank you for playing.", "OK");
                }
            }
        }

        /// <summary>
        /// Returns true when at least one hole segment has a valid non-zero score on every hole.
        /// For 18-hole rounds, both segments are holes 1 to 18. For other lengths, either holes 1
        /// to 9 or holes 10 to 18 is enough, so a nine-hole round on the back nine passes.
        /// </summary>
        public Boolean CanAttest()
        {
            // Reads the starting hole's digits and steps NumberHoles minus one holes forward,
            // wrapping after 18.
            int holeOffset = Convert.ToInt32(new string(this.eventGolferRoundScoring.EventGolferRound.Hole.ToString().Replace("\"", "").Where(c => Char.IsDigit(c)).ToArray()));
            int hole = holeOffset;
            for (int i = 0; i < this.eventGolferRoundScoring.EventGolferRound.NumberHoles - 1; i++)
            {
                hole++;
                if (hole > 18)
                {
                    hole = 1;
                }
            }

            List<int> front = new List<int>();
            List<int> back = new List<int>();
            if (this.eventGolferRoundScoring.EventGolferRound.NumberHoles == 18)
            {
                for (int i = 1; i <= 18; i++)
                {
                    front.Add(i);
                    back.Add(i);
                }
            }
            else
            {
                for (int i = 1; i <= 9; i++)
                {
                    front.Add(i);
                }
                for (int i = 10; i <= 18; i++)
                {
                    back.Add(i);
                }
            }

            List<List<int>> scoreSegments = new List<List<int>>();
            scoreSegments.Add(front);
            scoreSegments.Add(back);

            bool complete = true;
            foreach (var segment in scoreSegments)
            {
                complete = true;
                // In a non-strokeplay format with a real four-ball team id, every golfer sharing
                // that id, this golfer included, must have complete scores. Otherwise only this
                // golfer is checked.
                if (!String.IsNullOrEmpty(this.golfer.FourBallTeamId) && this.golfer.FourBallTeamId != "0" && this.eventGolferRoundScoring.Format != "strokeplay")
                {
                    foreach (var g in this.eventGolferRoundScoring.Golfers.Where(g => g.FourBallTeamId == this.golfer.FourBallTeamId).ToList())
                    {
                        foreach (var index in segment)
                        {
                            // Scores are indexed by hole number minus one. A missing entry or a
                            // non-numeric value marks the segment incomplete, and a zero also
                            // stops checking the current golfer.
                            if (g.Scores.Count >= index)
                            {
                                var value = g.Scores[index - 1];

                                int score = 0;
                                if (Int32.TryParse(value, out score))
                                {
                                    if (score == 0) { complete = false; break; }
                                }
                                else
                                {
                                    complete = false;
                                }
                            }
                            else
                            {
                                complete = false;
                            }
                        }

                        if (!complete)
                            break;
                    }
                }
                else
                {
                    foreach (var index in segment)
                    {
                        if (this.golfer.Scores.Count >= index)
                        {
                            var value = this.golfer.Scores[index - 1];

                            int score = 0;
                            if (Int32.TryParse(value, out score))
                            {
                                if (score == 0) { complete = false; break; }
                            }
                            else
                            {
                                complete = false;
                            }
                        }
                        else
                        {
                            complete = false;
                        }
                    }
                }

                // The first complete segment ends the search; otherwise the last segment's result
                // is returned.
                if (complete)
                {
                    break;
                }
            }

            return complete;
        }

        /// <summary>
        /// Parses a long date such as a weekday, month, day and year with an ordinal suffix, after
        /// stripping the suffix. It returns the tee time followed by a short weekday, day, short
        /// month and year. If parsing fails, the original date string is returned unchanged.
        /// </summary>
        private string FormatEventDate(string dateValue, string teeTime)
        {
            try
            {
                // Teen days work too: 11th first loses its 1th and becomes 11, and 12th and 13th
                // follow the same way.
                var normalized = dateValue.Replace("1st", "1").Replace("2nd", "2").Replace("3rd", "3").Replace("4th", "4").Replace("5th", "5").Replace("6th", "6").Replace("7th", "7").Replace("8th", "8").Replace("9th", "9").Replace("0th", "0").Replace("1th", "1").Replace("2th", "2").Replace("3th", "3");

                DateTime parsedDate = DateTime.ParseExact(normalized,
                                   "dddd, MMMM d, yyyy",
                                    System.Globalization.CultureInfo.InvariantCulture);

                return $"{teeTime} {String.Format("{0:ddd d MMM yyyy}", parsedDate)}";
            }
            catch (Exception)
            {
                return dateValue;
            }
        }

        /// <summary>
        /// Joins the round and tee text as given, so round 2 with tee Blue gives Rnd2, Blue.
        /// </summary>
        private string FormatRoundDescription(string round, string teeInfo)
        {
            return $"Rnd{round}, {teeInfo}";
        }
    }
}
