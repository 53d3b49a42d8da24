/*
 * Makes the same cutline-or-regular choice as RankingCellSelector, but for RankingInfoItemV2 items
 * and the V2 cells.
 */
using CYDEVEX.Cell;
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Selector
{
    public class RankingV2CellSelector : DataTemplateSelector
    {
        private readonly DataTemplate rankingCellTemplate;
        private readonly DataTemplate rankingCutlineCellTemplate;

        public RankingV2CellSelector()
        {
            rankingCellTemplate = new DataTemplate(typeof(RankingV2Cell));
            rankingCutlineCellTemplate = new DataTemplate(typeof(RankingV2CutlineCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var ranking = item as RankingInfoItemV2;
            if (ranking == null)
            {
                // Any other item type, or null, yields a null template instead of throwing.
                return null;
            }
            return ranking.IsCutline ? rankingCutlineCellTemplate : rankingCellTemplate;
        }
    }
}
