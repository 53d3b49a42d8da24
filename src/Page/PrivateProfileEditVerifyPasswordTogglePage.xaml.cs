/*
 * Turns two-factor authentication on or off. Two checkboxes are kept opposite by their change
 * handlers, and Save sends the choice through WebService.ToggleTwoFactor behind a wait popup. A
 * non-empty reply message is treated as failure, shown to the user, and the page stays open. An
 * empty reply counts as success, after which the page drops the two pages under it and pops back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.API;
using Rg.Plugins.Popup.Extensions;


namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivateProfileEditVerifyPasswordTogglePage : ContentPage
    {
       
        public PrivateProfileEditVerifyPasswordTogglePage()
        {
            InitializeComponent();

        }

      

        private async void Save_Clicked(object sender, EventArgs e)
        {
            // Only the enable box decides the request, so an unchecked enable box means the call
            // disables two-factor.
            bool useTwoFactor = enable.IsChecked;

            // Wait
            await Navigation.PushPopupAsync(new WaitPage(useTwoFactor ? "Enabling Two-Factor" : "Disabling Two-Factor"), true);

            // Send

            string message = await WebService.ToggleTwoFactor(useTwoFactor);

            // Done
            await Navigation.PopPopupAsync(true);

            if (!String.IsNullOrEmpty(message))
            {
                await DisplayAlert("Two-Factor", message, "OK");
                return;
            }

            if (useTwoFactor)
            {
                await DisplayAlert("Two-Factor", "Two-Factor Authentication has been enabled.  This will be required the next time you login.", "OK");
            }
            else
            {
                await DisplayAlert("Two-Factor", "Two-Factor Authentication has been disabled.", "OK");
            }

            // With a stack [.., X, A, B, this], the first removal takes B. The second then finds A
            // at Count - 2, and the pop lands on X.
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            await Navigation.PopAsync();
        }

        private void Enable_Tapped(object sender, EventArgs e)
        {
            enable.IsChecked = true;
            disable.IsChecked = false;
        }

        private void Disable_Tapped(object sender, EventArgs e)
        {
            disable.IsChecked = true;
            enable.IsChecked = false;
        }

        private void Enable_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Setting the other box to the opposite value keeps the pair exclusive. The other
            // box's handler then sets this box to the value it already has.
            if (enable.IsChecked)
            {
                disable.IsChecked = false;
            }
            else
            {
                disable.IsChecked = true;
            }
        }

        private void Disable_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (disable.IsChecked)
            {
                enable.IsChecked = false;
            }
            else
            {
                enable.IsChecked = true;
            }
        }
    }
}
