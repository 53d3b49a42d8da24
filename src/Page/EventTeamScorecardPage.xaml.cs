/*
 * Shows one four-ball team's scorecard for an event round, with header details, front-nine and
 * back-nine hole tables with yards, par and gross totals, team fairway, GIR and putt stats, and an
 * attest panel. The constructor picks a team golfer and draws the page through Refresh, which also
 * sets up the attest panel through UpdateAttest. Pull-to-refresh runs ExecuteRefreshCommand, which
 * fetches the team's rounds again and redraws the one with the same EventRoundId. Attesting runs
 * through OnAttest, which checks CanAttest, asks the user to confirm, posts the attest, broadcasts
 * it on MessagingCenter and refreshes. The page also subscribes to that message, so it reacts to
 * attests sent by any EventTeamScorecardPage, including itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
    public partial class EventTeamScorecardPage : ContentPage
    {
        /// <summary>
        /// The team round being shown; Refresh and ExecuteRefreshCommand replace it.
        /// </summary>
        private EventTeamRoundScoring teamRoundScoring;
        /// <summary>
        /// Per-golfer scoring passed in at construction and only assigned there. It supplies the
        /// team members' scores, fairways, GIRs, putts, the round format and the scorecard-exchange
        /// flag.
        /// </summary>
        private EventGolferRoundScoring eventGolferRoundScoring;
        /// <summary>
        /// The team member whose Attest and Scores drive the attest panel, OnAttest and CanAttest.
        /// </summary>
        private EventGolferRoundScoringGolfer golfer;
        private bool isBusy;
        /// <summary>
        /// Created lazily by RefreshCommand, so the same Command instance is returned on every
        /// read.
        /// </summary>
        private ICommand refreshCommand;

        public EventTeamScorecardPage(EventGolferRoundScoring eventGolferRoundScoring, EventTeamRoundScoring teamRoundScoring)
        {
            this.eventGolferRoundScoring = eventGolferRoundScoring;
            this.teamRoundScoring = teamRoundScoring;

            // FourBallTeamId is converted to an int before it is compared with TeamId, so the
            // first member of the team is chosen; FirstOrDefault gives null when nobody matches.
            this.golfer = this.eventGolferRoundScoring.Golfers.FirstOrDefault((g) => Convert.ToInt32(g.FourBallTeamId) == this.teamRoundScoring.Team.TeamId);

            InitializeComponent();

            // Must come after InitializeComponent, which creates refreshview; it lets the refresh
            // control bind to RefreshCommand and IsRefreshBusy.
            refreshview.BindingContext = this;

            // golfer and eventGolferRoundScoring are assigned above because Refresh reads them for
            // the stats and the attest panel.
            Refresh(teamRoundScoring);

            // OnAttest sends this message from every EventTeamScorecardPage, so this subscription
            // also receives the message this page sends itself.
            MessagingCenter.Subscribe<EventTeamScorecardPage, EventScorecardPageAttestMessage>(this, EventScorecardPageAttestMessage.MessageId, (s, e) =>
            {
                // OnAttest sends the message even when the server returned no attest, so a null
                // Attest leaves the panel and golfer.Attest unchanged.
                if (e.Attest != null)
                {
                    golfer.Attest  = e.Attest;
                    UpdateAttest(e.HolesScoredBy,  e.Attest);
                }
            });
        }

        public bool IsRefreshBusy
        {
            get { return isBusy; }
            set { isBusy = value; }
        }

        /// <summary>
        /// The refresh control runs this with the default showPopup of true, so a wait popup
        /// appears during a pull-to-refresh.
        /// </summary>
        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        /// <summary>
        /// OnAttest passes showPopup false because it has already pushed its own WaitPage and pops
        /// it afterwards; this keeps the pushes and pops paired.
        /// </summary>
        private async Task ExecuteRefreshCommand(bool showPopup = true)
        {
            base.IsBusy = true;

            if (showPopup)
            {
                await Navigation.PushPopupAsync(new WaitPage("Fetching event scorecards"));
            }

            // Fetches every round for the team. Only rounds with the current EventRoundId are
            // drawn, and if several match, the last one drawn wins. A null result or no match
            // leaves the page as it was.
            var teams = await API.WebService.GetEventTeamScoring(this.teamRoundScoring.Team.TeamId);

            if (teams != null)
            {
                foreach(EventTeamRoundScoring team in teams)
                {
                    if (team.EventRoundId == teamRoundScoring.EventRoundId)
                    {
                        this.teamRoundScoring = team;
                        this.Refresh(team);
                    }
                }
            }


            if (showPopup)
            {
                await Navigation.PopPopupAsync();
            }

            base.IsBusy = false;
            // Runs whether or not anything was drawn, so the pull-to-refresh spinner always stops.
            refreshview.IsRefreshing = false;
        }

        /// <summary>
        /// Redraws the whole page from the given team round and from the team members in
        /// eventGolferRoundScoring; it can be called repeatedly.
        /// </summary>
        public void Refresh(EventTeamRoundScoring teamRoundScoring)
        {
            // Set the view model that contains the event scorecard information
            this.teamRoundScoring = teamRoundScoring;

            // Populate the header fields
            lblEventName.Text = lblEventName2.Text = teamRoundScoring.Event.Name;
            lblEventDate.Text = lblEventDate2.Text = FormatEventDate(teamRoundScoring.Event);
            lblEventClub.Text = teamRoundScoring.Event.Club;
            lblEventCourse.Text = lblEventCourse2.Text = teamRoundScoring.Event.Course;

            // When the club differs from the course, the header that includes the club line is
            // shown. The hidden header gets a height of zero so it takes no space.
            if (!lblEventClub.Text.Equals(lblEventCourse.Text))
            {
                headerWithClub.IsVisible = true;
                headerWithoutClub.IsVisible = false;
                headerWithoutClub.HeightRequest = 0;
            }
            else
            {
                headerWithoutClub.IsVisible = true;
                headerWithClub.IsVisible = false;
                headerWithClub.HeightRequest = 0;
            }

            // Both image views share one source and are hidden together when the team has no
            // image.
            imgGolfer.Source = imgGolfer2.Source = teamRoundScoring.Team.TeamImage;

            if (string.IsNullOrEmpty(teamRoundScoring.Team.TeamImage))
            {
                imgGolfer.IsVisible = false;
                imgGolfer2.IsVisible = false;
            }
            lblGolferName.Text = lblGolferName2.Text = teamRoundScoring.Team.Name;
            // For example, Round 2 with Full "X", Front "Y" and an empty Back gives "Rnd2, X,
            // F:Y".
            lblEventRound.Text = lblEventRound2.Text = FormatRoundDescription(teamRoundScoring.Team, teamRoundScoring.Rating);

            lblInScoreHeader.Text = "Gross";
            lblOutScoreHeader.Text = "Gross";

            // Break the hole info into two lists
            List<EventTeamRoundScoringHole> holesOut = this.teamRoundScoring.Holes.Where(p => p.HoleId >= 1 && p.HoleId <= 9).OrderBy(p => p.HoleId).ToList();
            // Holes 1–9 become the out table and holes 10–18 the in table, each sorted by HoleId;
            // a HoleId outside 1–18 appears in neither table.
            List<EventTeamRoundScoringHole> holesIn = this.teamRoundScoring.Holes.Where(p => p.HoleId >= 10 && p.HoleId <= 18).OrderBy(p => p.HoleId).ToList();

            // Populate the summary info for each section
            int yardsOut = holesOut.Sum(p => Convert.ToInt32(p.Yards));
            int parOut = holesOut.Sum(p => Convert.ToInt32(p.Par));
            int scoreOut = holesOut.Sum(p => Convert.ToInt32(p.Score));

            // Totals are the out sum plus the in sum, so they cover only holes 1–18.
            int yardsIn = holesIn.Sum(p => Convert.ToInt32(p.Yards));
            int parIn = holesIn.Sum(p => Convert.ToInt32(p.Par));
            int scoreIn = holesIn.Sum(p => Convert.ToInt32(p.Score));

            lblOutYards.Text = Convert.ToString(yardsOut);
            lblOutPar.Text = Convert.ToString(parOut);
            lblOutGross.Text = Convert.ToString(scoreOut);

            lblInYards.Text = Convert.ToString(yardsIn);
            lblInPar.Text = Convert.ToString(parIn);
            lblInGross.Text = Convert.ToString(scoreIn);

            lblTotalYards.Text = Convert.ToString(yardsOut + yardsIn);
            lblTotalPar.Text = Convert.ToString(parOut + parIn);
            lblTotalGross.Text = Convert.ToString(scoreOut + scoreIn);


            // Total Stats
            int holesPlayed = 0;

            // These counts are added once per team member and cover every hole in the table with
            // par above 3, played or not. For two golfers with 7 such holes out and 7 in, the
            // fairway denominator is 28.
            int parFourHolesPlayedOut = 0;
            int parFourHolesPlayedIn = 0;
            
            int parFourFairways = 0;
            int girHitCount = 0;
            int totalPutts = 0;
            int totalHolesWithPutts = 0;


            // The loop variable hides the golfer field only inside this loop; it uses the same
            // team match as the constructor.
            foreach(EventGolferRoundScoringGolfer golfer in eventGolferRoundScoring.Golfers.Where(p => Convert.ToInt32(p.FourBallTeamId) == teamRoundScoring.Team.TeamId).ToList())
            {
                // A hole counts as played for a golfer when the score converts to a non-zero
                // value; the summed count is the GIR denominator.
                holesPlayed += golfer.Scores.Count(p => Convert.ToInt32(p) != 0);

                parFourHolesPlayedOut += holesOut.Where(p => Convert.ToInt32(p.Par) > 3).Count();
                parFourHolesPlayedIn += holesIn.Where(p => Convert.ToInt32(p.Par) > 3).Count();

                // Each Fairways and GIRs entry is added as its integer value.
                parFourFairways += golfer.Fairways.Sum(p => Convert.ToInt32(p));
                girHitCount += golfer.GIRs.Sum(p => Convert.ToInt32(p));
                // Negative putt entries are left out of both the total and the hole count, while
                // zero still counts as a hole. Putts of 2, 1, -1 and 0 give a total of 3 over 3
                // holes, an average of 1.00.
                totalPutts += golfer.Putts.Sum(p => Convert.ToInt32(p) >= 0 ? Convert.ToInt32(p) : 0);
                totalHolesWithPutts += golfer.Putts.Sum(p => Convert.ToInt32(p) < 0 ? 0 : 1);
            }

            double percFairway = 0;
            if ((parFourHolesPlayedOut + parFourHolesPlayedIn) > 0)
            {
                percFairway = ((double)parFourFairways / (double)(parFourHolesPlayedOut + parFourHolesPlayedIn));
            }
            // The P0 format shows the ratio as a whole-number percentage, so 11 of 28 shows about
            // 39 percent; the zero check above keeps the percentage at 0 when there are no
            // par-4-or-longer holes.
            lblStatsFairway.Text = String.Format("FWY {0}/{1} ({2:P0})", parFourFairways, parFourHolesPlayedOut + parFourHolesPlayedIn, percFairway);


            double percGIR = 0;
            if (holesPlayed > 0)
            {
                percGIR = ((double)girHitCount / (double)holesPlayed);
            }
            lblStatsGIR.Text = String.Format("GIR {0}/{1} ({2:P0})", girHitCount, holesPlayed, percGIR);

            // With no non-negative putt entries there is no average, so the label shows only
            // "PUTTS".
            if (totalHolesWithPutts > 0)
            {
                double avgPutts = ((double)totalPutts / (double)totalHolesWithPutts);
                lblStatsPutts.Text = string.Format("PUTTS {0:0.00} ({1})", avgPutts, totalPutts);
            }
            else
            {
                lblStatsPutts.Text = string.Format("PUTTS");
            }

            

            // Make alternating rows different backgrounds
            for (int i = 0; i < holesOut.Count; i++)
            {
                // The row index restarts in each table, so hole 1 and hole 10 both start on an
                // even row.
                holesOut[i].IsOddRow = i % 2 != 0;
            }

            for (int i = 0; i < holesIn.Count; i++)
            {
                holesIn[i].IsOddRow = i % 2 != 0;
            }

            // Set the scorecard table
            lstScorecardOut.ItemsSource = holesOut;
            lstScorecardIn.ItemsSource = holesIn;

            // Outside the loop, golfer means the field again. The attest panel exists only for
            // events that exchange scorecards; otherwise it stays hidden.
            if (eventGolferRoundScoring.EventGolferRound.EventGolfer.Event.ExchangeScorecard)
            {
                UpdateAttest(golfer.ScoredBy, golfer.Attest);
            }
            else
            {
                attestContainer.IsVisible = false;
            }
        }        
        /// <summary>
        /// Turns RoundDate into TeeDate followed by a short day, day number, month and year. Any
        /// parse failure gives an empty string.
        /// </summary>
        private string FormatEventDate(EventTeamRoundEvent evt)
        {
            try
            {
                // Ordinal suffixes are stripped so the text fits "dddd, MMMM d, yyyy". "21st"
                // becomes "21" through the "1st" replacement, "11th" becomes "11" through "1th",
                // and "12th" becomes "12" through "2th".
                DateTime evtDate = DateTime.ParseExact(evt.RoundDate.Replace("1st", "1").Replace("2nd", "2").Replace("3rd", "3").Replace("4th", "4").Replace("5th", "5").Replace("6th", "6").Replace("7th", "7").Replace("8th", "8").Replace("9th", "9").Replace("0th", "0").Replace("1th", "1").Replace("2th", "2").Replace("3th", "3"), "dddd, MMMM d, yyyy", CultureInfo.InvariantCulture);
                // The inner format uses the current culture, so day and month names follow the
                // device language even though parsing used the invariant culture.
                return String.Format("{0} {1}", evt.TeeDate, String.Format("{0:ddd d MMM yyyy}", evtDate));
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Rating parts that are null or empty are skipped. If all three are empty the result still
        /// ends with ", ", as in "Rnd3, ".
        /// </summary>
        private string FormatRoundDescription(EventTeamRoundTeam team, EventTeamRoundRating rating)
        {
            List<string> terms = new List<string>();
            if (!string.IsNullOrEmpty(rating.Full))
            {
                terms.Add(rating.Full);
            }
            if (!string.IsNullOrEmpty(rating.Front))
            {
                terms.Add(String.Format("F:{0}", rating.Front));
            }
            if (!string.IsNullOrEmpty(rating.Back))
            {
                terms.Add(String.Format("B:{0}", rating.Back));
            }

            string ratingTxt = String.Join(", ", terms);
            return String.Format("Rnd{0}, {1}", team.Round, ratingTxt);
        }


        /// <summary>
        /// Clears the selection in both tables so tapped rows do not stay highlighted; selecting a
        /// row does nothing else.
        /// </summary>
        void Scorecard_ItemSelected(object sender, EventArgs e)
        {
            lstScorecardOut.SelectedItem = null;
            lstScorecardIn.SelectedItem = null;
        }

        /// <summary>
        /// Payload sent after an attest. MessageId is the key that both Send and Subscribe use.
        /// </summary>
        public class EventScorecardPageAttestMessage
        {
            /// <summary>
            /// A static, settable field, so the sender and the subscriber read the same key.
            /// </summary>
            public static string MessageId = "EventScorecardPageAttestMessage";
            public List<EventGolferRoundScoredBy> HolesScoredBy { get; set; }
            public EventGolferRoundAttest Attest { get; set; }
        }

        /// <summary>
        /// Shows the attest panel, the last scorer and, when attested, who attested and when. Only
        /// the signed-in golfer, and only when they belong to this team, gets a tap handler.
        /// </summary>
        private void UpdateAttest(List<EventGolferRoundScoredBy> holesScoredBy, EventGolferRoundAttest attest)
        {
            // Team members are matched the same way as in Refresh, by FourBallTeamId converted to
            // an int, and their EventGolferIDs are collected.
            List<int> golferIds = eventGolferRoundScoring.Golfers.Where(p => Convert.ToInt32(p.FourBallTeamId) == teamRoundScoring.Team.TeamId).Select(p => Convert.ToInt32(p.EventGolferID)).ToList();
            if (User.Current.CurrentEventGolferId != null && golferIds.Contains(User.Current.CurrentEventGolferId.Value))
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    OnAttest(s, e);
                };

                // UpdateAttest runs on every Refresh and on every attest message; adding the
                // recognizer only when none exists keeps a tap from starting several attests.
                if (attestContainer.GestureRecognizers.Count == 0)
                {
                    attestContainer.GestureRecognizers.Add(tapGestureRecognizer);
                }
            }
            else
            {
                // Golfers outside the team see the panel with a blank button.
                attestBtn.Text = "";
            }
            attestContainer.IsVisible = true;

            // The scorer shown is the last entry with a non-zero ScorerId; with none, the name
            // label is hidden.
            var scorer = holesScoredBy.LastOrDefault(p => p.ScorerId != 0);
            if (scorer != null)
            {
                attestScorerName.Text = scorer.Name;
                attestScorerName.IsVisible = true;           
            }
            else
            {
                attestScorerName.IsVisible = false;
            }

            if (attest.IsAttested)
            {
                this.attestBtn.Text = attest.AttestedBy;
                // AttestedAt is a count of seconds since the Unix epoch in UTC, converted to local
                // time before the date and time are shown.
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                TimeSpan time = TimeSpan.FromSeconds(attest.AttestedAt);
                DateTime attestTime = epoch.Add(time).ToLocalTime();

                this.attestDetailsDate.Text = attestTime.ToShortDateString();
                this.attestDetailsTime.Text = attestTime.ToShortTimeString();
                this.attestDetailsContainer.IsVisible = true;
            }
            else
            {
                this.attestDetailsContainer.IsVisible = false;
            }
        }

        /// <summary>
        /// Stops at once if the card is already attested or incomplete. After the user confirms, it
        /// pushes a WaitPage, posts the attest, updates the panel, broadcasts the result, refreshes
        /// without a second popup, pops the WaitPage, and only then shows the congratulation.
        /// </summary>
        private async Task OnAttest(object sender, EventArgs e)
        {
            if (golfer.Attest.IsAttested)
            {
                return;
            }

            if (!CanAttest())
            {
                await DisplayAlert("Incomplete Scorecard", "Scores for all holes must be entered before attesting. Please verify you have scores entered for all holes.", "OK");

                return;
            }
            bool result;
            // "bestball" only changes the wording to mention the partner; the flow that follows is
            // the same.
            if (eventGolferRoundScoring.Format == "bestball")
            {
                result = await DisplayAlert("Scorecard Attest", "Please review the hole-by-hole scores for you and your partner for accuracy.  If you agree with the scores press “Attest” to electronically sign your card.  If you do not agree with any score, please confer with your marker and make corrections.  If you need assistance, please go to the official scoring area.", "Attest", "Cancel");
            }
            else
            {
                result = await DisplayAlert("Scorecard Attest", "Please review your hole-by-hole scores for accuracy.  If you agree with the scores press “Attest” to electronically sign your card.  If you do not agree with any score, please confer with your marker and make corrections.  If you need assistance, please go to the official scoring area.", "Attest", "Cancel");
            }
            if (result)
            {
                await Navigation.PushPopupAsync(new WaitPage("Scorecard Attest"));

                // The attest is posted for the chosen golfer's EventRoundID; a null result leaves
                // the panel as it was.
                var attest = await WebService.UpdateEventGolferRoundAttest(Convert.ToInt32(golfer.EventRoundID));
                if (attest != null)
                {
                    attestBtn.Text = attest.AttestedBy;
                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    TimeSpan time = TimeSpan.FromSeconds(attest.AttestedAt);
                    DateTime attestTime = epoch.Add(time).ToLocalTime();

                    attestDetailsDate.Text = attestTime.ToShortDateString();
                    attestDetailsTime.Text = attestTime.ToShortTimeString();
                    attestDetailsContainer.IsVisible = true;
                }

                // Sent even when attest is null; subscribers skip null attests, and the check
                // below skips the congratulation.
                var message = new EventScorecardPageAttestMessage()
                {
                    HolesScoredBy = golfer.ScoredBy,
                    Attest = attest
                };
                MessagingCenter.Send(this, EventScorecardPageAttestMessage.MessageId, message);

                // Redraws through Refresh, which calls UpdateAttest again with golfer.Attest, and
                // leaves the WaitPage for the next line to pop.
                await ExecuteRefreshCommand(false);

                await Navigation.PopPopupAsync();
                // Without an attest from the server nothing was attested.
                if (attest == null)
                {
                    return;
                }
                if (eventGolferRoundScoring.Format == "bestball")
                {
                    await DisplayAlert("Congratulations!", "Your team’s scorecard has been attested.  You DO NOT need to report to scoring.  Thank you for playing.", "OK");
                }
                else
                {
                    await DisplayAlert("Congratulations!", "Your scorecard has been signed. Thank you for playing.", "OK");
                }

            }
        }

        /// <summary>
        /// A card is complete when every hole in at least one hole list has a non-zero integer
        /// score. An 18-hole round uses holes 1–18 in both lists, so all 18 are needed. Any other
        /// round passes if either holes 1–9 or holes 10–18 are all scored, so a nine-hole round on
        /// the back nine passes without front scores.
        /// </summary>
        public bool CanAttest()
        {
            string hole = eventGolferRoundScoring.EventGolferRound.Hole.ToString().Replace("\"", "");
            int startHole = Convert.ToInt32(new string(hole.Where(c => Char.IsDigit(c)).ToArray()));

            int currentHole = startHole;
            for (int i = 0; i < (eventGolferRoundScoring.EventGolferRound.NumberHoles - 1); i++)
            {
                currentHole += 1;
                if (currentHole > 18) currentHole = 1;
            }

            List<int> frontHoles = new List<int>();
            List<int> backHoles = new List<int>();

            if (eventGolferRoundScoring.EventGolferRound.NumberHoles == 18)
            {
                for (int h = 1; h <= 18; h++)
                {
                    frontHoles.Add(h);
                    backHoles.Add(h);
                }
            }
            else
            {
                for (int h = 1; h <= 9; h++)
                {
                    frontHoles.Add(h);
                }
                for (int h = 10; h <= 18; h++)
                {
                    backHoles.Add(h);
                }
            }

            List<List<int>> criteriaList = new List<List<int>>();
            criteriaList.Add(frontHoles);
            criteriaList.Add(backHoles);

            var reallyCanAttest = true;
            foreach (List<int> holeList in criteriaList)
            {
                // Reset for each list so that a failure on the front nine does not carry over to
                // the back-nine check.
                reallyCanAttest = true;

                // For a team format other than "strokeplay", with a FourBallTeamId that is not
                // empty and not "0", every team member must be complete; otherwise only this
                // golfer is checked.
                if (!String.IsNullOrEmpty(golfer.FourBallTeamId) && golfer.FourBallTeamId != "0" && eventGolferRoundScoring.Format != "strokeplay")
                {
                    // Members are matched here by string equality of FourBallTeamId, not by int
                    // conversion as elsewhere; this.golfer in the filter is the field, which the
                    // loop variable hides.
                    foreach (var golfer in eventGolferRoundScoring.Golfers.Where((g) => g.FourBallTeamId == this.golfer.FourBallTeamId).ToList())
                    {
                        foreach (int h in holeList)
                        {
                            // Hole h needs an entry at Scores[h - 1]. A missing entry, a
                            // non-numeric entry or a zero fails the list; only a zero stops the
                            // hole loop early, but the result is the same either way.
                            if (golfer.Scores.Count >= h)
                            {
                                string scoreVal = golfer.Scores[h - 1];

                                int score = 0;
                                if (int.TryParse(scoreVal, out score))
                                {
                                    if (score
                                     == 0)
                                    {
                                        reallyCanAttest = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    reallyCanAttest = false;
                                }
                            }
                            else
                            {
                                reallyCanAttest = false;
                            }
                        }
                        // One incomplete member fails the whole list, so the remaining members are
                        // not checked.
                        if (!reallyCanAttest)
                        {
                            break;
                        }
                    }
                } 
                else
                {
                    foreach (int h in holeList)
                    {
                        if (golfer.Scores.Count >= h)
                        {
                            string scoreVal = golfer.Scores[h - 1];

                            int score = 0;
                            if (int.TryParse(scoreVal, out score))
                            {
                                if (score == 0)
                                {
                                    reallyCanAttest = false;
                                    break;
                                }
                            }
                            else
                            {
                                reallyCanAttest = false;
                            }
                        }
                        else
                        {
                            reallyCanAttest = false;
                        }
                    }

                }

                // The first list that passes settles the result as true.
                if (reallyCanAttest)
                {
                    break;
                }
            }

            // When no list passes, this is the failure from the last list checked.
            return reallyCanAttest;
        }
    }
}
