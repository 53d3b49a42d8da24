/*
 * Lets an event manager review each golfer's eligibility code for one event round and change it
 * with a picker, then send every row back to the web service. Rows are fetched once into items,
 * and the search builds searchedItems, which is what the list shows. Tapping a row stores it as
 * current and preselects its code. Picker changes write the full "CODE - Description" text into
 * the row, and Done trims each row back to the code before upload. Without a round the list is
 * never bound and Done just closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.API;
using CYDEVEX.Images;
using CYDEVEX.Model;

using Rg.Plugins.Popup.Services;

namespace CYDEVEX.Page
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventManagerOverrideEligibilityPage : ContentPage
	{
		Event event_;
		EventRound round;
		/// <summary>
		/// Full fetched list, which edits and the upload both use.
		/// </summary>
		List <EventRoundOverrideEligibility> items;
		/// <summary>
		/// The same list instance as items after a fetch or an empty search. It is a filtered copy
		/// while a search is active.
		/// </summary>
		List <EventRoundOverrideEligibility> searchedItems;
		EventRoundOverrideEligibility current;

		#region Initialization

		public EventManagerOverrideEligibilityPage (Event event_, EventRound round)
		{
			InitializeComponent ();

			this.event_ = event_;
			this.round = round;

			info.Source = ImageManager.Instance.CreateImageSource ("info", 100, 100);
			// Each entry reads "CODE - Description", and stored codes are matched against the text
			// before the dash.
			pkrEligibility.Items.Add ("DNS - Did Not Score");
			pkrEligibility.Items.Add ("DQ - Disqualified");
			pkrEligibility.Items.Add ("ELG - Eligible");
			pkrEligibility.Items.Add ("MC - Missed the Cut");
			pkrEligibility.Items.Add ("NS - No Show");
			pkrEligibility.Items.Add ("WD - Withdrew");
			pkrEligibility.Items.Add ("XTR - Extra Player");

			if (this.round != null) {
				FetchEventManagerOverrideEligibility ();
			} else {
				items = new List <EventRoundOverrideEligibility> ();
				searchedItems = new List <EventRoundOverrideEligibility> ();
			}
		}

		#endregion

		#region Data Fetching

		/// <summary>
		/// Async void: the constructor cannot await it, so items stays null until the service call
		/// returns.
		/// </summary>
		async void FetchEventManagerOverrideEligibility ()
		{
			await PopupNavigation.Instance.PushAsync (new WaitPage ("Fetching Seeds"));

			items = await WebService.GetEventRoundOverrideEligibility (this.event_.EventID, this.round.EventRoundID);
			searchedItems = items;

			await PopupNavigation.Instance.PopAsync ();

			lstPageItems.ItemsSource = searchedItems;
		}

		#endregion

		#region View Handling

		void PageItem_ItemSelected (object sender, EventArgs e)
		{
			// Grab the current golfer.

			EventRoundOverrideEligibility item = lstPageItems.SelectedItem as EventRoundOverrideEligibility;

			if (item != null) {
				current = item;

				string eligibility = item.Eligibility;
				if (eligibility == null) {
					eligibility = "ELG";
				} else {
					if (eligibility.Contains ("-")) {
						// IndexOf("-") - 1 also drops the space before the dash, so "DQ -
						// Disqualified" becomes "DQ".
						eligibility = eligibility.Substring (0, eligibility.IndexOf ("-") - 1);
					}
				}

				// Prefix match in picker order, so "DNS" selects "DNS - Did Not Score". A null
				// eligibility defaults to "ELG".
				String selected = pkrEligibility.Items.FirstOrDefault (p => p.StartsWith (eligibility));
				int index = pkrEligibility.Items.IndexOf (selected);

				if (index >= 0) {
					pkrEligibility.SelectedIndex = index;
				} else {
					// Codes matching no entry fall back to the first one, DNS.
					pkrEligibility.SelectedIndex = 0;
				}

				// Opens the picker so tapping a row goes straight to editing.
				pkrEligibility.Focus ();
			}

			// Clearing the selection lets the same row be tapped again. It re-raises ItemSelected
			// with null, which the null check skips.
			lstPageItems.SelectedItem = null;
		}

		void pkrEligibility_SelectedIndexChanged (object sender, EventArgs e)
		{
			// Setting SelectedIndex in PageItem_ItemSelected also raises this handler, after
			// current has been set there.
			current.Eligibility = (string) pkrEligibility.SelectedItem;
			// Finds the row in items by GolferRoundId and stores the same full picker text there.
			items.First (p => p.GolferRoundId == current.GolferRoundId).Eligibility = (string) pkrEligibility.SelectedItem;
		}

		void pkrEligibility_Focused (object sender, FocusEventArgs e)
		{

		}


		#endregion

		#region Navigation Handling

		void Cancel_Clicked (object sender, EventArgs e)
		{
			Navigation.PopModalAsync ();
		}

		async void Done_Clicked (object sender, EventArgs e)
		{
			// Without a round nothing was fetched, so there is nothing to upload.
			if (round == null) {
				await Navigation.PopModalAsync ();
				return;
			}

			// First, we need to clean off the appended description text.

			foreach (EventRoundOverrideEligibility item in items) {
				if (item.Eligibility != null && item.Eligibility.Contains ("-")) {
					// Same trim as on selection: "WD - Withdrew" becomes "WD", so the service
					// receives bare codes.
					item.Eligibility = item.Eligibility.Substring (0, item.Eligibility.IndexOf ("-") - 1);
				}
			}

			await PopupNavigation.Instance.PushAsync (new WaitPage ("Updating Eligibilities"));
			bool didExchange = await WebService.EventRoundOverrideEligibilityUpdate (this.event_.EventID, this.round.EventRoundID, items);
			await PopupNavigation.Instance.PopAsync ();

			// The service reports whether markers in the pairings were reassigned, and the manager
			// is told before the page closes.
			if (didExchange) {
				await DisplayAlert("Marker Assignments", "Please note that the markers in these pairings have been reassigned.", "OK");
				await Navigation.PopModalAsync ();
			} else {
				await Navigation.PopModalAsync ();
			}
		}

		void search_TextChanged (object sender, TextChangedEventArgs e)
		{
			string searchText = search.Text;

			if (String.IsNullOrEmpty (searchText)) {
				searchText = "";
			}

			// Lower-casing both sides makes the match on first name, last name and team name
			// case-insensitive.
			searchText = searchText.ToLower ();

			if (searchText == "") {
				searchedItems = items;
			} else {
				searchedItems =
					items.Where (p =>
						p.FirstName.ToLower ().Contains (searchText)
						|| p.LastName.ToLower ().Contains (searchText)
						|| p.TeamName.ToLower ().Contains (searchText)
					).ToList ();
			}

			lstPageItems.ItemsSource = searchedItems;
		}

		void info_Clicked (object sender, EventArgs e)
		{
			// Pushed onto the navigation stack, not shown modally.
			Navigation.PushAsync (new EventManagerOverrideEligibilityDescriptionPage ());
		}


		#endregion
	}
}
