/*
 * Takes the new password after a reset code has been entered. It sends the email, code, password
 * and alreadyVerified flag to the web service behind a wait popup, and returns to the log-in page
 * when the service reports success. The button handler only checks that a password was entered,
 * and a failed reply shows an alert with the reason. Unlike the code page, the back button stays
 * visible with an empty title, and Cancel also returns to the log-in page.
 */
using System;

using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;

using Xamarin.Forms;
using Xamarin.Essentials;

namespace CYDEVEX.Page
{
    public partial class LogInVerificationPasswordPage : ContentPage
    {
        CYDEVEX.Model.User user;
        string email;
        string code;
        bool alreadyVerified;
        /// <summary>
        /// alreadyVerified defaults to false and is passed unchanged to the service call.
        /// </summary>
        public LogInVerificationPasswordPage(string email, string code, bool alreadyVerified = false)
        {
            InitializeComponent();

            user = new CYDEVEX.Model.User();
            this.email = email;
            this.code = code;
            this.alreadyVerified = alreadyVerified;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            ToolbarItems.Add(new ToolbarItem("Cancel", null, () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PopToDestination(typeof(LogInPage));
                });
            }));
        }

        private void ProcessPasswordRequestResponse(CYDEVEX.Model.PasswordResetCodeResponse response)
        {
            if (response.Success == true)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Pops every page above the log-in page, including the code page.
                    Navigation.PopToDestination(typeof(LogInPage));
                });
                return;
            }
            string message = "";
            // Uses the same mapping as the code page: 1 is an invalid code, and any other reason
            // is shown as expired.
            if (response.FailureReason == 1)
            {
                message = "This does not appear to be a valid verfication code.";
            }
            else
            {
                message = "This verfication code has expired.";
            }
            DisplayAlert("Verification Issue", message, "OK");
        }

        async void PasswordRequest_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Updating password"), true);
            CYDEVEX.Model.PasswordResetCodeResponse response = await CYDEVEX.API.WebService.PasswordResetCodePassword(email, code, txtPassword.Text, this.alreadyVerified);
            // Returns before the popup is popped when a duplicate is flagged.
            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }
            await Navigation.PopPopupAsync(true);

            ProcessPasswordRequestResponse(response);
        }
        void RequestPassword_Clicked(object sender, EventArgs e)
        {
            string password = txtPassword.Text;
            // Only empty or null passwords are rejected; no length or strength check runs here.
            if (string.IsNullOrEmpty(password) == true)
            {
                DisplayAlert("Verification Issue", "Password is required.  Please enter your new password and try again.", "OK");
                return;
            }
            user.Email = password;

            this.PasswordRequest_Requested(this, EventArgs.Empty);
        }
    }
}
