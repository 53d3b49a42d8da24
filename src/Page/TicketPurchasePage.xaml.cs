/*
 * Lists purchasable ticket packages for the current league and an optional event, and routes a
 * chosen package to the next page. Each time the page appears it fetches packages, season years,
 * extra packages and the following-golfer state, then drops extra packages the user already holds.
 * It may add two synthetic rows: ID 4 when the event uses secure scoring, and ID 999 when extra
 * packages remain. Package_Selected uses those IDs and the package's properties to pick what
 * follows.
 */
using System;
using CYDEVEX.API;
using System.Collections.Generic;
using System.Linq;
using CYDEVEX.Model;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;

namespace CYDEVEX.Page
{
	
	public partial class TicketPurchasePage : ContentPage
	{

        Event event_;
        List<Package> extendedPackages;
        List<SeasonYear> seasons;
        bool seasonEnabled;
        FollowingGolfer followingGolfer;

        /// <summary>
        /// Builds the page with no event and seasonEnabled false.
        /// </summary>
        public TicketPurchasePage() : this(null, false)
        {

        }

        public TicketPurchasePage (Event event_, bool seasonEnabled)
		{
			InitializeComponent ();
            this.event_ = event_;
            this.seasonEnabled = seasonEnabled;

			NavigationPage.SetBackButtonTitle (this, string.Empty);
            Title = Ticket.TicketTitle();

            txtWelcome.Text = "A season ticket gives access to all regular season events, rankings and stats. An event ticket gives access to a single event.";
			txtDescription.Text = string.Format ("The {0} has partnered with quaraVex to offer this app to spectators. A portion of the proceeds from your purchase goes to the {0} and its members.", 
					App.CurrentApp.Theme.League.ShortName);

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, so returning from a pushed page reloads the list.
			ListPackages_Requested (this, EventArgs.Empty);
		}

        void ProcessListPackagesResponse(IEnumerable<Package> response)
        {
            // extendedPackages must be loaded before this runs; if any remain, one extra row with
            // ID 999 is appended to lead to them.
            if(extendedPackages != null && extendedPackages.Count() > 0)
            {
                //Send All additional Packages
                Package allPackages = new Package()
                {
                    PackageID = 999,
                };

                response = response.Append(allPackages);
            }
            lstPackages.ItemsSource = response;
        }

		async void ListPackages_Requested(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync (new WaitPage("Fetching packages"));

			var response = await WebService.ListTickets (App.CurrentApp.Theme.League, event_);
            seasons = await WebService.ListSeasonYears((int)App.CurrentApp.Theme.LeagueType);
            var extPackages = await WebService.ListTicketPackages(App.CurrentApp.Theme.League);

			followingGolfer = await WebService.GetFollowingGolfer ();

			extendedPackages = extPackages.ToList();
			//If user is logged in we should see if they have added a ticket to remove it from upsell  
			if (UserTicket.Current != null)
			{
				// For each user ticket with a taxonomy ID, the first extra package with the same
				// ID is removed; for example, user tickets with IDs 5 and 7 each remove one
				// matching package.
				foreach (UserTicket currentUserPackage in UserTicket.Current.Where(p => p.TaxonomyId.HasValue).ToList())
				{
					var ticketToRemove = extendedPackages.FirstOrDefault(p => p.TaxonomyId == currentUserPackage.TaxonomyId);
					if (ticketToRemove != null)
						extendedPackages.Remove(ticketToRemove);
				}
			}
            // Returning here on a duplicate leaves the wait popup open and the list unchanged.
            if (App.CurrentApp.DuplicateFound) {
				return;
			}

            if ((event_ != null) && (event_.SecureScoring))
            {
                Package secureScorePackage = new Package 
                {
                    PackageID=4,
                    Event=event_
                };

                // The ID 4 row is added only when the list contains package 1 and the event's
                // scoring type is not Golfer.
                var seasonPackage = response.FirstOrDefault(arg => arg.PackageID == 1);
                if (seasonPackage != null)
                {
                    List<Package> packages = response.ToList();
                    if(event_.SecureScoringType != Event.ScoringType.Golfer)
						packages.Add(secureScorePackage);
                    await Navigation.PopPopupAsync();
                    ProcessListPackagesResponse(packages);
                }
                else
                {
                    await Navigation.PopPopupAsync();
                    ProcessListPackagesResponse(response);
                }
            }
            else
            {
                await Navigation.PopPopupAsync ();
                ProcessListPackagesResponse (response);
            }
		}

		async void Package_Selected(object sender, EventArgs e)
		{
			var selected = lstPackages.SelectedItem as Package;

			if (selected != null) {
				selected.League = App.CurrentApp.Theme.League;

				// Routing order matters: the synthetic IDs are checked first, then packages
				// needing members, then whether a golfer is already followed, and finally the
				// league type picks the follow-golfer page.
				if(selected.PackageID == 4)
                {
					await Navigation.PushPopupAsync(new WaitPage("Sending Request"));
					// Sends a scorer approval request with the current user's email and the
					// package's event, which was attached when the ID 4 row was built.
					await WebService.ApprovalScorer(User.Current.Email,selected.Event.EventID);
					await Navigation.PopPopupAsync();
					await Navigation.PushAsync(new ApprovalThankYouPage());
				}
                else if(selected.PackageID == 999)
                {
                    await Navigation.PushAsync(new TicketPurchasePackagePage(extendedPackages, followingGolfer));
                }
				else if (selected.RequiredMemberCount > 0) {
					await Navigation.PushAsync (new TicketFamilyPage (selected, seasonEnabled, followingGolfer));
				}
				else if (followingGolfer.IsFollowing) {
					await Navigation.PushAsync(new TicketContinueFollowingGolferPage(followingGolfer, selected, seasonEnabled));
				} else {

					if(App.CurrentApp.Theme.LeagueType == Theme.LeagueType.GHIN) {
						await Navigation.PushAsync (new TicketFollowGolferPage (selected, seasonEnabled));
					} else {
						await Navigation.PushAsync (new TicketFollowGolferPage2 (selected, seasonEnabled));
					}
				}

				// Clearing the selection lets the same package be chosen again.
				lstPackages.SelectedItem = null;
			}
		}

		void Skip_Clicked(object sender, EventArgs e)
		{
			var main = Application.Current.MainPage as MainPage;

			// A modal is popped when the root is already a MainPage not flagged FromMain;
			// otherwise the flag is reset and a new MainPage replaces the root.
			if (main != null && !App.CurrentApp.FromMain) {
				Navigation.PopModalAsync ();
			} else {
				App.CurrentApp.FromMain = false;
                Application.Current.MainPage = new MainPage ();
			}
		}

	}
}
