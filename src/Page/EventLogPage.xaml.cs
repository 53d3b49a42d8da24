/*
 * Loads an event's log items from the web service behind a wait popup, shows them in a
 * pull-to-refresh list, and filters the cached items in memory as the search text changes. Pulling
 * to refresh clears the search and fetches again. Selection is cleared at once, so tapping a row
 * only clears the highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

using CYDEVEX.Model;
using CYDEVEX.API;


namespace CYDEVEX.Page
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class EventLogPage : ContentPage
	{
		Event event_;
		/// <summary>
		/// Starts empty so a search typed before the first fetch finishes filters an empty list.
		/// </summary>
		List <EventLogItem> items = new List <EventLogItem> ();

		public EventLogPage (Event event_)
		{
			InitializeComponent ();

			this.event_ = event_;
			// Not awaited, so the constructor returns while the fetch runs.
			FetchEventLog ();
		}

		void search_TextChanged (object sender, TextChangedEventArgs e)
		{
			string searchText = search.Text;

			if (String.IsNullOrEmpty (searchText)) {
				searchText = "";
			}

			if (String.IsNullOrEmpty (searchText)) {
				lstPageItems.ItemsSource = items;
			} else {
				// Each item decides for itself whether it matches, through its Filter method, and
				// the service is not called again.
				List <EventLogItem> filteredItems = items.Where (p => p.Filter (searchText)).ToList ();
				lstPageItems.ItemsSource = filteredItems;
			}
		}

		async Task FetchEventLog ()
		{
			await PopupNavigation.Instance.PushAsync (new WaitPage ("Fetching event log"));

			items = await WebService.GetEventLogItems (this.event_.EventID);
			// When a duplicate is flagged, the method returns before the wait popup is popped and
			// before the list is bound.
			if (App.CurrentApp.DuplicateFound) {
				return;
			}

			await PopupNavigation.Instance.PopAsync ();

			lstPageItems.ItemsSource = items;
			// Ends the refresh spinner started by a pull in lstPageItems_Refreshing.
			lstPageItems.IsRefreshing = false;
		}

		void lstPageItems_Refreshing (object sender, EventArgs e)
		{
			// Clearing the search raises search_TextChanged, which rebinds the cached list until
			// the new fetch replaces it.
			search.Text = "";

			FetchEventLog ();
		}

		void lstPageItems_ItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			lstPageItems.SelectedItem = null;
		}
	}
}
