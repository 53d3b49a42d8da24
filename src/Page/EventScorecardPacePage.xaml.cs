/*
 * Shows a pace-of-play scorecard for one pairing: the event header, the holes split into front and
 * back nine, and the summed hole times, yardage and par. The constructor fills the page from the
 * scorecard it is given by calling Refresh. Pull-to-refresh runs RefreshCommand, which fetches a
 * new scorecard for the same pairing id and passes it to Refresh again. The scoreCard field holds
 * the card last shown, and the next fetch takes its pairing id from it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Skip)]

    public partial class EventScorecardPacePage : Xamarin.Forms.ContentPage

    {
        /// <summary>
        /// This property only reads and writes isBusy and raises no property-change notice when it
        /// is set.
        /// </summary>
        public bool IsRefreshBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
            }
        }

        public ICommand RefreshCommand
        {

            get
            {
                // The command is created on first read and then cached, so every read returns the
                // same instance; it runs with the wait popup shown.
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));

            }
        }

        /// <summary>
        /// When showPopup is true, a WaitPage is pushed before the fetch and popped after it, so it
        /// covers the whole network call.
        /// </summary>
        async Task ExecuteRefreshCommand(bool showPopup = true)
        {
            IsBusy = true;
            if (showPopup)
            {
                var popup = new WaitPage("Fetching scorecard");
                await Navigation.PushPopupAsync(popup);
            }


            EventPairingPaceScorecard scorecard = null;
            // The pairing id comes from the card already shown, so Refresh must have run once
            // before this; the constructor ensures that.
            scorecard = await WebService.GetEventPairingPaceScorecard(Convert.ToString(scoreCard.Pairing.PairingId));

            // A failed call gives no scorecard, or one without its event; the card then stays as
            // it was.
            if (scorecard != null && scorecard.Event != null)
                Refresh(scorecard);

            if (showPopup)
                await Navigation.PopPopupAsync(true);

            IsBusy = false;
            // This stops the pull-to-refresh spinner after the data is updated and any popup is
            // closed.
            refreshview.IsRefreshing = false;
        }



        EventGolferRoundScoring eventGolferRoundScoring;
        EventGolferRoundScoringGolfer golfer;
        EventPairingPaceScorecard scoreCard;
        bool isPairing;
        int? golferRoundId;
        int? pairingId;

        bool isBusy;
        ICommand refreshCommand;



        public EventScorecardPacePage(EventPairingPaceScorecard scoreCard)
        {
            InitializeComponent();
            Title = "Pace of Play Scorecard";
            // refreshview's bindings resolve against this page, where RefreshCommand and
            // IsRefreshBusy are defined.
            refreshview.BindingContext = this;

            // Refresh reads Event and Tee.Holes without null checks, so the card passed in must
            // have both.
            Refresh(scoreCard);

        }



        public void Refresh(EventPairingPaceScorecard scoreCard)
        {
            this.scoreCard = scoreCard;

            lblEventName.Text = lblEventName2.Text = this.scoreCard.Event.Name;
            lblEventDate.Text = lblEventDate2.Text = this.scoreCard.Event.Date;
            lblEventClub.Text = this.scoreCard.Event.Club;
            lblEventCourse.Text = lblEventCourse2.Text = this.scoreCard.Event.Course;
            lblEventTee.Text = lblEventTee2.Text = this.scoreCard.TeeInfo;
            lblEventRound.Text = lblEventRound2.Text = this.scoreCard.RoundInfo;

            lblPairingTitle.Text = this.scoreCard.PairingTitle;
            lblPairingGolfers.Text = this.scoreCard.PairingGolfers;

            // If the club and course names differ, the header that includes the club is shown;
            // otherwise the shorter header is used and the hidden one is collapsed to zero height.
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

            // Holes 1 to 9 form the out half and holes 10 and up form the in half, each sorted by
            // hole number.
            var outHoles = this.scoreCard.Tee.Holes.Where(p => p.Hole < 10).OrderBy(p => p.Hole).ToList();
            var inHoles = this.scoreCard.Tee.Holes.Where(p => p.Hole >= 10).OrderBy(p => p.Hole).ToList();

            lstScorecardOut.ItemsSource = outHoles;
            lstScorecardIn.ItemsSource = inHoles;


            TimeSpan timeOut = new TimeSpan();
            TimeSpan timeIn = new TimeSpan();
            TimeSpan timeTotal = new TimeSpan();


            foreach (var outHole in outHoles)
            {
                var time = outHole.Time;
                if (!String.IsNullOrEmpty(time))
                {
                    // TimeSpan would read "12:30" as 12 hours 30 minutes, so text with one colon
                    // gets an hour part added: "00:12:30" is 12 min 30 s. Text with no colon, such
                    // as "15", is parsed by TimeSpan as 15 days.
                    if (time.Count(p => p == ':') == 1)
                    {
                        time = "00:" + time;
                    }
                    // Any other shape of text, such as three colons or letters, is left out of the
                    // total.
                    if (TimeSpan.TryParse(time, out var t))
                        timeOut = timeOut.Add(t);
                }
            }


            // The back nine uses the same time parsing as the front nine.
            foreach (var inHole in inHoles)
            {
                var time = inHole.Time;
                if (!String.IsNullOrEmpty(time))
                {
                    if (time.Count(p => p == ':') == 1)
                    {
                        time = "00:" + time;
                    }
                    if (TimeSpan.TryParse(time, out var t))
                        timeIn = timeIn.Add(t);
                }
            }

            timeTotal = timeTotal.Add(timeIn).Add(timeOut);



            // A zero total leaves the label's earlier text in place. The hh\:mm format drops
            // seconds, so 12:30 plus 14:45 gives 27:15, which shows as "00:27".
            if (timeOut.TotalSeconds != 0)
                lblOutGross.Text = timeOut.ToString(@"hh\:mm");
            if (timeIn.TotalSeconds != 0)
                lblInGross.Text = timeIn.ToString(@"hh\:mm");
            if (timeTotal.TotalSeconds != 0)
                lblTotalGross.Text = timeTotal.ToString(@"hh\:mm");

            // Convert.ToInt32 turns null into 0, but text that is not a whole number throws.
            int outYard = outHoles.Sum(p => Convert.ToInt32(p.Yards));
            int outPar = outHoles.Sum(p => Convert.ToInt32(p.Par));

            int inYard = inHoles.Sum(p => Convert.ToInt32(p.Yards));
            int inPar = inHoles.Sum(p => Convert.ToInt32(p.Par));

            lblOutYards.Text = Convert.ToString(outYard);
            lblOutPar.Text = Convert.ToString(outPar);

            lblInYards.Text = Convert.ToString(inYard);
            lblInPar.Text = Convert.ToString(inPar);

            lblTotalYards.Text = Convert.ToString(outYard + inYard);
            lblTotalPar.Text = Convert.ToString(outPar + inPar);
        }

        void Scorecard_ItemSelected(object sender, EventArgs e)
        {
            // Clearing the selection keeps the rows display-only, so no tapped row stays
            // highlighted.
            lstScorecardOut.SelectedItem = null;
            lstScorecardIn.SelectedItem = null;
        }

        string FormatEventDate(string dateValue, string teeTime)
        {

            try
            {
                // Ordinal suffixes are removed so the day parses as a plain number: "21st" becomes
                // "21" and "13th" becomes "13" through the "3th" rule. If parsing fails, the catch
                // returns the input unchanged.
                var value = dateValue.Replace("1st", "1").Replace("2nd", "2").Replace("3rd", "3").Replace("4th", "4").Replace("5th", "5").Replace("6th", "6").Replace("7th", "7").Replace("8th", "8").Replace("9th", "9").Replace("0th", "0").Replace("1th", "1").Replace("2th", "2").Replace("3th", "3");
                var dt = DateTime.ParseExact(value, "dddd, MMMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture);

                // The result is the tee time followed by the date, such as "Sat" and "Jun" with
                // the day and year in "ddd d MMM yyyy" form.
                return string.Format("{0} {1}", teeTime, string.Format("{0:ddd d MMM yyyy}", dt));
            }
            catch (Exception)
            {
                return dateValue;
            }

        }

        string FormatRoundDescription(string round, string teeInfo)
        {
            // For round "2" and tee "White", this gives "Rnd2, White".
            return string.Format("Rnd{0}, {1}", round, teeInfo);
        }

    }
}
