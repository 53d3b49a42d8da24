/*
 * Checks the user's current password with WebService.ValidatePassword behind a wait popup. Only if
 * the password is accepted does it push the change-password page on top of this one.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.API;
using Rg.Plugins.Popup.Extensions;


namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateProfileEditVerifyPasswordPage : ContentPage
    {
        public PrivateProfileEditVerifyPasswordPage()
        {
            InitializeComponent();
        }

        private async void Continue_Clicked(object sender, EventArgs e)
        {
            string pass = password.Text;

            if (String.IsNullOrEmpty(pass))
            {
                await DisplayAlert("Invalid Password",
                                    "Password is required. Please enter your password and try again.",
                                    "OK");
                return;
            }

            // Wait
            await Navigation.PushPopupAsync(new WaitPage("Verifying Current Password"), true);

            // Verify
            bool success = await WebService.ValidatePassword(pass);

            // Done
            await Navigation.PopPopupAsync(true);

            // A false result keeps the user on this page so they can enter the password again.
            if (!success)
            {
                await DisplayAlert("Invalid Password", 
                                    "Password is not correct. Please enter your password and try again.", 
                                    "OK");
                return;
            }

            // This page stays on the stack. PrivateProfileEditChangePasswordPage removes it after
            // a successful change, so that page's final pop skips past it.
            await Navigation.PushAsync(new PrivateProfileEditChangePasswordPage());
        }
    }
}
