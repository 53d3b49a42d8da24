using System;
using System.Collections.Generic;
using System.Timers;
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
    public partial class SplashPage : ContentPage
    {
        /// <summary>
        /// OnAppearing runs again each time a pushed page is popped; this flag makes the
        /// stored-login check happen once.
        /// </summary>
        private bool loginChecked = false;

        // Background image
        private int currentBackground;
        private int nextBackground;
        private bool isBackground1;
        private Timer animationTimer;

        public SplashPage()
        {
            InitializeComponent();
            Localization();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, false);

            statusBar.HeightRequest = 0;

            // Background and logo size depend on page Width, which is only known once the page is
            // laid out.
            SizeChanged += (object sender, EventArgs e) =>
            {
                LoadBackgroundImage();
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!loginChecked)
            {
                // When a stored login exists the buttons keep their initial colour and the ticket
                // fetch starts instead.
                if (WebService.LoginFromStorage())
                {
                    ListUserTickets_Requested(this, EventArgs.Empty);
                }
                else
                {
                    LogIn.TextColor = Color.White;
                    SignUp.TextColor = Color.White;
                }
                loginChecked = true;
            }
        }
        /// <summary>
        /// A null ticket list is treated as failure; an empty list still opens the main page.
        /// </summary>
        private void ProcessListUserTicketsResponse(IEnumerable<UserTicket> response)
        {
            if (response != null)
            {
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                DisplayAlert("Login Issue", "Unable to fetch purchased tickets after login.", "Try Again");
            }
        }

        private async void ListUserTickets_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching purchased tickets"), true);
            IEnumerable<UserTicket> response = await WebService.ListUserTickets();
            if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }

            // User type and user info are fetched for the theme's league while the wait popup is
            // showing.
            User user = User.Current;
            UserType userType = await WebService.GetUserType(App.CurrentApp.Theme.League);
            user.UserType = userType;

            await WebService.GetUserInfo(App.CurrentApp.Theme.League);

            // Obtain phone verification object from web service
            PhoneVerification phoneVerification = await WebService.CheckPhoneVerification(App.CurrentApp.Theme.League.LongName, true, false, "", "", "", false, false);

            // Since we check app load, we want to flag that the phone verification object been initialized in local memory
            User.Current.PhoneVerifiedChecked = true;

            // If web service returns object, save it locall
            if (phoneVerification != null && phoneVerification.PhoneVerified)
            {
                // Anything other than a returned object with PhoneVerified set counts as
                // unverified.
                User.Current.PhoneVerified = true;
            }
            else
            {
                User.Current.PhoneVerified = false;
            }

            // When a duplicate is flagged the popup is closed and the ticket result is dropped.
            if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }
            await Navigation.PopPopupAsync(true);

            ProcessListUserTicketsResponse(response);
        }

        // Handlers

        protected void LogIn_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LogInPage(), true);
        }

        protected void SignUp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SignUpLogInPage(), true);
        }

        // Text Localization (Has to be run everytime a page loads

        private void Localization()
        {
            LogIn.Text = CYDEVEX.Localization.AppResources.SplashPage_ButtonLogin;
            SignUp.Text = CYDEVEX.Localization.AppResources.SplashPage_ButtonSignUp;
        }

        // Background image section

        private void LoadBackgroundImage()
        {
            Random random = new Random();
            // Random.Next excludes the upper bound, so with a count of 5 the bound is 6 and the
            // images picked are app_bg1 to app_bg5.
            currentBackground = random.Next(1, App.CurrentApp.Theme.BackgroundImageCount + 1);
            background.Source = ImageSource.FromFile(string.Format("app_bg{0}", currentBackground));

            // Logo image size
            logo.WidthRequest = Width * 0.25;

            //Fill entire screen
            Grid.SetRowSpan(background, 4);
        }

    }
}
