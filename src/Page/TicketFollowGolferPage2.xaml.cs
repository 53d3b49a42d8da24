/*
 * Lets a buyer pick the golfer that a ticket package follows before checkout. The constructor
 * starts loading golfers for the package's school and wires up the picker. The loader chooses a
 * web service call by league type. The response handler sorts the names, adds a "Golfer not
 * Listed" entry and fills the picker. Picking a row stores the matching golfer and enables
 * checkout, which writes that golfer's ID to the package and opens the checkout page once enough
 * members have been entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.Theme;
using Xamarin.Essentials;

namespace CYDEVEX.Page
{
    public partial class TicketFollowGolferPage2 : ContentPage
    {
        /// <summary>
        /// The package is handed on to the checkout page after its GolferId is set here.
        /// </summary>
        private Package package;
        private bool seasonEnabled;
        private List<School> schools;
        private List<Golfer> golfers;
        private School selectedSchool;
        private Golfer selectedGolfer;

        public TicketFollowGolferPage2(Package package, bool seasonEnabled)
        {
            InitializeComponent();

            this.package = package;
            this.seasonEnabled = seasonEnabled;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            Title = Ticket.TicketTitle(package.PackageID);
            
            // The int overload runs, and since it is async void it returns at its first await, so
            // the picker handler below is wired before any golfer list exists.
            ListGolfers_Requested(package.SchoolId);
            lstGolfers.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                // The bounds check keeps a cleared picker (index -1), or an index past the list,
                // from reading golfers.
                if (golfers != null && golfers.Count > lstGolfers.SelectedIndex && lstGolfers.SelectedIndex >= 0)
                {
                    selectedGolfer = golfers[lstGolfers.SelectedIndex];
                    btnCheckout.IsEnabled = true;
                }
            };
        }

        private void ProcessListGolfersResponse(IEnumerable<Golfer> response)
        {
            // Sorting by first then last name keeps picker rows and golfers on the same indexes;
            // for example, Bob Ray, Ann Lee and Ann Cole become Ann Cole, Ann Lee, Bob Ray.
            golfers = response.OrderBy(g => g.FirstName).ThenBy(g => g.LastName).ToList();

            Golfer notFoundGolfer = new Golfer();
            notFoundGolfer.FirstName = "Golfer"; notFoundGolfer.LastName = "not Listed"; notFoundGolfer.GolferID = -1;
            // The placeholder goes last with GolferID -1, so with three golfers, picker index 3
            // gives -1 as the package's GolferId.
            golfers.Add(notFoundGolfer);


            lstGolfers.Items.Clear();
            foreach(Golfer golfer in golfers)
            {
                lstGolfers.Items.Add(golfer.FullName);
            }

            gridGolfers.IsVisible = true;
        }

        /// <summary>
        /// Works like the int overload below but takes the school object; the constructor does not
        /// call it.
        /// </summary>
        async void ListGolfers_Requested(School school)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching golfers"), true);

            IEnumerable<Golfer> response;
            if (App.CurrentApp.Theme.LeagueType == LeagueType.NextGenGolf ||
                App.CurrentApp.Theme.LeagueType == LeagueType.AmateurJunior)
            {
                int seasonId = 0;
                // A package season ID takes priority; otherwise the event ID, converted to an int,
                // is sent as the season ID.
                if (package.SeasonId.HasValue == true)
                {
                    seasonId = package.SeasonId.Value;
                }
                else
                {
                    seasonId = Convert.ToInt32(package.Event.EventID);
                }

                response = await WebService.ListAllGolfersForSchool2(school.SchoolID, seasonId);
                if (App.CurrentApp.DuplicateFound == true)
                {
                    return;
                }

                await Navigation.PopPopupAsync(true);

                ProcessListGolfersResponse(response);
            }
            else
            {
                // Other leagues ignore the school and list golfers for the first season returned
                // for the league.
                IEnumerable<Season> seasons = await WebService.ListJuniorSeasons(App.CurrentApp.Theme.League);
                if (seasons != null && seasons.Count() > 0)
                {
                    response = await WebService.ListJuniorGolfers(seasons.FirstOrDefault());
                    if (App.CurrentApp.DuplicateFound == true)
                    {
                        return;
                    }
                    await Navigation.PopPopupAsync(true);

                    ProcessListGolfersResponse(response);
                }
                else
                {
                    // With no seasons the popup closes, but the picker is never filled and the
                    // grid is not shown.
                    await Navigation.PopPopupAsync(true);
                }
            }
        }
        async void ListGolfers_Requested(int schoolId)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching golfers"), true);

            IEnumerable<Golfer> response;
            if (App.CurrentApp.Theme.LeagueType == LeagueType.NextGenGolf ||
                App.CurrentApp.Theme.LeagueType == LeagueType.AmateurJunior)
            {
                int seasonId = 0;
                if (package.SeasonId.HasValue == true)
                {
                    seasonId = package.SeasonId.Value;
                }
                else
                {
                    seasonId = Convert.ToInt32(package.Event.EventID);
                }
                response = await WebService.ListAllGolfersForSchool2(schoolId, seasonId);
                if (App.CurrentApp.DuplicateFound == true)
                {
                    return;
                }

                await Navigation.PopPopupAsync(true);

                ProcessListGolfersResponse(response);
            }
            else
            {
                IEnumerable<Season> seasons = await WebService.ListJuniorSeasons(App.CurrentApp.Theme.League);
                if (seasons != null && seasons.Count() > 0)
                {
                    response = await WebService.ListJuniorGolfers(seasons.FirstOrDefault());
                    if (App.CurrentApp.DuplicateFound == true)
                    {
                        return;
                    }
                    await Navigation.PopPopupAsync(true);

                    ProcessListGolfersResponse(response);
                }
                else
                {
                    await Navigation.PopPopupAsync(true);
                }
            }
        }
        private void Checkout_Clicked(object sender, EventArgs e)
        {
            // The member count must reach RequiredMemberCount, and selectedGolfer comes from the
            // picker handler.
            if (package.Members.Count >= package.RequiredMemberCount)
            {
                package.GolferId = selectedGolfer.GolferID;
                Navigation.PushAsync(new SalesExpressCheckoutPage(package, seasonEnabled));
            }
            else
            {
                DisplayAlert("Member Issue", "Please fill out details for additional members", "OK");
            }
        }
    }
}
