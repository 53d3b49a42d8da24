/*
 * Picker that exposes a Done event whose handlers return a Task. CancelPicker_OnDonePressed
 * removes focus and then raises that event, while HidePicker only removes focus.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CYDEVEX.View
{
    public class CancelPicker : Picker
    {
        public delegate Task DonePressedHandler();
        public event DonePressedHandler OnDonePressed;

        public CancelPicker()
        {
        }

        public void CancelPicker_OnDonePressed()
        {
            // If nothing has subscribed, this does nothing at all, and the picker does not even
            // lose focus.
            if (OnDonePressed != null)
            {
                Unfocus();
                OnDonePressed();
            }
        }

        public void HidePicker()
        {
            Unfocus();
        }
    }
}
