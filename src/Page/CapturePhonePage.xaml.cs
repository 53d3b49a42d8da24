/*
 * Collects a phone number and asks the web service to text a verification code to it. As the user
 * types, the Send button is enabled only when the text reduces to exactly ten digits. Tapping Send
 * checks the number again and asks the user to confirm. It then shows a wait popup while the
 * service is called and opens VerificationPage in SMS mode if the service reports the SMS was
 * sent.
 */
using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CapturePhonePage : ContentPage
    {
        public CapturePhonePage()
        {
            InitializeComponent();

            ToolbarItems.Add(new ToolbarItem("Cancel", "", () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The Cancel button closes this page, so the page is expected to be shown
                    // modally.
                    Navigation.PopModalAsync();
                });
            }));
        }

        private void PhoneNumber_Changed(object sender, EventArgs e)
        {
            // Formatting characters are stripped before validation, so "(012) 345-6789" becomes
            // "0123456789" (ten digits) and enables the button.
            string text = phone.Text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

            const string validDigits = "0123456789";
            // Any leftover character that is not a digit, such as a letter or a dot, keeps the
            // button disabled even if the length is ten.
            int invalidCharCount = text.Count(p => !validDigits.Contains(p));

            if (text.Length != 10 || invalidCharCount > 0)
            {
                btnSendCode.IsEnabled = false;
            }
            else
            {
                btnSendCode.IsEnabled = true;
            }
        }

        private async void SendCode_Clicked(object sender, EventArgs e)
        {
            string text = phone.Text;
            // The same check runs again at send time instead of trusting the button's enabled
            // state alone.
            text = text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "");

            const string validDigits = "0123456789";
            int invalidCharCount = text.Count(p => !validDigits.Contains(p));

            if (text.Length != 10 || invalidCharCount > 0)
            {
                await DisplayAlert("Number Issue", "Please enter a valid 10 digit phone number and try again.", "OK");
            }
            else
            {
                // This two-button alert returns true only when "Send via SMS" is chosen.
                bool response = await DisplayAlert("", "We will send a verification code to " + phone.Text, "Send via SMS", "Cancel");
                if (response)
                {
                    await Navigation.PushPopupAsync(new WaitPage("Sending Verification Code"), true);
                    // The service gets the digits-only number, while the confirmation text above
                    // shows what the user typed.
                    PhoneVerification phoneVerification = await WebService.CheckPhoneVerification(App.CurrentApp.Theme.League.LongName, false, true, "", text, "", false, false);
                    await Navigation.PopPopupAsync(true);

                    if (phoneVerification.SmsSent)
                    {                        
                        // The page gets the formatted number for its instructions and the raw
                        // digits for later service calls; the final true is the setAsVerified
                        // flag.
                        await Navigation.PushAsync(new VerificationPage(VerificationPage.VerificationType.Sms, false, phone.Text, text, false, false, false, false, true));
                    }
                    else
                    {
                        await DisplayAlert("SMS Issue", "There was an error sending your verification code.  Please try again shortly.", "OK");
                    }
                }
            }
        }
    }
}
