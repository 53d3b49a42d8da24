/*
 * Confirmation page shown after an approval request is sent. It hides the navigation back button,
 * and Done sets the ticket reload flag and replaces the main page with a new one.
 */
using System;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class ApprovalThankYouPage : ContentPage
    {
        public ApprovalThankYouPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasBackButton(this, false);
        }

        private async void Done_Clicked(object sender, System.EventArgs e)
        {
            // Return to the main page and force a reload of tickets
            App.CurrentApp.ReloadTickets = true;
            Application.Current.MainPage = new MainPage();
        }
    }
}
