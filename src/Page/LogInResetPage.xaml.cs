/*
 * Lets a user set a new password and then finishes logging them in. UpdatePassword_Clicked checks
 * the entry and stores the text on the user. PasswordReset_Requested sends the reset request, and
 * on success ListUserTickets_Requested loads the user's tickets. Each web call is shown behind a
 * wait popup, and its result is handled by a matching Process method.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using CYDEVEX.API;
using CYDEVEX.Extensions;
using CYDEVEX.Model;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInResetPage : ContentPage
    {
        /// <summary>
        /// The user passed in by the caller; the new password is written onto this object before it
        /// is sent.
        /// </summary>
        private User user;

        public LogInResetPage(User user)
        {
            InitializeComponent();
            this.user = user;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        private void ProcessListUserTicketsResponse(IEnumerable<UserTicket> response)
        {
            if (response != null)
            {
                // Replacing MainPage drops the whole navigation stack, so the user cannot go back
                // to the reset or login pages.
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                DisplayAlert("Login Help Issue", "Unable to fetch purchased tickets after password reset.", "Try Again");
            }
        }

        private async void ListUserTickets_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching purchased tickets"), true);
            IEnumerable<UserTicket> response = await WebService.ListUserTickets();
            // When the app has flagged a duplicate, the handler stops here and the ticket result
            // is never processed.
            if (App.CurrentApp.DuplicateFound) return;
            await Navigation.PopPopupAsync(true);

            ProcessListUserTicketsResponse(response);
        }

        private void ProcessPasswordResetResponse(WebResponse response)
        {
            if (response.Success)
            {
                // The handler is called directly, so the ticket fetch starts only after a reset
                // the service reports as successful.
                ListUserTickets_Requested(this, EventArgs.Empty);
            }
            else
            {
                DisplayAlert("Login Help Issue", response.FailureDescription, "OK");
            }
        }

        private async void PasswordReset_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Resetting password"), true);
            WebResponse response = await WebService.PasswordReset(user);
            // When a duplicate is flagged, the reset response is dropped and neither the alert nor
            // the ticket fetch runs.
            if (App.CurrentApp.DuplicateFound) return;
            await Navigation.PopPopupAsync(true);

            ProcessPasswordResetResponse(response);
        }

        private void UpdatePassword_Clicked(object sender, EventArgs e)
        {
            string password = txtPassword.Text;

            // Both a null and an empty entry are rejected; nothing is sent to the service.
            if (string.IsNullOrEmpty(password))
            {
                DisplayAlert("Login Help Issue", "New password is required. Please enter a new password and try again.", "OK");
            }
            else
            {
                user.Password = password;

                PasswordReset_Requested(this, EventArgs.Empty);
            }
        }
    }
}
