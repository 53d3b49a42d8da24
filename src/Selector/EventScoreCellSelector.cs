/*
 * Picks a cell template for each scoring hole row. Header round-pace rows get the pace header,
 * hole-pace rows get a par-pace template that depends on whether a pace time exists, and all other
 * rows get the score cell.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Selector
{
    public class EventScoreCellSelector : DataTemplateSelector
    {
        public DataTemplate EventScoreCellTemplate { get; set; }
        public DataTemplate PaceHeaderTemplate { get; set; }
        public DataTemplate HoleParPaceTemplate { get; set; }
        public DataTemplate HoleParPaceTimeTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var hole = (EventGolferRoundScoring.EventGolferRoundScoringGolferHole)item;

            // A round pace that is not a header falls through to the hole-pace and plain-cell
            // checks; items must be EventGolferRoundScoringGolferHole or the cast throws.
            if (hole.RoundPace != null && hole.RoundPace.IsHeader)
            {
                return PaceHeaderTemplate;
            }
            if (hole.HolePace != null)
            {
                return hole.HolePaceTime == null ? HoleParPaceTemplate : HoleParPaceTimeTemplate;
            }
            return EventScoreCellTemplate;
        }
    }
}
