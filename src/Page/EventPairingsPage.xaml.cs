/*
 * Shows the pairings of one event round in a list that can be searched, sorted and refreshed, and
 * opens a pace scorecard or an attest page for a chosen pairing. The constructor wires up the sort
 * buttons and starts the fetch. The fetch hands the service's result to
 * ProcessGetEventRoundPairingsResponse, which stores it in eventRoundPairings and fills the list.
 * Search filters that stored set, while the sort buttons re-sort whatever the list currently
 * shows, so a search filter survives a sort change. Apart from the attest path, the list is filled
 * through Sort, which reads the shared SortBy state.
 */
using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.View;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    public partial class EventPairingsPage : ContentPage
    {
        private EventRound eventRound;
        /// <summary>
        /// The fetched pairings, or in attest mode the signed-in golfer's subset; search always
        /// filters this set rather than what the list currently shows.
        /// </summary>
        private IEnumerable<EventRoundPairing> eventRoundPairings;
		private bool isAttest = false;
		/// <summary>
		/// Shared sort key and direction; the four sort buttons use it as binding context and every
		/// Sort call reads it.
		/// </summary>
		private EventPairingSortBy SortBy;

        public EventPairingsPage(EventRound eventRound, bool isAttest = false)
        {
            InitializeComponent();

            this.eventRound = eventRound;
			this.SortBy = new EventPairingSortBy();
			this.isAttest = isAttest;
			// Gives the sort buttons the shared SortBy as binding context, so any bindings on them
			// read the current sort state.
			btnSortHole.BindingContext = SortBy;
			btnSortTime.BindingContext = SortBy;
			btnSortThru.BindingContext = SortBy;
			btnSortPace.BindingContext = SortBy;

			// Taps on the sort buttons are routed to the same handlers as their click events.
			var tapGestureRecognizerBtnHole = new TapGestureRecognizer();
			tapGestureRecognizerBtnHole.Tapped += (s, e) => {
				BtnSortHole_Clicked(s, e);
			};
			var tapGestureRecognizerBtnTime = new TapGestureRecognizer();
			tapGestureRecognizerBtnTime.Tapped += (s, e) => {
				BtnSortTime_Clicked(s, e);
			};
			var tapGestureRecognizerBtnThru = new TapGestureRecognizer();
			tapGestureRecognizerBtnThru.Tapped += (s, e) => {
				BtnSortThru_Clicked(s, e);
			};
			var tapGestureRecognizerBtnPace = new TapGestureRecognizer();
			tapGestureRecognizerBtnPace.Tapped += (s, e) => {
				BtnSortPace_Clicked(s, e);
			};

			btnSortHole.GestureRecognizers.Add(tapGestureRecognizerBtnHole);
			btnSortTime.GestureRecognizers.Add(tapGestureRecognizerBtnTime);
			btnSortThru.GestureRecognizers.Add(tapGestureRecognizerBtnThru);
			btnSortPace.GestureRecognizers.Add(tapGestureRecognizerBtnPace);

			// With an empty back-button title, pages pushed from here show no title text on their
			// back button.
			NavigationPage.SetBackButtonTitle(this, string.Empty);

			if (this.eventRound.Event != null)
            {
                this.Title = this.eventRound.Event.Name;
            }

            // The handler is async void, so the constructor returns before the pairings arrive and
            // the list stays empty until the fetch completes.
            GetEventRoundPairings_Requested(this, EventArgs.Empty);
        }

        private void ProcessGetEventRoundPairingsResponse(IEnumerable<EventRoundPairing> response)
        {
            this.eventRoundPairings = response;

            List<EventRoundPairing> pairings = new List<EventRoundPairing>();
			// Attest mode keeps only pairings where one golfer string contains both the signed-in
			// first and last name, lower-cased. It returns before sorting, so this list keeps the
			// order the service gave; it also becomes the set that the search filters.
			if (isAttest && eventRound.Event?.IsGolferAttest == true)
			{
				string firstName = User.Current.FirstName.ToLower().Trim();
				string lastName = User.Current.LastName.ToLower().Trim();

				foreach (var pairing in eventRoundPairings)
				{
					foreach (string golfer in pairing.Golfers)
					{
						string golferName = golfer.ToLower();
						if (golferName.Contains(firstName) && golferName.Contains(lastName))
						{
							pairings.Add(pairing);
						}
					}
				}
				this.eventRoundPairings = pairings;
				lstPairings.ItemsSource = pairings;
				return;
			}
			else if (eventRound.Event?.SecureScoring == true)
			{
			}

			// Outside attest mode the full fetched set is shown in the current sort order.
			lstPairings.ItemsSource = Sort(eventRoundPairings);
		}

		//-------------------
		// Get Pairings from Event
		//-------------------

		private async void GetEventRoundPairings_Requested(object sender, EventArgs e)
        {
            // The wait popup is pushed before the service call and popped only after the call
            // returns.
            await Navigation.PushPopupAsync(new WaitPage("Fetching event pairings"));
            IEnumerable<EventRoundPairing> response = await WebService.GetEventRoundPairings(this.eventRound);
			
			//---------- Check for Duplicate--------------
			if (App.CurrentApp.DuplicateFound)
			{
				return;
			}

			await Navigation.PopPopupAsync();
            this.ProcessGetEventRoundPairingsResponse(response);
            // Ends the pull-to-refresh spinner, both after a refresh and after the first load.
            lstPairings.IsRefreshing = false;
        }

        //------------
        // Search bar
        //------------

        private void Search_TextChanged(object sender, EventArgs e)
        {
            string query = this.sbPairings.Text;

            if (!string.IsNullOrWhiteSpace(query))
            {
                // Filters from the fetched set (in attest mode, the attest subset), then sorts, so
                // the active sort order survives each keystroke.
                this.lstPairings.ItemsSource = Sort(eventRoundPairings.Where(p => p.Matches(query)));
            }
            else
            {
                this.lstPairings.ItemsSource = Sort(eventRoundPairings);
            }
        }

        //---------
        // Refresh
        //---------

        private void RefreshPage(object sender, EventArgs e)
        {
            // Passing null args is fine because the handler never reads them.
            GetEventRoundPairings_Requested(this, null);
        }

        //----------------
        // Select a pairing
        //----------------

        private async void Pairing_ItemSelected(object sender, EventArgs e)
        {
            // Clearing the selection at the end raises ItemSelected again with no item, and this
            // check turns that second pass into a no-op.
            if (lstPairings.SelectedItem != null)
            {
                EventRoundPairing pairing = (EventRoundPairing)lstPairings.SelectedItem;
                if (pairing != null)
                {
                    // Attest mode opens the attest page directly; otherwise the pace scorecard is
                    // fetched, and if the service returns none the user stays on this page.
                    if (isAttest)
                    {
                        var page = new EventAttestPage(pairing);
                        await Navigation.PushAsync(page);
                    }
                    else
                    {
                        await Navigation.PushPopupAsync(new WaitPage("Fetching scorecard"));
                        EventPairingPaceScorecard paceScorecard = await WebService.GetEventPairingPaceScorecard(pairing.EventRoundPairingID);
                        await Navigation.PopPopupAsync();

                        if (paceScorecard != null)
                        {
                            await Navigation.PushAsync(new EventScorecardPacePage(paceScorecard));
                        }
                    }
                }
            }

            // Clearing the selection lets the same row be tapped again.
            lstPairings.SelectedItem = null;
        }

        /// <summary>
        /// Opens the pace scorecard for the pairing carried in the tapped button's
        /// CommandParameter.
        /// </summary>
        public async void OnOutOfPositionTouched(object sender, EventArgs e)
        {
            if (((Button)sender).CommandParameter != null)
            {
                EventRoundPairing pairing = (EventRoundPairing)((Button)sender).CommandParameter;
                if (pairing != null)
                {
                    await Navigation.PushPopupAsync(new WaitPage("Fetching scorecard"));
                    EventPairingPaceScorecard paceScorecard = await WebService.GetEventPairingPaceScorecard(pairing.EventRoundPairingID);
                    await Navigation.PopPopupAsync();

                    if(paceScorecard != null)
                    {
                        Navigation.PushAsync(new EventScorecardPacePage(paceScorecard));
                    }
                }
            }
        }

		//
		// Sorting
		//
		public void BtnSortHole_Clicked(object sender, EventArgs e)
		{
			// Tapping the active key again flips the direction, and tapping a new key starts
			// ascending. For example, tapping Hole, Hole, then Time gives hole ascending, then
			// hole descending, then time ascending.
			if (SortBy.Sort != EventPairingSortBy.SortBy.Hole)
			{
				SortBy.Desc = false;
			}
			else
			{
				SortBy.Desc = !SortBy.Desc;
			}
			SortBy.Sort = EventPairingSortBy.SortBy.Hole;
			// Re-sorts what the list shows now, so an active search filter is kept.
			lstPairings.ItemsSource = Sort((IEnumerable<EventRoundPairing>)lstPairings.ItemsSource);
		}

		public void BtnSortTime_Clicked(object sender, EventArgs e)
		{
			// Same toggle rule as the hole button, keyed on start time.
			if (SortBy.Sort != EventPairingSortBy.SortBy.StartTime)
			{
				SortBy.Desc = false;
			}
			else
			{
				SortBy.Desc = !SortBy.Desc;
			}
			SortBy.Sort = EventPairingSortBy.SortBy.StartTime;
			lstPairings.ItemsSource = Sort((IEnumerable<EventRoundPairing>)lstPairings.ItemsSource);
		}

		public void BtnSortThru_Clicked(object sender, EventArgs e)
		{
			// Same toggle rule, keyed on Thru.
			if (SortBy.Sort != EventPairingSortBy.SortBy.Thru)
			{
				SortBy.Desc = false;
			}
			else
			{
				SortBy.Desc = !SortBy.Desc;
			}
			SortBy.Sort = EventPairingSortBy.SortBy.Thru;			
			lstPairings.ItemsSource = Sort((IEnumerable<EventRoundPairing>)lstPairings.ItemsSource);
		}

		public void BtnSortPace_Clicked(object sender, EventArgs e)
		{
			// Same toggle rule, keyed on Pace.
			if (SortBy.Sort != EventPairingSortBy.SortBy.Pace)
			{
				SortBy.Desc = false;
			}
			else
			{
				SortBy.Desc = !SortBy.Desc;
			}
			SortBy.Sort = EventPairingSortBy.SortBy.Pace;
			lstPairings.ItemsSource = Sort((IEnumerable<EventRoundPairing>)lstPairings.ItemsSource);
		}

		public IEnumerable<EventRoundPairing> Sort(IEnumerable<EventRoundPairing> pairings)
		{
			// Copies the input to a new list and sorts it ascending with the comparer for the
			// current key. If the key matches none of the four, the input order is kept. List.Sort
			// is not stable, so pairings that compare equal may swap places between calls.
			List<EventRoundPairing> list = pairings.ToList<EventRoundPairing>();

			if (SortBy.Sort == EventPairingSortBy.SortBy.Hole)
			{
				list.Sort(CompareHole);
			} else if (SortBy.Sort == EventPairingSortBy.SortBy.StartTime)
			{
				list.Sort(CompareStartTime);
			} else if (SortBy.Sort == EventPairingSortBy.SortBy.Thru)
			{
				list.Sort(CompareThru);
			} else if (SortBy.Sort == EventPairingSortBy.SortBy.Pace)
			{
				list.Sort(ComparePace);
			}
			
			// Descending is produced by reversing the ascending result.
			if (SortBy.Desc)
			{
				list.Reverse();
			}
			return list;
		}
		private int CompareHole(EventRoundPairing a, EventRoundPairing b)
		{
			int holeA;
			int holeB;

			// Strip of any letter / got to do this as sometimes pairings have numbering like 1A, 2A, 3A.
			string holeAString = new string(a.Hole.Where(p => Char.IsDigit(p)).ToArray());
			string holeBString = new string(b.Hole.Where(p => Char.IsDigit(p)).ToArray());

			int.TryParse(holeAString, out holeA);
			int.TryParse(holeBString, out holeB);

			return holeA.CompareTo(holeB);
		}
		private int CompareStartTime(EventRoundPairing a, EventRoundPairing b)
		{
			// A time that fails to parse is left at DateTime.MinValue, so it sorts before every
			// real time when ascending. Parsing uses the device's current culture.
			DateTime.TryParse(a.Time, out DateTime aTime);
			DateTime.TryParse(b.Time, out DateTime bTime);
			return aTime.CompareTo(bTime);
		}

		private int CompareThru(EventRoundPairing a, EventRoundPairing b)
		{
			int thruA = 0;
			int thruB = 0;

			// An empty Thru ranks below everything, and "F", in any case and with any surrounding
			// spaces, ranks above everything.
			if (string.IsNullOrEmpty(a.Thru))
			{
				thruA = Int32.MinValue;
			}
			else if (a.Thru.Trim().ToUpper() == "F")
			{
				thruA = Int32.MaxValue;
			}
			if(string.IsNullOrEmpty(b.Thru))
			{
				thruB=Int32.MinValue;
			}
			else if (b.Thru.Trim().ToUpper() == "F")
			{
				thruB = Int32.MaxValue;
			}
			return thruA.CompareTo(thruB);
		}

		private int ComparePace(EventRoundPairing a, EventRoundPairing b)
		{
			// Smaller AverageSeconds comes first, before any reversal for descending.
			return a.AverageSeconds.CompareTo(b.AverageSeconds);
		}
	}
}
