/*
 * Lets a signing-up user pick one or more seasons from their school's list, then continues to
 * choosing a coach. Seasons are fetched as soon as the page is built and are shown sorted by
 * display text. Each tap toggles a season on the user.
 */
using System;
using CYDEVEX.API;
using Xamarin.Forms;
using CYDEVEX.Model;
using System.Linq;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page
{
	public partial class SignUpChooseRosters : ContentPage
	{
		User user;

		public SignUpChooseRosters (User user)
		{
			InitializeComponent ();

			this.user = user;
			NavigationPage.SetBackButtonTitle (this, string.Empty);

			ListSeasons_Requested (this, EventArgs.Empty);
		}

		void ProcessListSeasonsResponse(System.Collections.Generic.IEnumerable<Season> response)
		{
			lstRoster.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<Season> (response.OrderBy (s => s.DisplayText));
		}

		async void ListSeasons_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync (new WaitPage("Fetching seasons"));

			var response = await WebService.ListSeasons (user.School);

			// Check to make sure we made it here only once
			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			await Navigation.PopPopupAsync ();

			ProcessListSeasonsResponse (response);
		}

		void Season_ItemSelected(object sender, EventArgs e)
		{
			var season = lstRoster.SelectedItem as Season;

			if (season != null) {
				// Tapping toggles the season, keeping IsSelected and the user's season list in
				// step.
				season.IsSelected = !season.IsSelected;

				if (season.IsSelected) {
					user.AddSeason (season);
				} else {
					user.RemoveSeason (season);
				}

				// Clearing the selection lets the same row be tapped again to undo it.
				lstRoster.SelectedItem = null;
			}

		}


		void Next_Clicked(object sender, EventArgs e)
		{

			// Next is blocked until at least one season has been added.
			if (user.Seasons.Count == 0) {
				DisplayAlert ("Rosters Issue",
					"Roster is required. Please select a team roster and try again.",
					"OK");
			} else {
				Navigation.PushAsync (new SignUpChooseCoach (user));
			}

		}

	}
}
