/*
 * Handles the last sign-up step, where the user picks a golfer from a list, and then registers the
 * user and opens the main page. The constructor sets the titles and directions by user type and
 * league type, then starts the golfer fetch. ProcessListGolfersResponse fills the picker, and for
 * high-school users it keeps only golfers who share the user's last name. Picking an entry sets
 * either the user's golfer id or the golfer to follow, and Next starts a chain of calls: register,
 * list purchased tickets, read ticket settings, show a congratulations alert, then replace the app
 * root.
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
    public partial class SignUpChooseGolfer : ContentPage
    {
        /// <summary>
        /// The user being signed up; picker choices write into it and Register sends it.
        /// </summary>
        private readonly User user;
        /// <summary>
        /// Holds golfers in the same order as the picker entries, so a picker index maps straight
        /// to a golfer; any index past the end belongs to the extra entry added last.
        /// </summary>
        private IEnumerable<Golfer> golfers;

        public SignUpChooseGolfer(User user)
        {
            this.InitializeComponent();
            this.user = user;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            // High-school users match themselves to an existing golfer record; other users pick a
            // golfer to follow.
            if (user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool)
            {
                this.Title = "Match/Add Golfer";
                this.pkrGolfer.Title = "Match/Add Golfer";

                // We treat normal high schoolers and juniors differently in the tier-1. Junior
                // tier-2 leagues are treated like normal highschools. The list of golfers is
                // obtained by the RosterId.
                if (App.CurrentApp.Theme.LeagueType == Theme.LeagueType.HighSchool)
                {
                    // Normal high schoolers.
                    this.txtDirections1.Text = String.Format("Touch Match/Add Golfer below to see a list of {0} golfers and choose your name or Add me as a new Golfer.", user.School.Name);
                    this.txtDirections2.IsVisible = true;
                }
                else
                {
                    // Juniors (or Juniors masquerading as highschoolers in Tier-2 leagues).
                    this.txtDirections1.Text = String.Format("Touch Match/Add Golfer below to see a list of golfers and choose your name or Add me as a new Golfer.");
                    this.txtDirections2.IsVisible = true;
                }
            }
            else
            {
                this.Title = "Choose a Golfer to Follow";
                this.pkrGolfer.Title = "Select a Golfer";

                if (App.CurrentApp.Theme.LeagueType == Theme.LeagueType.HighSchool)
                {
                    this.txtDirections1.Text = String.Format("Touch Select a Golfer below to see a list of {0} golfers and choose the golfer you wish to follow or Golfer not Listed.", user.School.Name);
                    // The approval note only applies to high-school users matching a golfer, so it
                    // stays hidden for followers.
                    this.txtDirections2.IsVisible = false;
                }
                else
                {
                    this.txtDirections1.Text = String.Format("Touch Select a Golfer below to see a list of golfers and choose the golfer you wish to follow or Golfer not Listed.");
                    this.txtDirections2.IsVisible = false;
                }
            }

            // The text is set for both user types but only shows where IsVisible was set true
            // above.
            this.txtDirections2.Text = String.Format("Please Note: An email will be sent to the {0} for approval.", App.CurrentApp.Theme.League.LongName);
            // This is an async void call, so the constructor returns before the golfers arrive,
            // and the picker stays empty until ProcessListGolfersResponse runs.
            this.ListGolfers_Requested(this, EventArgs.Empty);
        }

        //=============================================================================
        private void ProcessListGolfersResponse(IEnumerable<Golfer> response)
        {
            // Sorting by first name and then last name fixes the picker order, and the golfers
            // field keeps that same order so the indexes line up.
            this.golfers = response.OrderBy(g => g.FirstName).ThenBy(g => g.LastName);

            if (user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool)
            {

                //Clean up user's last name in preparation of check
                IList<Golfer> filteredGolfers = new List<Golfer>();
                this.pkrGolfer.Items.Clear();
                string userLastName = CYDEVEX.Model.User.Current.LastName.ToLower().Trim();
                // The name is lowercased, trimmed and stripped of anything not a letter or digit,
                // so "O'Brien " becomes "obrien" and matches a golfer stored as "OBrien".
                userLastName = System.Text.RegularExpressions.Regex.Replace(userLastName, "[^A-Za-z0-9]", "");

                foreach (var golfer in this.golfers)
                {
                    //Clean up golfer's last name in preparation of check
                    string golferLastName = golfer.LastName.ToLower().Trim();
                    golferLastName = System.Text.RegularExpressions.Regex.Replace(golferLastName, "[^A-Za-z0-9]", "");

                    //If golfer's last name matches that of logged in user's, then we can suggest matching the user to him/her
                    if (userLastName.Equals(golferLastName))
                    {
                        filteredGolfers.Add(golfer);
                        this.pkrGolfer.Items.Add(golfer.FullName);
                    }
                }
                // Keeping only the matches leaves the picker indexes aligned with the golfers
                // field.
                this.golfers = filteredGolfers;
            }
            else
            {

                this.pkrGolfer.Items.Clear();
                foreach (var golfer in this.golfers)
                {
                    this.pkrGolfer.Items.Add(golfer.FullName);
                }
            }

            // An empty picker here means no golfer matched a high-school user's last name, so
            // there is nothing to choose.
            if (this.pkrGolfer.Items.Count == 0 && user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool)
            {
                this.pkrGolfer.Items.Add("Add me as a new Golfer");
                this.pkrGolfer.SelectedIndex = 0;
                // A UserID of 0 registers the user as a new golfer instead of matching an existing
                // record.
                this.user.UserID = 0;

                // There is no golfer in the list and this is a high school user. Just submit as a new golfer.
                this.Register_Requested(this, EventArgs.Empty);
            }
            else
            {
                // This entry comes after all golfers, so its index equals the golfer count and
                // Golfer_SelectedIndexChanged finds no golfer for it.
                this.pkrGolfer.Items.Add("Golfer not Listed");
            }
        }

        //=============================================================================
        private async void ListGolfers_Requested(object sender, EventArgs e)
        {
            // The popup is closed below only after the DuplicateFound check passes.
            await Navigation.PushPopupAsync(new WaitPage("Fetching golfers"), true);

            if (App.CurrentApp.Theme.LeagueType == Theme.LeagueType.HighSchool ||
                App.CurrentApp.Theme.LeagueType == Theme.LeagueType.AmateurJunior)
            {
                // Only amateur-junior leagues pass the school's default roster id; high-school
                // leagues pass null.
                int? defaultRosterId = null;
                if (App.CurrentApp.Theme.LeagueType == Theme.LeagueType.AmateurJunior)
                {
                    defaultRosterId = this.user.School.DefaultRosterId;
                }

                // The user's first season, set on the roster page, chooses the list;
                // FirstOrDefault gives null if the user has no seasons.
                IEnumerable<Golfer> response = await WebService.ListGolfers(this.user.School, this.user.Seasons.FirstOrDefault(), defaultRosterId);
                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }

                await Navigation.PopPopupAsync(true);

                this.ProcessListGolfersResponse(response);
            }
            else
            {
                // Other league types list golfers by season only, without a school.
                IEnumerable<Golfer> response = await WebService.ListJuniorGolfers(this.user.Seasons.FirstOrDefault());
                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }

                await Navigation.PopPopupAsync(true);

                this.ProcessListGolfersResponse(response);
            }
        }

        //=============================================================================
        private void ProcessTickedEnabledResponse(
            bool leagueEnabled,
            bool seasonEnabled)
        {
            // ContinueWith runs after the alert is dismissed, possibly off the UI thread, so the
            // swap of the root page is posted back to the main thread.
            this.DisplayAlert("Congratulations!", this.user.SuccessMessage(seasonEnabled), "OK").ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (leagueEnabled && seasonEnabled && user.UserType.UserTypeID != (int)UserType.Identifier.HighSchool)
                    {
                        Application.Current.MainPage = new MainPage();
                    }
                    else
                    {
                        Application.Current.MainPage = new MainPage();
                    }
                });
            });
        }

        //=============================================================================
        private async void TickedEnabled_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching ticket settings"), true);

            // Both settings are read one after the other for the league of the current theme;
            // seasonEnabled also chooses the wording of the success message.
            bool response = await WebService.TicketEnabled(App.CurrentApp.Theme.League);
            bool seasonEnabled = await WebService.SeasonTicketEnabled(App.CurrentApp.Theme.League);
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            this.ProcessTickedEnabledResponse(response, seasonEnabled);
        }

        //=============================================================================
        private void ProcessListUserTicketsResponse(IEnumerable<UserTicket> response)
        {
            // A null result counts as a failed fetch, while an empty ticket list still moves on.
            if (response != null)
            {
                TickedEnabled_Requested(this, EventArgs.Empty);
            }
            else
            {
                DisplayAlert("Registration Issue", "Unable to fetch purchased tickets after login.", "Try Again");
            }
        }

        //=============================================================================
        private async void ListUserTickets_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching purchased tickets"), true);

            IEnumerable<UserTicket> response = await WebService.ListUserTickets();
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            this.ProcessListUserTicketsResponse(response);
        }

        //=============================================================================
        private void ProcessRegisterResponse(WebResponse response)
        {
            // On success the chain continues with the ticket fetch; on failure the server's
            // description is shown and the user stays on this page.
            if (response.Success)
            {

                ListUserTickets_Requested(this, EventArgs.Empty);
            }
            else
            {
                this.DisplayAlert("Registration Issue", response.FailureDescription, "OK");
            }
        }

        //=============================================================================
        private async void Register_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Registering"), true);

            // Sends the user with whatever golfer id or follower the picker set.
            WebResponse response = await WebService.Register(this.user);
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            ProcessRegisterResponse(response);
        }

        //=============================================================================
        private void Golfer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ElementAtOrDefault returns null for -1 and for the last entry's index; with three
            // golfers, index 3 ("Golfer not Listed") gives null.
            Golfer selectedGolfer = this.golfers.ElementAtOrDefault(this.pkrGolfer.SelectedIndex);

            if (selectedGolfer != null)
            {
                if (user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool)
                {
                    // Set user's golfer id.
                    this.user.UserID = selectedGolfer.GolferID;
                }
                else
                {
                    this.user.Follower = selectedGolfer;
                }
            }
            else
            {
                if (user.UserType.UserTypeID == (int)UserType.Identifier.HighSchool)
                {
                    // Resetting to 0 or null means picking the last entry registers the user
                    // without a link to a golfer.
                    this.user.UserID = 0;
                }
                else
                {
                    this.user.Follower = null;
                }
            }
        }

        //=============================================================================
        private void Next_Clicked(object sender, EventArgs e)
        {
            // -1 means nothing has been picked yet; choosing the last entry counts as a selection.
            if (this.pkrGolfer.SelectedIndex == -1)
            {
                DisplayAlert("Golfer Issue",
                             "Golfer is required. Please select a golfer and try again.", "OK");
                return;
            }

            Register_Requested(this, EventArgs.Empty);
        }
    }
}
