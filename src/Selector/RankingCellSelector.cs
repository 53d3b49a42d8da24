/*
 * Picks the cutline or regular ranking cell for each Ranking item from IsCutline, using two
 * templates built once in the constructor.
 */
using CYDEVEX.Cell;
using Xamarin.Forms;

namespace CYDEVEX.Selector
{
    public class RankingCellSelector : DataTemplateSelector
    {
        private readonly DataTemplate rankingCellTemplate;
        private readonly DataTemplate rankingCutlineCellTemplate;

        public RankingCellSelector()
        {
            rankingCellTemplate = new DataTemplate(typeof(RankingCell));
            rankingCutlineCellTemplate = new DataTemplate(typeof(RankingCutlineCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var ranking = item as Ranking;
            if (ranking == null)
            {
                // Items that are not a Ranking, including null, get no template.
                return null;
            }
            return ranking.IsCutline ? rankingCutlineCellTemplate : rankingCellTemplate;
        }
    }
}
