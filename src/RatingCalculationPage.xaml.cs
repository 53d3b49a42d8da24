using CYDEVEX;
using CYDEVEX.Page;
using Plugin.Media;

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
        /// Only the title is set; lblTitle from the XAML is given no text here.
        /// </summary>
        private void ConfigureView()
        {
            this.Title = "Information";

        }
    }
}
