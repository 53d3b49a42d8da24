/*
 * Lists ticket packages in an "individual" group and a "family" group, optionally narrowed to one
 * season, and sends the chosen package to the next step according to its kind. The constructor
 * filters by SeasonId, splits the packages on their Group value and binds only the non-empty
 * groups to the list. On selection, PackageID 4 becomes a scorer-approval request, family packages
 * go to the family page, and the rest go to a follow-golfer page chosen by league type. Skip
 * leaves the flow by popping the modal or by rebuilding the main page.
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
    public partial class TicketPurchasePackagePage : ContentPage
    {
        /// <summary>
        /// Group type for the grouped list: the list itself holds the packages, Header is the group
        /// title, and Packages returns this same instance rather than a copy.
        /// </summary>
        public class PackageGroup : List<Package>
        {
            public string Header { get; set; }
            public List<Package> Packages => this;
        }

        IEnumerable<Package> extendedPackages;
        List<Package> filteredPackages;
        SeasonYear selectedSeason;
        bool seasonEnabled;
        FollowingGolfer followingGolfer;

        /// <summary>
        /// Passes a null season, which keeps every package unfiltered.
        /// </summary>
        public TicketPurchasePackagePage (IEnumerable<Package> extendedPackages, FollowingGolfer followingGolfer) : this(extendedPackages, followingGolfer, null)
		{
		}

        public TicketPurchasePackagePage (IEnumerable<Package> extendedPackages, FollowingGolfer followingGolfer, SeasonYear selectedSeason)
		{
            this.InitializeComponent ();
            this.extendedPackages = extendedPackages;
            this.followingGolfer = followingGolfer;
            this.selectedSeason = selectedSeason;

            Title = "Ticket Packages";
            txtWelcome.Text = "A ticket package grants access to multiple events and includes access to team and player rankings and statistics.";
            txtDescription.Text = $"A portion of your purchase will be used to fund golf in your state.  The {App.CurrentApp.Theme.League.ShortName} has parterned with quaraVex to offer this app.";

            if (this.selectedSeason != null) {
                // For example, a selected season with SeasonId 3 keeps only the packages whose
                // SeasonId is 3.
                filteredPackages = this.extendedPackages.Where(p => p.SeasonId == this.selectedSeason.SeasonId).ToList();
            } else {
                filteredPackages = this.extendedPackages.ToList();
            }

            List<PackageGroup> packageGroups = new List<PackageGroup>();
            // The lower-case comparison puts "Family" and "FAMILY" in the family group, and every
            // other value in the individual group; Group must be non-null on every package.
            var individualPackages = filteredPackages.Where(p => p.Group.ToLower() !=  "family").ToList();
            var groupPackages = filteredPackages.Where(p => p.Group.ToLower() == "family").ToList();

            // Add Packages into Groups
            var packageGroup1 = new PackageGroup();
            var packageGroup2 = new PackageGroup();
            packageGroup1.AddRange(individualPackages);
            packageGroup1.Header = "Individual Packages";
            packageGroup2.AddRange(groupPackages);
            packageGroup2.Header = "Family or Multiple User Packages";

            // Empty groups are left out so no header shows with nothing under it; if only family
            // packages exist, the list has a single group.
            if (packageGroup1.Count > 0) { packageGroups.Add(packageGroup1); }
            if (packageGroup2.Count > 0) { packageGroups.Add(packageGroup2); }

            lstPackages.ItemsSource = packageGroups;
         
        }

        async void Package_Selected(object sender, EventArgs e)
        {
            // The cast yields null when the selection is cleared, and the check below ignores that
            // case.
            Package selected = lstPackages.SelectedItem as Package;
            if (selected != null) {
				// The app's league is stamped on the package before it is handed to any following
				// page.
				selected.League = App.CurrentApp.Theme.League;

				// PackageID 4 is the scorer entry built by TicketPurchasePageExtended with its
				// Event set; instead of a purchase it sends an approval request for that event,
				// with a wait popup shown during the call.
				if (selected.PackageID == 4) {
                    await Navigation.PushPopupAsync(new WaitPage("Sending Request"), true);
                    await WebService.ApprovalScorer(User.Current.Email, selected.Event.EventID);
                    await Navigation.PopPopupAsync(true);
                    Navigation.PushAsync(new ApprovalThankYouPage());
                } else if (selected.Group.ToLower() == "family") {
					Navigation.PushAsync(new TicketFamilyPage(selected, seasonEnabled, followingGolfer));
				} else if(App.CurrentApp.Theme.LeagueType == LeagueType.GHIN || App.CurrentApp.Theme.LeagueType == LeagueType.AmateurJunior) {
					Navigation.PushAsync(new TicketFollowGolferPage(selected, seasonEnabled));
				} else 
                    Navigation.PushAsync(new TicketFollowGolferPage2(selected, seasonEnabled));

                // Clearing the selection lets the same row be chosen again after the user comes
                // back to this page.
                lstPackages.SelectedItem = null;
			}
        }

		private void Skip_Clicked(object sender, EventArgs e)
		{
			// Pops the modal only when there is one over an existing main page; otherwise the main
			// page is rebuilt and the FromMain flag is reset.
			if (Application.Current.MainPage is MainPage && Navigation.ModalStack.Count > 0 && !App.CurrentApp.FromMain) {
				Navigation.PopModalAsync();
			} else {
				App.CurrentApp.FromMain = false;
				Application.Current.MainPage = new MainPage();
			}
		}
	}
}
