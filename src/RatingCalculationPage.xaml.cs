using CYDEVEX;
using CYDEVEX.Page;
using Plugin.Media;
using CYDEVEX.Localization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CYDEVEX.Theme;

namespace CYDEVEX
{
    public partial class RatingCalculationPage : ContentPage
    {
        public RatingCalculationPage()
        {
            InitializeComponent();
            ConfigureView();
        }

        /// <summary>
        /// The title, and in lblTitle how the ratings are worked out.
        /// </summary>
        private void ConfigureView()
        {
            this.Title = "Information";
            lblTitle.Text = AppResources.RatingCalculationPage_CopyHowRatingsAreCalculated;

        }
    }
}
