/*
 * Picker subclass that adds no behaviour beyond being a distinct type.
 */
using Xamarin.Forms;

namespace CYDEVEX.View
{
    public class ScorePicker : Picker
    {
        public ScorePicker() : base()
        {

        }
    }
}
