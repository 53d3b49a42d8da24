/*
 * Checks an emailed verification code for a password reset. The button handler rejects codes that
 * are empty or not exactly six characters long. The request method then shows a wait popup, sends
 * the email and code to the web service, and passes the reply on. A successful reply opens the
 * new-password page with the same email and code. The back button is hidden, so Cancel is the only
 * way back, and it returns to the log-in page.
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
    public partial class LogInVerificationPage : ContentPage
    {
        CYDEVEX.Model.User user;
        string email;
        public LogInVerificationPage(string email)
        {
            InitializeComponent();

            user = new CYDEVEX.Model.User();
            this.email = email;

            NavigationPage.SetHasBackButton(this, false);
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
            if(response.Success == true)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Reads txtCode.Text again when the push runs, not the value checked earlier.
                    Navigation.PushAsync(new LogInVerificationPasswordPage(email, txtCode.Text));
                });
                return;
            }
            string message = "";
            // FailureReason 1 means an invalid code; every other value is reported as expired.
            if(response.FailureReason == 1)
            {
                message = "This does not appear to be a valid verfication code.";
            }
            else
            {
                message = "This verfication code has expired.";
            }
            DisplayAlert("Verification Issue", message, "OK");
        }
        async void VerificationCode_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Verifying Code"), true);
            CYDEVEX.Model.PasswordResetCodeResponse response = await CYDEVEX.API.WebService.PasswordResetCode(email, txtCode.Text);
            // On a flagged duplicate the method stops with the wait popup still shown and no
            // alert.
            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }
            await Navigation.PopPopupAsync(true);

            ProcessPasswordRequestResponse(response);
        }
        void RequestCode_Clicked(object sender, EventArgs e)
        {
            string code = txtCode.Text;
            if (string.IsNullOrEmpty(code) == true)
            {
                DisplayAlert("Verification Issue", "Verification code is required. Please enter the code and try again.", "OK");
                return;
            }
            else if (code.Length != 6)
            {
                DisplayAlert("Verification Issue", string.Format("{0} does not appear to be a valid verification code. Please enter a valid verification code and try again.", code), "OK");
                return;
            }
            
            // Called without await, so the async request runs on its own after this method
            // returns.
            this.VerificationCode_Requested(this, EventArgs.Empty);
        }
    }
}
