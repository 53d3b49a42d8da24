/*
 * Lists the contests for one hole in the current round and pushes EventHoleContestEntriesPage for
 * the contest the user taps.
 */
using CYDEVEX.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    public partial class EventHoleContestsPage : ContentPage
    {
        private List<HoleContest> holeContests = new List<HoleContest>();
        private EventGolferRoundScoring eventGolferRoundScoring;
        private int hole;

        public EventHoleContestsPage(EventGolferRoundScoring eventGolferRoundScoring, int hole)
        {
            InitializeComponent();

            this.eventGolferRoundScoring = eventGolferRoundScoring;
            this.hole = hole;

            this.Title = $"Contests for Hole {this.hole}";

            // EventRoundID is converted to int so it can be compared with each contest's RoundId.
            // A contest appears only when both its hole and its round match.
            int currentRoundId = Convert.ToInt32(this.eventGolferRoundScoring.EventRoundPairing.EventRound.EventRoundID);
            List<HoleContest> holeContests = this.eventGolferRoundScoring.HoleContests.Where(p => p.HoleId == hole && p.RoundId == currentRoundId).ToList();

            lstHoleContests.ItemsSource = holeContests;
        }

        private void HoleContests_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            HoleContest selectedContest = lstHoleContests.SelectedItem as HoleContest;
            if (selectedContest != null)
            {
                Xamarin.Forms.Page page = new EventHoleContestEntriesPage(this.eventGolferRoundScoring, this.hole, selectedContest);
                Navigation.PushAsync(page);

                // Clearing the selection lets the same contest be tapped again.
                lstHoleContests.SelectedItem = null;
            }
        }
    }
}
