/*
 * Lets a new user find their own coach record at the chosen school, then registers them. The
 * constructor starts the coach fetch. Coaches whose normalized last name equals the current user's
 * fill the picker, followed by an add-new entry. With no match, registration starts at once. A
 * successful registration is followed by a ticket fetch, and then the app's main page is replaced.
 * Each server call shows a wait popup and stops when the app's DuplicateFound flag is set.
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
	public partial class SignUpChooseCoach : ContentPage
	{
		private User user;
		/// <summary>
		/// Briefly holds the full sorted list, then only the matched coaches, in picker row order,
		/// so a picker index maps straight to a coach.
		/// </summary>
		private IEnumerable<Coach> coaches;

		public SignUpChooseCoach(User user)
		{
			this.InitializeComponent();

			this.user = user;

			NavigationPage.SetBackButtonTitle(this, string.Empty);

			this.txtDirections1.Text = string.Format("Please touch Match/Add Coach below to see a list of {0} coaches and choose your name or Add me as a new Coach.", user.School.Name);
			this.txtDirections2.Text = string.Format("An email will be sent to the {0} for approval.", App.CurrentApp.Theme.League.LongName);

			this.ListCoaches_Requested(this, EventArgs.Empty);
		}

		private void ProcessListCoachesResponse(IEnumerable<Coach> response)
		{
			// Sorting happens before matching, so matched coaches appear in the picker by first
			// name, then last name.
			coaches = response.OrderBy(c => c.FirstName).ThenBy(c => c.LastName);
			List<Coach> matched = new List<Coach> { };
			this.pkrCoach.Items.Clear();

			// The name to match comes from User.Current, which SignUpLogInPage sets, not from the
			// user field; both sides are trimmed, lowercased and stripped of non-alphanumerics, so
			// " O'Brien" and "OBrien" both become "obrien".
			string currentLastName = User.Current.LastName.ToLower().Trim();
			currentLastName = Regex.Replace(currentLastName, "[^A-Za-z0-9]", "");

			foreach (var coach in coaches)
			{
				string lastName = coach.LastName.ToLower().Trim();
				lastName = Regex.Replace(lastName, "[^A-Za-z0-9]", "");

				if (currentLastName.Equals(lastName))
				{
					this.pkrCoach.Items.Add(coach.FullName);
					matched.Add(coach);
				}
			}
			// The add-new row sits at index matched.Count, past the end of the matched list, so
			// selecting it makes ElementAtOrDefault return null and UserID 0.
			this.pkrCoach.Items.Add("Add me as a new Coach");
			coaches = matched;

			// With no match the add-new row is the only row, so it is selected and registration
			// runs without waiting for Next.
			if (matched.Count == 0)
			{
				this.pkrCoach.SelectedIndex = 0;
				this.user.UserID = 0;
				this.Register_Requested(this, EventArgs.Empty);
			}
		}

		private async void ListCoaches_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage("Fetching coaches"), true);
			var response = await API.WebService.ListCoaches(this.user.School);
			// The wait popup is closed and nothing more runs when DuplicateFound is set.
			if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }
			await Navigation.PopPopupAsync(true);
			this.ProcessListCoachesResponse(response);
		}

		private void Coach_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index -1 or the add-new row falls outside the matched list and yields null, which
			// means register as a new coach.
			var coach = coaches.ElementAtOrDefault(this.pkrCoach.SelectedIndex);

			if (coach != null)
			{
				user.UserID = coach.CoachID;
			}
			else
			{
				user.UserID = 0;
			}
		}

		private void ProcessListUserTicketsResponse(IEnumerable<UserTicket> response)
		{
			if (response != null)
			{
				// The continuation runs once the alert is dismissed and may not be on the UI
				// thread, so the main page swap is posted back to it.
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
			// Only a successful registration goes on to the ticket fetch; a failure shows the
			// server's description and leaves the page open for another try.
			if (response.Success)
			{
				this.ListUserTickets_Requested(this, EventArgs.Empty);
			}
			else
			{
				this.DisplayAlert("Registration Issue", response.FailureDescription, "OK");
			}
		}

		private async void Register_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage("Registering"), true);
			var response = await API.WebService.Register(this.user);
			if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(true); return; }
			await Navigation.PopPopupAsync(true);
			this.ProcessRegisterResponse(response);
		}

		private void Next_Clicked(object sender, EventArgs e)
		{
			// SelectedIndex is -1 until a row is picked, because the list-processing step only
			// preselects a row when nothing matched.
			if (this.pkrCoach.SelectedIndex == -1)
			{
				DisplayAlert("Coach Issue", "Coach is required. Please select a coach and try again.", "OK");
			}
			else
			{
				this.Register_Requested(this, EventArgs.Empty);
			}
		}
	}
}
