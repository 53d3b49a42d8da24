/*
 * Row cell laid out in markup whose appearing handler shades the background on alternate calls,
 * counted by a flag kept per cell instance.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Cell
{
    public partial class LeaderboardBestBallCell : ViewCell
    {
        /// <summary>
        /// Starts false, so the first call skips shading and the second applies it.
        /// </summary>
        bool isRowEven;

        public LeaderboardBestBallCell()
        {
            InitializeComponent();
        }
        void RankingsCell_OnAppearing(object sender, EventArgs e)
        {
            if (isRowEven)
            {
                var vc = sender as ViewCell;
                if (vc.View != null)
                    vc.View.BackgroundColor = Color.FromHex("#E7E7E7");
            }
            isRowEven = !isRowEven;
        }
    }
}
