/*
 * Signs a user in from an email and password form and, on success, runs a chain of requests before
 * replacing the app's main page. Login_Clicked validates the fields and Login_Requested calls the
 * login service. ProcessLoginResponse then starts GetUserType_Requested, which refreshes the
 * phone-verified flag and hands on to ListUserTickets_Requested, which opens a sign-up user type
 * page or MainPage. When the account requires two-factor, the login response waits in
 * savedLoginResponse while a modal verification page runs, and OnAppearing resumes the chain from
 * User.Current's flags. Each request step checks App.CurrentApp.DuplicateFound and stops the chain
 * there, closing its wait popup.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Essentials;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.Extensions;

namespace CYDEVEX.Page
{
    public partial class LogInPage : ContentPage
    {
        /// <summary>
        /// Holds the entered credentials; Login_Clicked fills it and Login_Requested sends it.
        /// </summary>
        User user;
        bool needsUserType;
        /// <summary>
        /// Login response kept while two-factor verification is pending; OnAppearing processes it
        /// once verification passes.
        /// </summary>
        WebResponse savedLoginResponse;

        public LogInPage()
        {
            InitializeComponent();

            this.Localization();

            user = new User();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, false);

            // Resets the stored phone verification counter to 0 each time this page is built.
            Preferences.Set("phoneVerifyCount", 0);

            statusBar.HeightRequest = 0D;

            // The logo width follows the page width, so it is recomputed on every size change.
            this.SizeChanged += (sender, e) =>
            {
                SizeLogo();
            };
        }

        protected override void OnAppearing()
        {
            // ShowAlertOnAppeared
            if (!string.IsNullOrEmpty(App.CurrentApp.DuplicateSessionMessage))
            {
                // The message is shown once, then it and DuplicateFound are both cleared, so later
                // requests on this page are no longer stopped by the checks that follow each call.
                DisplayAlert("Security Alert", App.CurrentApp.DuplicateSessionMessage, "OK");
                App.CurrentApp.DuplicateSessionMessage = null;
                App.CurrentApp.DuplicateFound = false;
            }

            if (User.Current != null)
            {
                // Backtrack
                if (User.Current.PhoneVerified)
                {
                    txtEmail.Text = User.Current.Email;
                }

                // A failed two-factor attempt discards the signed-in user and clears both fields,
                // so the user starts over.
                if (User.Current.RequiresTwoFactor && User.Current.TwoFactorFailed)
                {
                    txtEmail.Text = txtPass.Text = "";
                    User.Current = null;
                }
                else
                {
                    if (User.Current.RequiresTwoFactor && User.Current.TwoFactorPassed)
                    {
                        // Credentials are stored only after two-factor passes, then the deferred
                        // login response is processed, once.
                        User.Current.TwoFactorPassed = false;
                        WebService.LoginToStorage(User.Current, User.Current.TempToken, User.Current.SID);
                        ProcessLoginResponse(savedLoginResponse);
                    }
                }
            }
        }

        void ProcessGetUserTypeResponse(UserType response)
        {
            if (response != null)
            {
                // needsUserType stays true only if the login response lacked a user type, the user
                // is not an admin and the theme uses extended registration; an admin therefore
                // never gets the sign-up user type page.
                needsUserType &= !response.IsAdmin && App.CurrentApp.Theme.UseExtendedRegistration;

                // An existing user type is kept; the response only fills a missing one.
                if (User.Current != null && User.Current.UserType == null)
                {
                    User.Current.UserType = response;
                }

                ListUserTickets_Requested(this, EventArgs.Empty);
            }
            else
            {
                // With a null response the chain stops here after the alert.
                DisplayAlert("Login Issue", "Unable to fetch permissions after login.", "Try Again");
            }
        }

        async void GetUserType_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching permissions"), true);

            UserType response = await WebService.GetUserType(App.CurrentApp.Theme.League);

            // A duplicate session closes the wait popup and stops the chain.
            if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }

            // Update the phone
            var phoneVerificationResponse = await WebService.CheckPhoneVerification(App.CurrentApp.Theme.League.LongName, true, false, "", "", "", false, false);

            User.Current.PhoneVerifiedChecked = true;

            // A null verification response counts as unverified.
            if (phoneVerificationResponse != null && phoneVerificationResponse.PhoneVerified)
            {
                User.Current.PhoneVerified = true;
            }
            else
            {
                User.Current.PhoneVerified = false;
            }

            // The wait popup is closed before processing so the next step can push its own.
            await Navigation.PopPopupAsync(true);

            ProcessGetUserTypeResponse(response);
        }

        void ProcessListUserTicketsResponse(IEnumerable<UserTicket> response)
        {
            if (response != null)
            {
                if (needsUserType)
                {
                    // Either page replaces the app's main page, so the login page is left behind.
                    App.Current.MainPage = new SignUpUserType().AsNavigationPage();
                }
                else
                {
                    App.Current.MainPage = new MainPage();
                }
            }
            else
            {
                DisplayAlert("Login Issue", "Unable to fetch purchased tickets after login.", "Try Again");
            }
        }

        async void ListUserTickets_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching purchased tickets"), true);

            var response = await WebService.ListUserTickets();

            if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }

            await Navigation.PopPopupAsync(true);

            ProcessListUserTicketsResponse(response);
        }

        void ProcessLoginResponse(WebResponse response)
        {
            if (response.Success)
            {
                // True when the JSON has no user_type key or its value is 0; for example, a
                // user_type of 2 leaves it false.
                needsUserType = !response.Json.ContainsKey("user_type") || (int)response.Json["user_type"] == 0;
                GetUserType_Requested(this, EventArgs.Empty);
            }
            else
            {
                switch (response.FailureReason)
                {
                    case WebResponse.WebResponseFailureReason.Default:
                        DisplayAlert("Login Issue", response.FailureDescription, "Try Again");
                        break;

                    case WebResponse.WebResponseFailureReason.Forgot:
                        // Forgot shows two buttons, and task.Result is true for Send Email.
                        // ContinueWith may run off the UI thread, so the help page push is sent
                        // back with BeginInvokeOnMainThread.
                        DisplayAlert(
                            string.Format("Forgotten password for {0}", user.Email),
                            response.FailureDescription,
                            "Send Email", "Try Again"
                        ).ContinueWith((task) =>
                        {
                            if (task.Result)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Navigation.PushAsync(new LogInHelpPage(), true);
                                });
                            }
                        });
                        break;
                }
            }
        }

        async void Login_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Logging in"), true);

            WebResponse response = await WebService.Login(user);

            if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }

            // Stored before branching so OnAppearing can process it after a two-factor pass.
            savedLoginResponse = response;

            // Two-factor applies only to a successful login whose current user requires it. The
            // code is requested before the wait popup closes, the verification page is then shown
            // modally, and OnAppearing takes over when the user comes back to this page.
            if (response.Success && User.Current != null && User.Current.RequiresTwoFactor)
            {
                // Get the code
                await WebService.CheckPhoneVerification(App.CurrentApp.Theme.League.LongName, false, true, "", User.Current.Phone, "", false, false);

                // Pop wait page
                await Navigation.PopPopupAsync(true);

                // Show twofactor
                var verificationPage = new VerificationPage(VerificationPage.VerificationType.Sms, false,
                                                            Phone.FormatDisplay(User.Current.Phone),
                                                            Phone.FormatValue(User.Current.Phone),
                                                            false, false, true, false, false).AsNavigationPage();

                await Navigation.PushModalAsync(verificationPage);
            }
            else
            {
                await Navigation.PopPopupAsync(true);
                ProcessLoginResponse(response);
            }
        }

        void Login_Clicked(object sender, EventArgs e)
        {
            var email = txtEmail.Text;
            var pass = txtPass.Text;

            // Checks run in order and stop at the first problem: missing email, malformed email,
            // then missing password. Only after all three pass are the credentials copied into
            // user.
            if (string.IsNullOrEmpty(email))
            {
                DisplayAlert("Login Issue", "Email is required. Please enter an email and try again.", "OK");
            }
            else if (!email.IsEmailAddress())
            {
                DisplayAlert("Login Issue", string.Format("{0} does not appear to be a valid email addresss. Please enter a valid email address and try again.", email), "OK");
            }
            else if (string.IsNullOrEmpty(pass))
            {
                DisplayAlert("Login Issue", "Password is required. Please enter a password and try again.", "OK");
            }
            else
            {
                user.Email = email;
                user.Password = pass;

                Login_Requested(this, EventArgs.Empty);
            }
        }

        void Help_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInHelpPage(), true);
        }

        void SignUp_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SignUpLogInPage(), true);
        }

        void Localization()
        {
            txtEmail.Placeholder = CYDEVEX.Localization.AppResources.LoginPage_TextFieldEmailPlaceholder;
            txtPass.Placeholder = CYDEVEX.Localization.AppResources.LoginPage_TextFieldPasswordPlaceholder;

            lblPowered.Text = CYDEVEX.Localization.AppResources.LoginPage_CopyPoweredByQuaraVex;
            lblForgotLogin.Text = CYDEVEX.Localization.AppResources.LoginPage_CopyForgotLoginDetails;
            lblGetHelp.Text = CYDEVEX.Localization.AppResources.LoginPage_CopyGetHelpSigningIn;
            // The account label is a format string filled with the league's short name.
            lblAccountValidOn.Text = String.Format(CYDEVEX.Localization.AppResources.LoginPage_CopyAccountValidOn, App.CurrentApp.Theme.League.ShortName);
            lblDontHaveAccount.Text = CYDEVEX.Localization.AppResources.LoginPage_CopyDontHaveAccount;
            lblSignUp.Text = CYDEVEX.Localization.AppResources.LoginPage_CopySignUp;
        }

        /// <summary>
        /// Sets the logo to 80% of the page width, e.g. 300 for a page 375 wide.
        /// </summary>
        void SizeLogo()
        {
            // Logo
            logo.WidthRequest = (this.Width) * 0.8;
        }
    }
}
