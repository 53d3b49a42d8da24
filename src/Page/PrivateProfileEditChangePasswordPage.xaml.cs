/*
 * Lets a user set a new password after an earlier check. It validates the two entries locally,
 * then sends the new password through WebService.ChangePassword behind a wait popup. On success it
 * leaves the flow by removing the page beneath it and then popping itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using CYDEVEX.API;


namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateProfileEditChangePasswordPage : ContentPage
    {
        public PrivateProfileEditChangePasswordPage()
        {
            InitializeComponent();
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            string pass = password.Text;
            string passConfirm = passwordConfirm.Text;

            // Empty input is rejected first. After that, a null or empty confirmation with a
            // filled password fails the equality check below.
            if (String.IsNullOrEmpty(pass))
            {
                await DisplayAlert("Invalid Password", 
                                    "Password is required. Please enter your password and try again.", 
                                    "OK");
                return;
            }

            if (pass != passConfirm)
            {
                await DisplayAlert("Invalid Password", 
                                    "Passwords do not match. Please confirm your password and try again.", 
                                    "OK");
                return;
            }

            // Wait
            await Navigation.PushPopupAsync(new WaitPage("Changing Password"), true);

            // Update
            bool success = await WebService.ChangePassword(pass);

            // Done
            await Navigation.PopPopupAsync(true);

            if (!success)
            {
                await DisplayAlert("Error", "There was an error changing your password. Please try again.", "OK");
                return;
            }

            await DisplayAlert("Success", "Your password has been successfully changed.", "OK");

            // Removes the page just below this one so the pop returns two levels. With a stack of
            // [P, verify, change], index Count - 2 = 1 is the verify page, so the pop lands on P.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);

            await Navigation.PopAsync();
        }
    }
}
