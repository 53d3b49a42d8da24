/*
 * Collects and checks a new user's profile details, then creates the account. Next_Clicked checks
 * each field in turn, copies the values onto the User passed in, and calls CreateUser_Requested.
 * That method sends the user to WebService.Create behind a wait popup. On success, the theme's
 * UseExtendedRegistration flag decides whether the user goes on to pick a user type or goes
 * straight to MainPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using CYDEVEX.API;
using CYDEVEX.Extensions;
using CYDEVEX.Model;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpProfilePage : ContentPage
    {
        private User user;
        /// <summary>
        /// Kept in the same order as the picker items, so the picker's SelectedIndex can be used
        /// directly as an index into this list.
        /// </summary>
        private IEnumerable<Gender> genders;

        public SignUpProfilePage(User user)
        {
            InitializeComponent();
            this.user = user;
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            genders = new List<Gender>
            {
                new Gender(Gender.Identifier.Male),
                new Gender(Gender.Identifier.Female)
            };
            // The items are cleared first so the picker holds only these two entries, in the same
            // order as genders.
            pkrGender.Items.Clear();
            foreach (Gender g in genders)
            {
                pkrGender.Items.Add(g.Description);
            }
        }

        private void ProcessCreateUserResponse(WebResponse response)
        {
            if (response.Success)
            {
                // The page swap is queued on the UI thread, because changing MainPage must happen
                // there.
                Device.BeginInvokeOnMainThread(() => {
                    if (App.CurrentApp.Theme.UseExtendedRegistration)
                    {
                        // If extended resgistration is active, then we forward users to 
                        // UserType page 
                        Application.Current.MainPage = new SignUpUserType().AsNavigationPage();
                    }
                    else
                    {
                        // Otherwise user simply becomes a High School Golfer with ticket purchasing privileges
                        User.Current.UserType = new UserType(UserType.Identifier.HighSchoolGolfer);
                        Device.BeginInvokeOnMainThread(() => {
                            Application.Current.MainPage = new MainPage();
                        });
                    }
                });
            }
            else
            {
                // The service's own failure text is shown, and the user stays on this page to edit
                // the fields and try again.
                DisplayAlert("Signup Issue", response.FailureDescription, "OK");
            }
        }

        private async void CreateUser_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Creating login"), true);
            WebResponse response = await WebService.Create(user);
            // When a duplicate is flagged, the create response is ignored and the page does not
            // change.
            if (App.CurrentApp.DuplicateFound) return;
            await Navigation.PopPopupAsync(true);
            ProcessCreateUserResponse(response);
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, so the user sees one
        /// alert at a time and the service is called only when every field passes.
        /// </summary>
        private void Next_Clicked(object sender, EventArgs e)
        {
            string firstName = txtFirstName.Text;
            string lastName = txtLastName.Text;
            string phone = txtPhone.Text;
            // When nothing is picked, SelectedIndex is -1 and ElementAtOrDefault returns null,
            // which the gender check below reports.
            Gender g = genders.ElementAtOrDefault(pkrGender.SelectedIndex);

            if (string.IsNullOrEmpty(firstName))
            {
                DisplayAlert("Signup Issue", "First name is required. Please enter a first name and try again.", "OK");
            }
            else if (string.IsNullOrEmpty(lastName))
            {
                DisplayAlert("Signup Issue", "Last name is required. Please enter a last name and try again.", "OK");
            }
            else if (string.IsNullOrEmpty(phone))
            {
                DisplayAlert("Signup Issue", "Mobile phone is required. Please enter a mobile phone and try again.", "OK");
            }
            else if (!phone.IsPhoneNumber())
            {
                DisplayAlert("Signup Issue", $"{phone} does not appear to be a valid phone number. Please enter a valid mobile phone and try again.", "OK");
            }
            else if (g == null)
            {
                DisplayAlert("Signup Issue", "Gender is required. Please enter gender and try again.", "OK");
            }
            else
            {
                user.FirstName = firstName;
                user.LastName = lastName;
                user.Phone = phone;
                // The gender's Code is stored, not the Description the picker shows.
                user.Gender = g.Code;

                CreateUser_Requested(this, EventArgs.Empty);
            }
        }
    }
}
