using System;
using Xamarin.Forms;
using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;

namespace CYDEVEX.Page
{
    public partial class ApprovalRequestPage : ContentPage
    {
        Event event_ = null;

        /// <summary>
        /// The event passed here is null, so the other constructor shows no event name.
        /// </summary>
        public ApprovalRequestPage() : this(null)
        {

        }

        public ApprovalRequestPage(Event event_)
        {
            InitializeComponent();

            this.event_ = event_;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // event_ is null when the page is made without an event; the name is then left out.
            lblWelcome.Text = string.Format("You can request approval to become a scorer for the {0} event.", this.event_?.Name);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void Approval_Selected(object sender, System.EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Sending Request"));

            // The result of the request is not checked; the thank-you page follows either way.
            await WebService.ApprovalScorer(User.Current.Email, event_.EventID);

            await Navigation.PopPopupAsync();

            Navigation.PushAsync(new ApprovalThankYouPage());
        }

        private void Skip_Clicked(object sender, System.EventArgs e)
        {
            // If MainPage is already the root, this page is closed as a modal; otherwise a new
            // MainPage becomes the root.
            if (Application.Current.MainPage is MainPage)
            {
                Navigation.PopModalAsync();
            }
            else
            {
                Application.Current.MainPage = new MainPage();
            }
        }
    }
}
