/*
 * Pairs one leaderboard row with an observable collection of golfer hole scoring entries, both
 * held as settable properties.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;

using CYDEVEX.API;
using CYDEVEX.Model;

namespace CYDEVEX.Page
{
    public class EventScoreFourBallPageGrouping
    {
        public EventLeaderboardHtmlRow Leaderboard { get; set; }
        public ObservableCollection<EventGolferRoundScoring.EventGolferRoundScoringGolferHole> Items { get; set; }
    }
}
