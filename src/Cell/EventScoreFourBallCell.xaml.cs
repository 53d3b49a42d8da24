/*
 * List cell whose whole layout and bindings come from its loaded markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Cell
{
    public partial class EventScoreFourBallCell : ViewCell
    {
        public EventScoreFourBallCell()
        {
            InitializeComponent();
        }
    }
}
