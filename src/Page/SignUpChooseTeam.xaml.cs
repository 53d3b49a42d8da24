/*
 * Shows the league's schools in a searchable list and, once one is tapped, stores it on the user
 * and moves to the next sign-up page for the user's type. The constructor starts the fetch. The
 * schools field keeps the unsorted response, so both the initial view and each search re-sort by
 * name.
 */
using CYDEVEX.Extensions;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CYDEVEX.Page
{
	public partial class SignUpChooseTeam : ContentPage
	{
		private User user;
		private IEnumerable<School> schools;
		private int subUserTypeId;

		public SignUpChooseTeam(User user, int subUserTypeId = 0)
		{
			this.InitializeComponent();

			this.user = user;
			this.subUserTypeId = subUserTypeId;

			NavigationPage.SetBackButtonTitle(this, string.Empty);

			this.ListSchools_Requested(this, EventArgs.Empty);
		}

		private void ProcessListSchoolsResponse(IEnumerable<School> response)
		{
			schools = response;
			this.lstSchool.ItemsSource = schools.OrderBy(s => s.Name);
		}

		private async void ListSchools_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(new WaitPage("Fetching schools"), true);
			// The second argument is true only for the AmateurJunior league type.
			var response = await API.WebService.ListSchools(this.user.League, App.CurrentApp.Theme.LeagueType == Theme.LeagueType.AmateurJunior);
			// When DuplicateFound is set the method returns before the response is processed.
			if (App.CurrentApp.DuplicateFound) { return; }
			await Navigation.PopPopupAsync(true);
			this.ProcessListSchoolsResponse(response);
		}

		private void School_ItemSelected(object sender, EventArgs e)
		{
			var school = lstSchool.SelectedItem as School;

			if (school != null)
			{
				user.School = school;
				// Golfers go to SignUpChooseGolfer in AmateurJunior leagues and to
				// SignUpChooseRoster otherwise; families, coaches and ADs each have their own next
				// page; any other type stays here.
				switch (user.UserType.UserTypeID)
				{
					case (int)UserTypeID.Golfer:
                        if(App.CurrentApp.Theme.LeagueType == CYDEVEX.Theme.LeagueType.AmateurJunior) {
							Navigation.PushAsync(new SignUpChooseGolfer(user));
						} else {
							Navigation.PushAsync(new SignUpChooseRoster(user));
						}
						break;

					case (int)UserTypeID.Family:
						Navigation.PushAsync(new SignUpChooseRosters(user));
						break;

					case (int)UserTypeID.Coach:
						Navigation.PushAsync(new SignUpChooseDirector(user));
						break;

					case (int)UserTypeID.AD:
						Navigation.PushAsync(new SignUpChooseRoster(user));
						break;
				}
				// Clearing the selection lets the same school be tapped again later; the null
				// check above covers the event this reset raises.
				this.lstSchool.SelectedItem = null;
			}
		}

		private void Search_TextChanged(object sender, EventArgs e)
		{
			string search = this.sbSchool.Text;
			if (string.IsNullOrWhiteSpace(search))
			{
				this.lstSchool.ItemsSource = schools.OrderBy(s => s.Name);
			}
			else
			{
				// The match is a case-insensitive substring test, so "lake" finds "Clear Lake
				// High".
				this.lstSchool.ItemsSource = schools.Where(s => s.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1).OrderBy(s => s.Name);
			}
		}
	}
}
