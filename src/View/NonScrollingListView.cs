/*
 * ListView subclass that adds no behaviour of its own; only the type differs.
 */
using Xamarin.Forms;

namespace CYDEVEX.View
{
    public class NonScrollingListView : ListView
    {
        public NonScrollingListView() : base()
        {

        }
    }
}
