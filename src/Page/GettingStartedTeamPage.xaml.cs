/*
 * Shows a home screen for one school, with header fields filled once from the School in the
 * constructor and a list of navigation items rebuilt every time the page appears. When the theme
 * uses ticketing, OnAppearing fetches the league and season ticket flags behind a wait popup
 * before building the list. Otherwise the list is built at once with both flags false. The list
 * holds a single "Events" item, and tapping it opens TeamEventsPage for the same school.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CYDEVEX.Model;
using CYDEVEX.API;
using CYDEVEX.Images;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    public partial class GettingStartedTeamPage : ContentPage
    {
        private School school;

        public GettingStartedTeamPage(School school)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, string.Empty);


            this.school = school;

            Title = this.school.Name + " Home";

            schoolImage.Source = this.school.IconUrl;
            schoolName.Text = this.school.Name;
            schoolAddress.Text = this.school.Address1;
            // Produces "City State, Zip", with a space rather than a comma between city and state.
            schoolCSZ.Text = string.Format("{0} {1}, {2}", this.school.City, this.school.State, this.school.Zip);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including a return from a pushed page, so ticket settings
            // are fetched again and the list rebuilt each time. The call is not awaited.
            TickedEnabled_Requested(this, EventArgs.Empty);
        }

        private void ProcessTickedEnabledResponse(Boolean leagueEnabled, Boolean seasonEnabled)
        {
            var items = new List<PageItem>
                {
				new PageItem   { Title = "Events", ImageSource = ImageManager.Instance.CreateImageSource("calendar", 100, 100, false), TargetType = typeof(TeamEventsPage) },
                };



            lstPages.ItemsSource = items;
        }

        // load ticket settings from server
        private async void TickedEnabled_Requested(object sender, EventArgs e)
        {

            if (App.CurrentApp.Theme.UseTicketing)
            {
                await Navigation.PushPopupAsync(new WaitPage("Fetching ticket settings"), true);
                // The two requests are awaited one after the other, so the single popup stays up
                // until both finish.
                var leagueEnabled = await WebService.TicketEnabled(App.CurrentApp.Theme.League);
                var seasonEnabled = await WebService.SeasonTicketEnabled(App.CurrentApp.Theme.League);
                // When DuplicateFound is set the wait popup is closed and the page list is never
                // filled.
                if (App.CurrentApp.DuplicateFound)
                {
                    await Navigation.PopPopupAsync(true);
                    return;
                }

                await Navigation.PopPopupAsync(true);
                ProcessTickedEnabledResponse(leagueEnabled, seasonEnabled);
            }
            else
            {
                // Without ticketing there is no server call and no popup.
                ProcessTickedEnabledResponse(false, false);
            }
        }

       
        private void Pages_ItemSelected(object sender, EventArgs e)
        {

            var pg = lstPages.SelectedItem as PageItem;
            // Navigation keys on the Title string, so renaming the item breaks it. The
            // null-conditional handles a cleared selection.
            if (pg?.Title == "Events")
            {
                Navigation.PushAsync(new TeamEventsPage(school));
            }


        }
    }
}
