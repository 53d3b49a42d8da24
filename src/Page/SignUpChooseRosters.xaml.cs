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
			// Rows are sorted by DisplayText, and each response replaces the whole list with a new
			// collection.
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
			var seasons = lstRoster.SelectedItem as Season;

			if (seasons != null) {
				// A tap toggles the season in or out of the user's selections.
				seasons.IsSelected = !seasons.IsSelected;

				if (seasons.IsSelected) {
					user.AddSeason (seasons);
				} else {
					user.RemoveSeason (seasons);
				}

				// Clearing the selection lets the same row be tapped again to undo it.
				lstRoster.SelectedItem = null;
			}

		}


		void Next_Clicked(object sender, EventArgs e)
		{

			// At least one season must be chosen before the coach step opens.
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
