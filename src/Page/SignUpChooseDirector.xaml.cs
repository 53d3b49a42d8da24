/*
 * Lets a new user find their own athletic director record at the chosen school, then registers
 * them. It follows the same flow as the coach page. The constructor fetches ADs, keeps only those
 * whose normalized last name matches the current user's, and shows them with an add-new entry.
 * With no match it registers straight away. Success then fetches tickets and swaps in the main
 * page. Every server call shows a wait popup and stops when DuplicateFound is set.
 */
using CYDEVEX.API;
using CYDEVEX.Extensions;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CYDEVEX.Page
{
	public partial class SignUpChooseDirector : ContentPage
	{
		private User user;
		/// <summary>
		/// Replaced after processing by only the matched directors, in the same order as the picker
		/// rows, so picker index and list index line up.
		/// </summary>
		private IEnumerable<Director> directors;

		public SignUpChooseDirector(User user)
		{
			this.InitializeComponent();

			this.user = user;

			NavigationPage.SetBackButtonTitle(this, string.Empty);

			this.txtDirections1.Text = string.Format("Please touch Match/Add AD to see a list of {0} ADs and select your name or choose Add me as a new AD", user.School.Name);
			this.txtDirections2.Text = string.Format("Please Note: An email will be sent to the {0} for approval.", App.CurrentApp.Theme.League.LongName);

			this.ListDirectors_Requested(this, EventArgs.Empty);
		}

		private void ProcessListDirectorsResponse(IEnumerable<Director> response)
		{
			// The list is sorted by first name, then last name, before matching, and that order
			// carries into the picker.
			directors = response.OrderBy(d => d.FirstName).ThenBy(d => d.LastName);
			List<Director> matched = new List<Director> { };
			this.pkrDirector.Items.Clear();

			// User.Current, set by SignUpLogInPage, supplies the name; trimming, lowercasing and
			// removing non-alphanumerics make "Van-Dyke" and "vandyke" compare equal.
			string currentLastName = User.Current.LastName.ToLower().Trim();
			currentLastName = Regex.Replace(currentLastName, "[^A-Za-z0-9]", "");

			foreach (var director in directors)
			{
				string lastName = director.LastName.ToLower().Trim();
				lastName = Regex.Replace(lastName, "[^A-Za-z0-9]", "");

				if (currentLastName.Equals(lastName))
				{
					this.pkrDirector.Items.Add(director.FullName);
					matched.Add(director);
				}
			}
			// This row's index equals matched.Count, one past the matched list, so selecting it
			// leaves no director and sets UserID to 0.
			this.pkrDirector.Items.Add("Add me as a new AD");
			directors = matched;

			// When nothing matched, the add-new row is selected and registration starts
			// immediately, without the user pressing Next.
			if (matched.Count == 0)
			{
				this.pkrDirector.SelectedIndex = 0;
				this.user.UserID = 0;
				this.Register_Requested(this, EventArgs.Empty);
			}
		}

		private async void ListDirectors_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage("Fetching ADs"), true);
			var response = await API.WebService.ListDirectors(this.user.School);
			// When DuplicateFound is set the wait popup is closed and the flow stops here.
			if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }
			await Navigation.PopPopupAsync(true);
			this.ProcessListDirectorsResponse(response);
		}

		private void ProcessListUserTicketsResponse(IEnumerable<UserTicket> response)
		{
			if (response != null)
			{
				// The alert's task completes on dismissal; its continuation may run off the UI
				// thread, so the page replacement is marshalled back to it.
				this.DisplayAlert("Congratulations!", user.SuccessMessage(true), "OK").ContinueWith(task =>
				{
					Device.BeginInvokeOnMainThread(
						() =>
						{
							Application.Current.MainPage = new MainPage();
						});
				});
			}
			else
			{
				this.DisplayAlert("Registration Issue", "Unable to fetch purchased tickets after login.", "Try Again");
			}
		}

		private async void ListUserTickets_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage("Fetching purchased tickets"), true);
			var response = await API.WebService.ListUserTickets();
			if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }
			await Navigation.PopPopupAsync(true);
			this.ProcessListUserTicketsResponse(response);
		}

		private void ProcessRegisterResponse(WebResponse response)
		{
			// On success the ticket fetch runs next; on failure the server's message is shown and
			// the user can try again.
			if (response.Success)
			{
				this.ListUserTickets_Requested(this, EventArgs.Empty);
			}
			else
			{
				this.DisplayAlert("Registration Issue", response.FailureDescription, "OK");
			}
		}

		private async void Register_Requested(object sender, System.EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage("Registering"), true);
			var response = await API.WebService.Register(this.user);
			if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }
			await Navigation.PopPopupAsync(true);
			this.ProcessRegisterResponse(response);
		}

		private void Director_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Returns null for -1 or the add-new row, both outside the matched list.
			var director = directors.ElementAtOrDefault(this.pkrDirector.SelectedIndex);

			if (director != null)
			{
				user.UserID = director.DirectorID;
			}
			else
			{
				user.UserID = 0;
			}
		}

		private void Next_Clicked(object sender, EventArgs e)
		{
			// -1 means no row has been chosen yet.
			if (this.pkrDirector.SelectedIndex == -1)
			{
				DisplayAlert("Athletic Director Issue", "Athletic director is required. Please select an athletic director and try again.", "OK");
			}
			else
			{
				this.Register_Requested(this, EventArgs.Empty);
			}
		}
	}
}
