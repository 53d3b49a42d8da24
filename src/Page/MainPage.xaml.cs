/*
 * Hosts the side menu and its detail page, and routes menu picks to pages. The master page's
 * profile click opens a modal editor on a clone of the current user. Opening the menu reloads its
 * items when the user has a current team but no listed item carries one. A selected item becomes
 * the new detail page; if the item is flagged MainPage, it instead logs out and replaces the app's
 * root page.
 */
using CYDEVEX.API;
using CYDEVEX.Model;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CYDEVEX.Extensions;
using Rg.Plugins.Popup.Extensions;

namespace CYDEVEX.Page
{
    public partial class MainPage : MasterDetailPage
    {
        private byte[] imageData;

        public MainPage()
	    {
	        InitializeComponent();


			pgMaster.ProfileClickedEventHandler += ProfileClickedEventHandler;
	        pgMaster.ListView.ItemSelected += OnItemSelected;

			this.IsPresentedChanged += MainPage_IsPresentedChanged;
	    }

		void MainPage_IsPresentedChanged (object sender, EventArgs e)
		{
			if (this.IsPresented && pgMaster.ListView.ItemsSource != null) {
				
				var items = pgMaster.ListView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<PageItem>;

				if (User.Current.CurrentTeam != null) {
					
					if (items.Count (p => p.CurrentTeam != null) == 0) {
						
						pgMaster.ReloadListItems ();
					}
				}
			}

		}

	    private void ProfileClickedEventHandler (object sender, EventArgs args)
	    {

			var page = new PrivateProfileEditPage (User.Clone (User.Current)).AsNavigationPage();

		    this.IsPresented = false;
		    this.Navigation.PushModalAsync(page);
	    }

		void OnItemSelected (object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as PageItem;

			if (item != null) {
				
				var content = default(ContentPage);
				
				// When league ticketing is on, Rankings leads to the ticket purchase page if the
				// user holds neither a league season ticket (TypeID 0) nor one with a nonzero
				// TaxonomyId for the league.
				if (item.Title == "Rankings" && App.CurrentApp.LeagueTicketingEnabled) {

					var leagueTicketSeasonCount = UserTicket.Current.Count (p => p.TypeID == 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);
					var leagueTicketDeepCount = UserTicket.Current.Count (p => p.TaxonomyId != 0 && p.TicketForID == App.CurrentApp.Theme.League.LeagueID);

					if (leagueTicketSeasonCount == 0 && leagueTicketDeepCount == 0) {
						
						content = new TicketPurchasePageExtended ();

						App.CurrentApp.FromMain = true;

					} else {

						// Needs a parameterless constructor. A TargetType that isn't a ContentPage
						// gives null, and then no navigation happens.
						content = Activator.CreateInstance (item.TargetType) as ContentPage;
					}

				} else if (item.CurrentTeam != null) {
					
					content = new GettingStartedTeamPage (item.CurrentTeam);

				} else {
					
					content = Activator.CreateInstance (item.TargetType) as ContentPage;
				}

				if (content != null) {

					if (item.MainPage) {

						WebService.Logout ();

						Xamarin.Forms.Application.Current.MainPage = content.AsNavigationPage ();

					} else {

						Detail = content.AsNavigationPage ();

						// Clearing the selection lets the same item be chosen again later.
						pgMaster.ListView.SelectedItem = null;

						IsPresented = false;
					}
				}
			}
        }
    }
}
