/*
 * Lets a user ask for a password reset by email or by SMS, with two tap handlers toggling which
 * input container shows. Each click handler validates its input, stores it on the shared user
 * field and calls a request method. That method shows a wait popup, awaits the web service and
 * passes the response to a matching Process method. On success the Process method shows an alert
 * and, only after the alert closes, replaces this page with the next verification page. On failure
 * it shows the response's failure text.
 */
using System;
using CYDEVEX.Extensions;
using CYDEVEX.Images;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page
{
    public partial class LogInHelpPage : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Created once and reused for every request. Each mode sets only its own field, so a value
        /// entered in the other mode stays on the object.
        /// </summary>
        private Model.User user;

        public LogInHelpPage()
        {
            InitializeComponent();
            user = new Model.User();
            Help.Source = ImageManager.Instance.CreateImageSource("login_help.png", 200, 200, false);
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        private void ProcessPasswordRequestResponse(CYDEVEX.API.WebResponse response)
        {
            if (response.Success)
            {
                // The continuation runs once the alert is dismissed and may not be on the UI
                // thread, so navigation is sent back through BeginInvokeOnMainThread.
                DisplayAlert("Password Reset", "Your password reset request has been received. Check your email address for instructions to complete your request.", "OK").ContinueWith((task) =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        // Neither call is awaited; the pop is issued first so the next page
                        // replaces this one rather than stacking on it.
                        Navigation.PopAsync(false);
                        Navigation.PushAsync(new LogInVerificationPage(user.Email));
                    });
                });
            }
            else
            {
                DisplayAlert("Login Help Issue", response.FailureDescription, "OK");
            }
        }

        private void ProcessPasswordSmsRequestResponse(CYDEVEX.API.WebResponse response)
        {
            if (response.Success)
            {
                DisplayAlert("Password Reset", "Your password reset request has been received. Please enter your SMS verification code.", "OK").ContinueWith((task) =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        // user.Phone already holds a FormatValue result from the click handler and
                        // is formatted again here, once for display and once for the value.
                        VerificationPage page = new VerificationPage(VerificationPage.VerificationType.Sms, false, Model.Phone.FormatDisplay(user.Phone), Model.Phone.FormatValue(user.Phone), false, false, false, true, false);
                        Navigation.PopAsync(false);
                        Navigation.PushAsync(page);
                    });
                });
            }
            else
            {
                DisplayAlert("Login Help Issue", response.FailureDescription, "OK");
            }
        }

        private async void PasswordRequest_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Requesting password reset"), true);
            CYDEVEX.API.WebResponse response = await CYDEVEX.API.WebService.PasswordRequest(user);
            // When this flag is set, the method returns with the wait popup still open and the
            // response dropped.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }
            await Navigation.PopPopupAsync(true);
            ProcessPasswordRequestResponse(response);
        }

        private async void PasswordSmsRequest_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Requesting password reset"), true);
            CYDEVEX.API.WebResponse response = await CYDEVEX.API.WebService.PasswordSmsRequest(user);
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }
            await Navigation.PopPopupAsync(true);
            ProcessPasswordSmsRequestResponse(response);
        }

        private void RequestPassword_Clicked(object sender, EventArgs e)
        {
            string email = txtEmail.Text;
            if (string.IsNullOrEmpty(email))
            {
                DisplayAlert("Login Help Issue", "Email is required. Please enter an email and try again.", "OK");
            }
            else if (!email.IsEmailAddress())
            {
                DisplayAlert("Login Help Issue", $"{email} does not appear to be a valid email address. Please enter a valid email address and try again.", "OK");
            }
            else
            {
                user.Email = email;
                // The async void request method is not awaited, so this handler returns at that
                // method's first await; the validation alerts above are not awaited either.
                PasswordRequest_Requested(this, EventArgs.Empty);
            }
        }

        private async void RequestPasswordSMS_Clicked(object sender, EventArgs e)
        {
            // Formatting comes first, so the empty test, IsValid and the error text all see the
            // formatted number rather than the raw input.
            string sms = CYDEVEX.Model.Phone.FormatValue(txtSms.Text);
            if (string.IsNullOrEmpty(sms))
            {
                await this.DisplayAlert("Login Help Issue", "Mobile phone number is required. Please enter your mobile phone number and try again.", "OK");
            }
            else if (!CYDEVEX.Model.Phone.IsValid(sms))
            {
                await this.DisplayAlert("Login Help Issue", $"{sms} does not appear to be a valid phone number. Please enter a valid phone number and try again.", "OK");
            }
            else
            {
                user.Phone = sms;
                PasswordSmsRequest_Requested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The two tap handlers keep exactly one of the email and SMS containers visible.
        /// </summary>
        private void ResetByEmail_Tapped(object sender, EventArgs e)
        {
            containerSms.IsVisible = false;
            containerEmail.IsVisible = true;
        }

        private void ResetBySms_Tapped(object sender, EventArgs e)
        {
            containerSms.IsVisible = true;
            containerEmail.IsVisible = false;
        }
    }
}
