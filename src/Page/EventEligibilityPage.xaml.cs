/*
 * Shows an event eligibility page laid out in its XAML; pages pushed on top of it get a blank
 * back-button title.
 */
using Xamarin.Forms;
using HtmlAgilityPack;
using CYDEVEX.Model;

namespace CYDEVEX.Page {
    public partial class EventEligibilityPage : ContentPage {

        public EventEligibilityPage(Event event_) {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this,string.Empty);
        }

    }
}
