/*
 * Picks a four-ball template for each scoring hole row. It checks, in order, for leaderboard data,
 * round pace and hole pace, and otherwise uses the plain four-ball cell; all seven templates are
 * assigned through the setters.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Selector
{
    public class EventScoreFourBallCellSelector : DataTemplateSelector
    {
        public DataTemplate FourBallCellTemplate { get; set; }
        public DataTemplate FourBallTeamCellTemplate { get; set; }
        public DataTemplate PaceHeaderTemplate { get; set; }
        public DataTemplate HolePaceTemplate { get; set; }
        public DataTemplate RoundPaceTemplate { get; set; }
        public DataTemplate HoleParPaceTemplate { get; set; }
        public DataTemplate HoleParPaceTimeTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var hole = (EventGolferRoundScoring.EventGolferRoundScoringGolferHole)item;

            // Leaderboard data is checked first, so a row that also carries pace data still gets
            // the team cell.
            if (hole.Leaderboard != null)
            {
                return FourBallTeamCellTemplate;
            }
            if (hole.RoundPace != null)
            {
                if (hole.RoundPace.IsHeader)
                {
                    return PaceHeaderTemplate;
                }
                // Non-header round-pace rows use the round template for totals and the hole
                // template otherwise.
                return hole.RoundPace.IsTotal ? RoundPaceTemplate : HolePaceTemplate;
            }
            if (hole.HolePace != null)
            {
                // Hole-pace rows with no pace time get the par-pace template; rows with a time get
                // the par-pace-time one.
                return hole.HolePaceTime == null ? HoleParPaceTemplate : HoleParPaceTimeTemplate;
            }
            return FourBallCellTemplate;
        }
    }
}
