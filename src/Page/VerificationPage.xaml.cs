/*
 * Verifies a four-character code sent by email or SMS, entered across four single boxes that move
 * focus forward as each one is filled. The constructor stores how the page was reached, and
 * OnAppearing shows the email or SMS container to match. When the joined boxes hold four
 * characters, the code goes to the web service. On a match, flags on User.Current are updated and
 * navigation branches on the stored flags. A wait popup is pushed and popped around every service
 * call.
 */
using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationPage : ContentPage
    {
        /// <summary>
        /// Selects which input container and which instructions OnAppearing sets up.
        /// </summary>
        public enum VerificationType
        {
            Email,
            Sms
        }

        private VerificationType verificationType;

        private bool continueRegistration;
        /// <summary>
        /// Shown to the user in the SMS instructions.
        /// </summary>
        private string formattedPhoneNumber = "";
        /// <summary>
        /// Digits-only number sent to the web service for both resending and checking.
        /// </summary>
        private string phoneNumber = "";
        /// <summary>
        /// These flags are set only in the constructor and decide the Cancel button, the automatic
        /// resend and where a successful SMS match navigates.
        /// </summary>
        private bool fromProfile;
        private bool enableTwoFactor;
        private bool fromLogin;
        private bool fromPasswordReset;
        private bool setAsVerified;

        public VerificationPage(VerificationType verificationType, bool continueRegistration = false, string formattedPhoneNumber = "", string phoneNumber = "", bool fromProfile = false, bool enableTwoFactor = false, bool fromLogin = false, bool fromPasswordReset = false, bool setAsVerified = false)
        {
            InitializeComponent();

            this.verificationType = verificationType;
            this.continueRegistration = continueRegistration;
            this.formattedPhoneNumber = formattedPhoneNumber;
            this.phoneNumber = phoneNumber;
            this.fromProfile = fromProfile;
            this.enableTwoFactor = enableTwoFactor;
            this.fromLogin = fromLogin;
            this.fromPasswordReset = fromPasswordReset;
            this.setAsVerified = setAsVerified;

            // A Cancel button is added only when the page was reached from login or password
            // reset.
            if (fromLogin || fromPasswordReset)
            {
                ToolbarItems.Add(new ToolbarItem("Cancel", "", () =>
                {
                    // Cancelling from login records two-factor failure on the current user before
                    // closing the modal; from password reset the page is just popped off the
                    // stack.
                    if (this.fromLogin)
                    {
                        User.Current.TwoFactorFailed = true;
                        User.Current.TwoFactorPassed = false;
                        Navigation.PopModalAsync();
                    }
                    else
                    {
                        Navigation.PopAsync();
                    }
                }));

                if (fromPasswordReset)
                {
                    // With the back button hidden, Cancel is the only toolbar way out of the reset
                    // flow.
                    NavigationPage.SetHasBackButton(this, false);
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, which is harmless because setup only sets text and
            // visibility.
            switch (verificationType)
            {
                case VerificationType.Email:
                    SetupEmailVerification();

                    break;
                case VerificationType.Sms:
                    SetupSmsVerification();

                    break;
            }

            if (fromProfile)
            {
                // From the profile, a code is requested automatically each time the page appears,
                // with no user tap.
                SmsVerifyResend_Clicked(this, EventArgs.Empty);
            }
        }

        private void SetupEmailVerification()
        {
            txtWelcome.Text = "Confirm Email Ownership";
            txtInstructions.Text = "Enter the code sent to " + User.Current.Email;

            emailContainer.IsVisible = true;
        }

        private void SetupSmsVerification()
        {
            txtWelcome.Text = "Enter Confirmation Code";
            txtInstructions.Text = "Enter the code sent to " + formattedPhoneNumber;

            phoneContainer.IsVisible = true;
        }
        // Email Verification
        private async void EmailVerifyResend_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Sending Email"), true);
            await WebService.SendUserEmailVerificationAppCreation(User.Current.Email);
            await Navigation.PopPopupAsync(true);

            // Clearing the boxes fires EmailCode_OnTextChanged, but the joined code is then
            // shorter than four, so no verification call is made.
            txtEmailError.Text = " ";
            code1.Text = code2.Text = code3.Text = code4.Text = "";
        }

        // Sms Verification
        private async void SmsVerifyResend_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Sending Verification Code"), true);
            await WebService.CheckPhoneVerification(App.CurrentApp.Theme.League.LongName, false, true, "", phoneNumber, "", fromPasswordReset, false);
            await Navigation.PopPopupAsync(true);

            txtSmsError.Text = " ";
            sms1.Text = sms2.Text = sms3.Text = sms4.Text = "";
        }

        private async void EmailCode_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a non-empty box moves focus forward, so deleting text does not jump ahead; the
            // last box drops focus instead.
            if (sender == code1 && code1.Text.Length > 0)
            {
                code2.Focus();
            }

            if (sender == code2 && code2.Text.Length > 0)
            {
                code3.Focus();
            }

            if (sender == code3 && code3.Text.Length > 0)
            {
                code4.Focus();
            }

            if (sender == code4 && code4.Text.Length > 0)
            {
                code4.Unfocus();
            }

            var code = code1.Text + code2.Text + code3.Text + code4.Text;
            // Spaces are removed so that a box holding only a space does not count: "1", "2", " ",
            // "4" join to "124", length 3, so nothing is sent. The length is checked on the joined
            // text, not per box.
            code = code.Replace(" ", "");

            if (code.Length == 4)
            {
                txtEmailError.Text = " ";

                await Navigation.PushPopupAsync(new WaitPage("Verifying Email"), true);
                EmailVerification verification = await WebService.SendUserEmailVerification(User.Current.Email, code);
                await Navigation.PopPopupAsync(true);

                // A null response and a non-matching code both show the same error, and the user
                // stays on the page.
                if (verification == null || !verification.EmailVerificationMatches)
                {
                    txtEmailError.Text = "That's not the right code!";
                    return;
                }

                User.Current.EmailVerified = true;

                // Both branches push the same page; one awaits the push directly, the other queues
                // it on the main thread without awaiting.
                if (App.CurrentApp.Theme.UseExtendedRegistration)
                {
                    await Navigation.PushAsync(new SignUpProfilePage(User.Current));
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new SignUpProfilePage(User.Current));
                    });
                }
            }
        }

        private async void SmsCode_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender == sms1 && sms1.Text.Length > 0)
            {
                sms2.Focus();
            }

            if (sender == sms2 && sms2.Text.Length > 0)
            {
                sms3.Focus();
            }

            if (sender == sms3 && sms3.Text.Length > 0)
            {
                sms4.Focus();
            }

            if (sender == sms4 && sms4.Text.Length > 0)
            {
                sms4.Unfocus();
            }

            var code = sms1.Text + sms2.Text + sms3.Text + sms4.Text;
            code = code.Replace(" ", "");

            if (code.Length == 4)
            {
                txtSmsError.Text = " ";

                await Navigation.PushPopupAsync(new WaitPage("Verifying SMS"), true);
                // Two-factor enabling is requested by passing "enable"; otherwise an empty string
                // is sent.
                PhoneVerification verification = await WebService.CheckPhoneVerification(App.CurrentApp.Theme.League.LongName, false, false, code, phoneNumber, enableTwoFactor ? "enable" : "", fromPasswordReset, setAsVerified);
                await Navigation.PopPopupAsync(true);

                if (verification == null || !verification.PhoneVerificationMatches)
                {
                    txtSmsError.Text = "That's not the right code!";
                    return;
                }

                // A blank user is created when none exists so the verified flags below have
                // somewhere to go.
                if (User.Current == null)
                {
                    User.Current = new User();
                }

                User.Current.PhoneVerified = true;
                User.Current.TwoFactorPassed = true;
                User.Current.TwoFactorFailed = false;

                // An email already on the user is kept; otherwise the one returned with the
                // verification is used, for example by the password reset page.
                if (User.Current.Email == null)
                {
                    User.Current.Email = verification.Email;
                }

                if (enableTwoFactor)
                {
                    await Navigation.PushAsync(new PrivateProfileEditVerifyPasswordTogglePage());
                }
                else
                {
                    if (fromProfile)
                    {
                        // The page just below this one is removed before popping, so two pages
                        // leave together: a stack [A, B, this] ends as [A].
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Navigation.PopAsync();
                    }
                    else if (fromPasswordReset)
                    {
                        // Go to new password page
                        await Navigation.PushAsync(new LogInVerificationPasswordPage(User.Current.Email, "", true));
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // In every other case the modal flow is closed on the main thread.
                            Navigation.PopModalAsync();
                        });
                    }
                }
            }
        }
    }
}
