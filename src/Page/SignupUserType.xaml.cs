/*
 * Shows the user types a new user can choose from and sends them on based on their choice. The
 * constructor marks phone verification as already checked and sets the stored "phoneVerifyCount"
 * preference to 0. It then fills the list from the theme's LeagueType. Picking ParentOrSpectator
 * registers the user at once and opens MainPage; any other choice opens a team or roster page that
 * depends on the league type.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.Theme;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpUserType : ContentPage
    {
        public SignUpUserType()
        {
            InitializeComponent();

            // The flag is set and the counter reset every time this page is built.
            User.Current.PhoneVerifiedChecked = true;
            Preferences.Set("phoneVerifyCount", 0);

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // High school leagues get four options and the other three listed league types get
            // two. Any other LeagueType leaves ItemsSource unset, so the list is empty.
            switch (App.CurrentApp.Theme.LeagueType)
            {
                case LeagueType.HighSchool:
                    lstUserType.ItemsSource = (new List<UserType>
                    {
                        new UserType(UserType.Identifier.HighSchoolGolfer),
                        new UserType(UserType.Identifier.HighSchoolCoach),
                        new UserType(UserType.Identifier.AthleticDirector),
                        new UserType(UserType.Identifier.ParentOrSpectator)
                    });
                    break;
                case LeagueType.Junior:
                    lstUserType.ItemsSource = (new List<UserType>
                    {
                        new UserType(UserType.Identifier.HighSchoolGolfer),  // Forcing junior to select High School Golfer.
                        new UserType(UserType.Identifier.ParentOrSpectator)
                    });
                    break;
                case LeagueType.Amateur:
                    lstUserType.ItemsSource = (new List<UserType>
                    {
                        new UserType(UserType.Identifier.HighSchoolGolfer),  // Forcing amateur to select High School Golfer.
                        new UserType(UserType.Identifier.ParentOrSpectator)
                    });
                    break;
                case LeagueType.AmateurJunior:
                    lstUserType.ItemsSource = (new List<UserType>
                    {
                        new UserType(UserType.Identifier.HighSchoolGolfer),  // Forcing amateur to select High School Golfer.
                        new UserType(UserType.Identifier.ParentOrSpectator)
                    });
                    break;

            }

        }

        /// <summary>
        /// Setting SelectedItem to null at the end also raises this event; the as-cast then gives
        /// null and the check below makes that call do nothing.
        /// </summary>
        private async void UserType_ItemSelected(object sender, EventArgs e)
        {
            UserType userType = lstUserType.SelectedItem as UserType;
            if (userType != null)
            {
                // The current user is reused when there is one, so details already entered carry
                // over; otherwise a blank User is filled in.
                User user = User.Current != null ? User.Current : new User();
                user.UserType = userType;
                // The league always comes from the active theme, whatever user type was picked.
                user.League = App.CurrentApp.Theme.League;

                // User types are compared by their integer ID, not by object, because the list
                // creates new UserType instances.
                if (user.UserType.UserTypeID == (int)UserType.Identifier.ParentOrSpectator)
                {
                    // If only non-playing parent/spectator, then we just register the user and send them off to the purchase page
                    await Navigation.PushPopupAsync(new WaitPage("Registering"), true);
                    await WebService.Register(user);
                    await Navigation.PopPopupAsync(true);
                    // The continuation runs after the alert is closed, and it may run off the UI
                    // thread, so the MainPage change is queued on the main thread.
                    DisplayAlert("Congratulations!", user.SuccessMessage(false), "OK").ContinueWith((task) => {
                        Device.BeginInvokeOnMainThread(() => {
                            Application.Current.MainPage = new MainPage();
                        });
                    });
                    // Returning here skips the league routing and the selection reset, since
                    // MainPage replaces this page anyway.
                    return;
                }

                switch (App.CurrentApp.Theme.LeagueType)
                {
                    case LeagueType.HighSchool:
                        // If High School, User must select team
                        Navigation.PushAsync(new SignUpChooseTeam(user, 0), true);
                        break;
                    case LeagueType.Junior:
                    case LeagueType.Amateur:
                        // User must be added to appropriate roster
                        Navigation.PushAsync(new SignUpChooseJuniorRoster(user), true);
                        break;
                    case LeagueType.AmateurJunior:
                        // AmateurJunior goes to the team page with the same arguments as
                        // HighSchool, not to the roster page used by Junior and Amateur.
                        Navigation.PushAsync(new SignUpChooseTeam(user, 0), true);
                        break;
                }
                // Clearing the selection lets the user pick the same item again after coming back
                // from the pushed page.
                lstUserType.SelectedItem = null;
            }
        }
    }
}
