/*
 * Lists the schools of the current league, lets the user filter them by name and opens a team page
 * for the one tapped. The constructor starts the load. ListSchools_Requested shows a wait popup,
 * awaits WebService.ListSchools, closes the popup and hands the result to
 * ProcessListSchoolsResponse. That method stores the result in the schools field, which the search
 * handler later filters.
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
    public partial class ChooseTeamPage : ContentPage
    {
        /// <summary>
        /// Full unfiltered list, kept so each search change can refilter from the whole set; it
        /// stays unset until the server fetch completes.
        /// </summary>
        private IEnumerable<School> schools;

        public ChooseTeamPage()
		{
			InitializeComponent ();

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // The handler is async void and is not awaited, so the constructor returns while the
            // fetch is still running and the list fills in later.
            ListSchools_Requested(this, EventArgs.Empty);
        }

        private void ProcessListSchoolsResponse(IEnumerable<School> response)
        {
            schools = response;

            lstSchool.ItemsSource = schools.OrderBy(s => s.Name);
        }

        // load list of schools from server
        private async void ListSchools_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching schools"), true);
            var response = await WebService.ListSchools(App.CurrentApp.Theme.League, false);
            // When DuplicateFound is set the wait popup is closed and the list is never filled.
            if (App.CurrentApp.DuplicateFound) 
            {
                await Navigation.PopPopupAsync(true);
                return;
            } 
            
            await Navigation.PopPopupAsync(true);
            ProcessListSchoolsResponse(response);
        }

        // open team page
        private void School_ItemSelected(object sender, EventArgs e)
        {
            School school = lstSchool.SelectedItem as School;
            if (school == null) return;

            Navigation.PushAsync(new GettingStartedTeamPage(school));
            // Clearing the selection lets the same school be tapped again. It also raises
            // ItemSelected with a null item, which the null check above ignores.
            lstSchool.SelectedItem = null;

        }

        private void Search_TextChanged(object sender, EventArgs e)
        {
            string text = sbSchool.Text;
            // Empty or whitespace-only text restores the full sorted list.
            if (string.IsNullOrWhiteSpace(text)) 
            {
                lstSchool.ItemsSource = schools.OrderBy(s => s.Name);
            } 
            else 
            {
                // Case-insensitive substring match in the current culture, so "lin" matches a
                // school named "Lincoln High". Results stay sorted by name.
                lstSchool.ItemsSource = schools.Where(s => s.Name.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) != -1).OrderBy(s => s.Name);
            }
        }
    }
}
