/*
 * Starts a ticket purchase in one of two modes: for a given event it offers that event's single
 * ticket and possibly a scorer-approval entry, and with no event it offers a season picker that
 * leads to the package list. Each time the page appears, GetPackages fetches the event tickets,
 * seasons, extended packages and followed golfer, drops packages the user already holds, refills
 * the picker with the current season preselected and wires the tap handlers. A wait popup is
 * pushed first, and every path pops it again before the screen is filled. Continue hands the
 * remaining packages, the golfer and the chosen season to TicketPurchasePackagePage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.Theme;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketPurchasePageExtended : ContentPage
    {
        Event event_;
        List<Package> extendedPackages;
        List<SeasonYear> seasons;
        bool seasonEnabled;
        FollowingGolfer followingGolfer;
        SeasonYear selectedSeason;

        /// <summary>
        /// With no event the page opens in season mode, with seasonEnabled false.
        /// </summary>
        public TicketPurchasePageExtended () : this(null, false)
		{
		}

        public TicketPurchasePageExtended(Event event_, bool seasonEnabled)
        {
            this.InitializeComponent ();
			this.event_ = event_;
			this.seasonEnabled = seasonEnabled;

			// With an event, the event container is shown and the package/season container is
			// hidden; without one it is the reverse, and the texts change to match.
			if (this.event_ != null) {
				cntPackage.IsVisible = false;
				cntEvent.IsVisible = true;

                Title = "Ticket Purchase";
                txtWelcome.Text = "A single event ticket grants access for one user to a single event.";
                txtDescription.Text = $"A portion of your purchase will be used to fund golf in your state.  The {App.CurrentApp.Theme.League.ShortName} has parterned with quaraVex to offer this app.";
                txtEventAdditional.Text = "Touch the \"Additional Ticket Packages\" button below if you are interested in exploring ticket packages that include access to multiple events and unlimited access to rankings.";
            } else {
                cntPackage.IsVisible = true;
                cntEvent.IsVisible = false;

                Title = "Ticket Package Season";
                txtWelcome.Text = "Please select a season below to view the ticket packages for that season.";
                txtDescription.Text = "";
            }
        }

        /// <summary>
        /// Runs every time the page appears, including when the user returns from a pushed page, so
        /// the data and the picker are reloaded on each return.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetPackages(this, EventArgs.Empty);
        }

        async void GetPackages(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching packages"), true);
            // The four requests run one after another, each awaited; in season mode event_ is null
            // and is passed on as it is.
            var response = await WebService.ListTickets(App.CurrentApp.Theme.League, event_);
            seasons = await WebService.ListSeasonYears((int)App.CurrentApp.Theme.LeagueType);
            var extPackages = await WebService.ListTicketPackages(App.CurrentApp.Theme.League);
            followingGolfer = await WebService.GetFollowingGolfer();

            // Copied into a list so that owned packages can be removed below.
            extendedPackages = extPackages.ToList();

            // This early return closes the wait popup pushed above.
            if (App.CurrentApp.DuplicateFound){ await Navigation.PopPopupAsync(true); return; }

            if (UserTicket.Current != null) {
                // Only the user's tickets that have a TaxonomyId are used, and each removes the
                // first package with the same TaxonomyId; for example, holding a ticket with
                // TaxonomyId 12 hides the package with TaxonomyId 12 from the Continue list.
                foreach (UserTicket currentUserPackage in UserTicket.Current.Where(p => p.TaxonomyId != null).ToList()) {
                    Package removeExtendedPackage = extendedPackages.FirstOrDefault(p => p.TaxonomyId == currentUserPackage.TaxonomyId);
                    if (removeExtendedPackage != null) { extendedPackages.Remove(removeExtendedPackage); }
                }
            }
                   
            List<Package> packages = response.ToList();

			// The scorer entry needs an event with secure scoring and a PackageID 1 ticket among
			// its packages, and it is added only when the scoring type is not Golfer. It is a
			// local Package with ID 4 and the event, recognised by that ID below and in
			// TicketPurchasePackagePage.
			if (event_ != null && event_.SecureScoring) {
                var eventPackage = response.FirstOrDefault(arg => arg.PackageID == 1);
				if (eventPackage != null) {
					var scorerPackage = new Package() {
						PackageID = 4,
						Event = event_
					};

					if (event_.SecureScoringType != Event.ScoringType.Golfer) {
						packages.Add(scorerPackage);
					}

					await Navigation.PopPopupAsync(true);
				} else {
                    await Navigation.PopPopupAsync(true);
				}
			} else {
                await Navigation.PopPopupAsync(true);
			}

			// Clearing first stops the picker from gaining duplicate entries on each appearance;
			// items are added in the same order as seasons, so a picker index is also an index
			// into seasons.
			pkrSeason.Items.Clear();
			foreach (SeasonYear season in seasons) {
                pkrSeason.Items.Add($"{season.Name} Season");
			}

			// The first season whose start is before now and whose end is after now is
			// preselected; if none matches, selectedSeason keeps its earlier value, which is null
			// on the first load.
			DateTime now = DateTime.Now;
			foreach (SeasonYear season in seasons) {
				if (season.StartDate != null && season.EndDate != null && season.StartDate < now && season.EndDate > now) {
					selectedSeason = season;
					pkrSeason.SelectedIndex = seasons.IndexOf(selectedSeason);
					break;
				}
			}

            if (event_ != null) {
                // Looked up in packages, which includes the scorer entry added above when it
                // applies.
                Package eventPackage = (from p in packages where p.PackageID == 1 select p).FirstOrDefault();
                Package scorerPackage = (from p in packages where p.PackageID == 4 select p).FirstOrDefault();

                if (eventPackage != null)
				{
                    cntEventPackage.BindingContext = eventPackage;
                    cntEventPackage.IsVisible = true;

                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += async (s2, e2) => {
                        eventPackage.League = App.CurrentApp.Theme.League;

                        // The same league-type split as in TicketPurchasePackagePage: GHIN and
                        // AmateurJunior use TicketFollowGolferPage, and all other leagues use
                        // TicketFollowGolferPage2.
                        if (App.CurrentApp.Theme.LeagueType == LeagueType.GHIN || App.CurrentApp.Theme.LeagueType == LeagueType.AmateurJunior) {
                            await Navigation.PushAsync(new TicketFollowGolferPage(eventPackage, seasonEnabled));
                        } else {
                            await Navigation.PushAsync(new TicketFollowGolferPage2(eventPackage, seasonEnabled));
                        }
                        
                    };
                    // Clearing before adding keeps one handler per container; otherwise each
                    // reload would add another and a single tap would push the page several times.
                    cntEventPackage.GestureRecognizers.Clear();
                    cntEventPackage.GestureRecognizers.Add(tapGestureRecognizer);
                }

                if (scorerPackage != null)
				{
                    cntScorerPackage.BindingContext = scorerPackage;
                    cntScorerPackage.IsVisible = true;

                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    // Sends the approval request for this event with a wait popup, then shows the
                    // thank-you page.
                    tapGestureRecognizer.Tapped += async (s3, e3) => {
                        await Navigation.PushPopupAsync(new WaitPage("Sending Request"), true);
                        await WebService.ApprovalScorer(User.Current.Email, event_.EventID);
                        await Navigation.PopPopupAsync(true);
                        await Navigation.PushAsync(new ApprovalThankYouPage());
                    };
                    cntScorerPackage.GestureRecognizers.Clear();
                    cntScorerPackage.GestureRecognizers.Add(tapGestureRecognizer);
                }
            }
        }

        void Season_SelectedIndexChanged(object sender, EventArgs e)
        {
			// The guard skips an index of -1, which means no item is selected.
			if (pkrSeason.SelectedIndex >= 0) {
				selectedSeason = seasons[pkrSeason.SelectedIndex];
			}
        }

        async void Continue_Clicked(object sender, EventArgs e)
        {
            // A null selectedSeason makes the next page show the packages of every season.
            await Navigation.PushAsync(new TicketPurchasePackagePage(extendedPackages, followingGolfer, selectedSeason));
        }

		async void NotNow_Clicked(object sender, EventArgs e)
		{
            // Opened from an event the page is a modal; from the menu or "Buy a Ticket" it is the
            // main page's detail, which is closed by rebuilding the main page.
            if (Navigation.ModalStack.Count > 0) {
                await Navigation.PopModalAsync();
            } else {
                App.CurrentApp.FromMain = false;
                Application.Current.MainPage = new MainPage();
            }
		}

        /// <summary>
        /// Opens another instance of this page in season mode so the user can browse multi-event
        /// packages.
        /// </summary>
        async void Additional_Clicked(object sender, EventArgs e)
		{
            await Navigation.PushAsync(new TicketPurchasePageExtended(null, seasonEnabled));
		}
    }
}
