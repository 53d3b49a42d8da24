using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitPage: PopupPage
    {
        /// <summary>
        /// Blocking popup shown during web calls; callers must pop it themselves.
        /// </summary>
        public WaitPage(string detail)
        {
            InitializeComponent();
            txtDetail.Text = detail;
        }

        // ### Overrided methods which can prevent closing a popup page ###

        // Prevent from closing when the background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the background is tapped.
            return false;
        }

        // Prevent from closing when the hardware back button is pressed
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so it cannot dismiss the popup.
            return true;
        }
    }
}
