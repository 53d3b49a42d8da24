/*
 * Shows an event statistics page laid out in its XAML, with a blank back-button title.
 */
using Xamarin.Forms;
using CYDEVEX.Model;
namespace CYDEVEX.Page {
    public partial class EventStatisticsPage : ContentPage {
        public EventStatisticsPage(Event event_) {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this,string.Empty);
        }
    }
}
