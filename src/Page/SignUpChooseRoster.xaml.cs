/*
 * Collects gender, team roster (a season) and graduation year for a high-school golfer, or only
 * the roster for a follower, before moving on to the golfer page. The constructor shows or hides
 * the year and gender pickers by user type and fills them, and seasons are fetched the first time
 * the page appears. Picker changes write straight into the shared User, which keeps one season at
 * most, and Next checks the required values before pushing SignUpChooseGolfer with that same user.
 * For non-high-school users with exactly one season, that season is applied and the golfer page
 * opens without any input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDEVEX.API;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    public partial class SignUpChooseRoster : ContentPage
    {
        private readonly User user;
        /// <summary>
        /// Stays null until the first fetch completes, which lets OnAppearing fetch only once.
        /// </summary>
        private IEnumerable<Season> seasons;
        /// <summary>
        /// A fixed list of male then female, in picker order.
        /// </summary>
        private IEnumerable<Gender> genders;

        public SignUpChooseRoster(User user)
        {
            this.InitializeComponent();
            this.user = user;
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            if (user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool)
            {
                this.Title = "Gender, Roster & Grad YR";
                this.lblHighSchoolGolferIntro.Text = "Select your gender, team and the year you will graduate.  Your gender, team, and year in school will be displayed on leaderboards, scoreboards, scorecards and rankings.";
                this.lblRoster.Text = "Select your team roster";
                this.lblYear.IsVisible = true;
                this.pkrYear.IsVisible = true;
                this.lblGender.IsVisible = true;
                this.pkrGender.IsVisible = true;
            }
            else
            {
                this.Title = "Choose Roster";
                this.lblRoster.Text = "Choose the team of the golfer you will be following.";
                this.lblYear.IsVisible = false;
                this.pkrYear.IsVisible = false;
                this.lblGender.IsVisible = false;
                this.pkrGender.IsVisible = false;
            }

            // Adds nine entries, from the current year through eight years ahead.
            for (int year = DateTime.Today.Year; year <= DateTime.Today.Year + 8; year++)
            {
                this.pkrYear.Items.Add(year.ToString());
            }

            this.genders = new List<Gender> { new Gender(Gender.Identifier.Male), new Gender(Gender.Identifier.Female) };
            this.pkrGender.Items.Clear();
            foreach (var gender in this.genders)
            {
                this.pkrGender.Items.Add(gender.Description);
            }
            // Preselects the picker when the user already has a matching gender code; otherwise
            // nothing is selected.
            if (user.Gender == this.genders.ElementAt(0).Code)
                pkrGender.SelectedIndex = 0;
            else if (user.Gender == this.genders.ElementAt(1).Code)
                pkrGender.SelectedIndex = 1;


        }

        //=============================================================================
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back to this page with Back does not fetch again or repeat the single-season
            // jump.
            if (this.seasons == null)
            {
                this.ListSeasons_Requested(this, EventArgs.Empty);
            }
        }

        //=============================================================================
        private void ProcessListSeasonsResponse(IEnumerable<Season> response)
        {

            // Sorted by display text so the picker indexes map to the seasons field.
            this.seasons = response.OrderBy(s => s.DisplayText);
            pkrRoster.Items.Clear();
            foreach (var season in this.seasons)
            {
                this.pkrRoster.Items.Add(season.DisplayText);
            }

            // If only one season available, this must be the season for the user.
            if (user.UserType.UserTypeID != (int)UserType.Identifier.HighSchool && this.seasons.Count() == 1)
            {
                Season singleSeason = this.seasons.First();
                // Gender comes from the season's gender text, ignoring case: "Girls Varsity" gives
                // "F", and text with neither word leaves the gender unchanged.
                if (singleSeason.Gender.ToLower().Contains("boy"))
                    user.Gender = "M";
                else if (singleSeason.Gender.ToLower().Contains("girl"))
                    user.Gender = "F";
                // Clearing first leaves exactly one season on the user.
                user.ClearSeasons();
                this.user.AddSeason(this.seasons.First());
                // Pushed without animation because the user made no choice here.
                Navigation.PushAsync(new SignUpChooseGolfer(user), false);
            }
        }

        //=============================================================================
        private async void ListSeasons_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching seasons"), true);

            IEnumerable<Season> response = await WebService.ListSeasons(this.user.School);
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            this.ProcessListSeasonsResponse(response);
        }

        //=============================================================================
        private void Roster_SelectedIndexChanged(object sender, EventArgs e)
        {
            // If the season text names boys or girls, a later roster pick overwrites the gender
            // chosen in the gender picker.
            Season selectedSeason = this.seasons.ElementAtOrDefault(this.pkrRoster.SelectedIndex);
            if (selectedSeason != null && selectedSeason.Gender.ToLower().Contains("boy"))
                user.Gender = "M";
            else if (selectedSeason != null && selectedSeason.Gender.ToLower().Contains("girl"))
                user.Gender = "F";
            // Seasons are cleared even when no roster is found, so Next then reports the roster as
            // missing.
            user.ClearSeasons();
            if (selectedSeason != null)
            {
                this.user.AddSeason(selectedSeason);
            }
        }

        private void Year_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the year back from the picker's text; 0 means none was chosen, which fails the
            // check in Next_Clicked.
            user.GraduationYear = pkrYear.SelectedIndex != -1 ? int.Parse(pkrYear.Items[pkrYear.SelectedIndex]) : 0;
        }

        //=============================================================================
        private void Gender_SelectedIndexChanged(object sender, EventArgs e)
        {
            Gender selectedGender = this.genders.ElementAtOrDefault(this.pkrGender.SelectedIndex);
            if (selectedGender != null)
            {
                this.user.Gender = selectedGender.Code;
            }
        }

        //=============================================================================
        private void Next_Clicked(object sender, EventArgs e)
        {
            // Checks run in the order gender, roster, year, and only the first failure is
            // reported.
            if (user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool && String.IsNullOrEmpty(user.Gender))
            {
                DisplayAlert("Signup Issue",
                                          "Gender is required. Please touch 'Gender', select your gender and touch 'Done'.", "OK");
                return;
            }
            if (this.user.Seasons.Count == 0)
            {
                DisplayAlert("Signup Issue",
                                          "Roster is required. Please touch 'Team Roster', select a team roster and touch 'Done'.", "OK");
                return;
            }
            if (user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool && user.GraduationYear == 0)
            {
                DisplayAlert("Signup Issue",
                                          "Graduation year is required. Please touch 'Graduation Year', select your graduation year and touch 'Done'.", "OK");
                return;
            }

            // The same User instance carries the choices on to the golfer page.
            Navigation.PushAsync(new SignUpChooseGolfer(user));
        }
    }
}
