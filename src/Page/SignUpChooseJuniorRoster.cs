/*
 * Lets a user following a junior golfer pick that golfer's roster, a junior season, before
 * choosing the golfer. Seasons are fetched on first appearance, sorted by display text and listed
 * in the picker in that order, so a picker position indexes the same sequence. A single season is
 * chosen automatically and moves on. The picked season is held in user, which Next_Clicked
 * requires and passes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Rg.Plugins.Popup.Extensions;

using CYDEVEX.API;
using CYDEVEX.Model;

namespace CYDEVEX.Page
{
    public partial class SignUpChooseJuniorRoster : ContentPage
    {
        User user;
        IEnumerable<Season> seasons;
        IEnumerable<Gender> genders;

        public SignUpChooseJuniorRoster(User user)
        {
            InitializeComponent();

            this.user = user;

            NavigationPage.SetBackButtonTitle(this, String.Empty);

            Title = "Choose Roster";

            lblRoster.Text = "Please select the roster of the golfer you will be following";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // seasons stays null until a fetch completes, so later appearances do not fetch again
            // unless a duplicate session cut the first fetch short.
            if (seasons == null)
            {
                ListSeasons_Requested(this, EventArgs.Empty);
            }
        }

        void ProcessListSeasonsResponse(IEnumerable<Season> response)
        {
            // Sort just in case...
            seasons = response.OrderBy(s => s.DisplayText);

            pkrRoster.Items.Clear();

            // Add each season to the list
            foreach (var season in seasons)
            {
                pkrRoster.Items.Add(season.DisplayText);
            }

            // With exactly one season the choice is made for the user and the golfer page is
            // pushed without animation.
            if (seasons.Count() == 1)
            {
                user.ClearSeasons();
                user.AddSeason(seasons.First());
                Navigation.PushAsync(new SignUpChooseGolfer(user), false);
            }
        }

        async void ListSeasons_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching seasons"), true);

            var response = await WebService.ListJuniorSeasons(App.CurrentApp.Theme.League);

            if (App.CurrentApp.DuplicateFound) return;

            await Navigation.PopPopupAsync(true);

            ProcessListSeasonsResponse(response);
        }

        void Roster_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault gives null for -1 or any position outside the list, which leaves
            // user with no season, so Next_Clicked shows its alert.
            Season season = seasons.ElementAtOrDefault(pkrRoster.SelectedIndex);

            user.ClearSeasons();

            if (season != null)
            {
                user.AddSeason(season);
            }
        }

        void Next_Clicked(object sender, EventArgs e)
        {
            if (user.Seasons.Count == 0)
            {
                DisplayAlert("Roster Issue", "Roster is required. Please select a roster and try again.", "OK");
            }
            else
            {
                Navigation.PushAsync(new SignUpChooseGolfer(user));
            }
        }
    }
}
