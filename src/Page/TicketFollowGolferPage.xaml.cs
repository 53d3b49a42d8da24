/*
 * Lets the user pick a school for a ticket package and go on to the next checkout step. The
 * constructor starts an async school fetch, for the event when the package has one and for the
 * league otherwise, and the sorted names fill a picker. Picking a school enables checkout, which
 * stores the school on the package and pushes TicketFollowGolferPage2.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using CYDEVEX.Model;
using CYDEVEX.API;

namespace CYDEVEX.Page
{
    public partial class TicketFollowGolferPage : ContentPage
    {
        private Package package;
        private bool seasonEnabled;

        private List<School> schools;
        private List<Golfer> golfers;

        private School selectedSchool;
        private Golfer selectedGolfer;

        private FollowingGolfer followingGolfer;
 
        public TicketFollowGolferPage(Package package, bool seasonEnabled)
        {
            InitializeComponent();

            this.package = package;
            this.seasonEnabled = seasonEnabled;

            Title = Ticket.TicketTitle(package.PackageID);

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // Not awaited, so the constructor finishes while the wait popup and fetch run.
            ListSchools_Requested(this, EventArgs.Empty);

            lstSchools.SelectedIndexChanged += (sender, args) =>
            {
                // Picker entries were added in the sorted order of schools, so the picker index
                // indexes schools directly.
                selectedSchool = schools[lstSchools.SelectedIndex];
                btnCheckout.IsEnabled = true;
            };
        }

        void ProcessListSchoolsResponse(IEnumerable<School> response)
        {
            schools = response.ToList();

            // Sorting before the names are added keeps picker positions aligned with the list.
            schools = schools.OrderBy(s => s.Name).ToList();

            foreach (var school in schools)
            {
                lstSchools.Items.Add(school.Name);
            }

            golfers = new List<Golfer>();
        }

        async void ListSchools_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching schools"), true);

            IEnumerable<School> response;
            if (package.Event != null)
            {
                response = await WebService.ListAllSchoolsForEvent(package.Event);
            } else {
                response = await WebService.ListSchools(App.CurrentApp.Theme.League, false);
            }

            if (App.CurrentApp.DuplicateFound)
                return;

            await Navigation.PopPopupAsync(true);

            ProcessListSchoolsResponse(response);
        }

        void Checkout_Clicked(object sender, EventArgs e)
        {
            // Checkout goes on only when the package already holds at least the required number of
            // members; otherwise an alert asks for more.
            if (package.Members.Count >= package.RequiredMemberCount)
            {
                package.SchoolId = selectedSchool.SchoolID;
                Navigation.PushAsync(new TicketFollowGolferPage2(package, seasonEnabled));
            } else {
                DisplayAlert("Member Issue", "Please fill out details for additional members", "OK");
            }
        }
    }
}
