/*
 * Shows the entries of one hole contest, sorted numerically by their value. Each time the page
 * appears it refetches the round scoring and replaces the contest field with the fresh copy of the
 * same contest. The toolbar "Add" item opens EventHoleContestEntryPage as a modal for a new entry.
 * Selecting a row opens the same page with that entry. Both pass the current contest field, so
 * once a refresh has run they pass the refreshed copy.
 */
using CYDEVEX.API;
using CYDEVEX.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    public partial class EventHoleContestEntriesPage : ContentPage
    {
        private List<HoleContest> holeContests = new List<HoleContest>();
        private EventGolferRoundScoring eventGolferRoundScoring;
        private int hole;
        private HoleContest contest;

        public EventHoleContestEntriesPage(EventGolferRoundScoring eventGolferRoundScoring, int hole, HoleContest contest)
        {
            InitializeComponent();

            this.eventGolferRoundScoring = eventGolferRoundScoring;
            this.contest = contest;
            this.hole = hole;

            this.Title = contest.Title;

            this.ToolbarItems.Add(new ToolbarItem("Add", "", async () =>
            {
                Xamarin.Forms.Page page = new EventHoleContestEntryPage(this.eventGolferRoundScoring, this.hole, this.contest).AsNavigationPage();

                await Navigation.PushModalAsync(page);
            }));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The fetch and sort run on a background task, so binding the list is sent back to the
            // main thread further down.
            Task.Run(async () =>
            {
                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, new WaitPage("Fetching latest entries"));
                EventGolferRoundScoring response = await WebService.GetEventGolferRoundScoring(eventGolferRoundScoring.EventRoundPairing);

                // When the app has flagged a duplicate, this returns before the wait popup is
                // popped and before the list is bound.
                if (App.CurrentApp.DuplicateFound)
                {
                    return;
                }

                await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(this.Navigation);

                // The list is only rebound when the response has contests and one of them has this
                // contest's Id. Otherwise the list keeps whatever it showed before.
                if (response.HoleContests != null && response.HoleContests.FirstOrDefault(p => p.Id == contest.Id) != null)
                {
                    contest = response.HoleContests.FirstOrDefault(p => p.Id == contest.Id);

                    if (contest.SortAscending)
                    {
                        // Values that don't parse as a double compare as 0. For example, "" and
                        // "abc" both sort as 0, so in ascending order they come after "-2" and
                        // before "1.5".
                        contest.Entries.Sort((a, b) => {
                            double.TryParse(a.Value, out double ad);
                            double.TryParse(b.Value, out double bd);

                            return ad.CompareTo(bd);
                        });
                    }
                    else
                    {
                        // Descending order compares numerically, so "12" comes before "3.5" even
                        // though it would come after it as a string.
                        contest.Entries.Sort((a, b) => {
                            double.TryParse(a.Value, out double ad);
                            double.TryParse(b.Value, out double bd);

                            return bd.CompareTo(ad);
                        });
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lstHoleContestEntries.ItemsSource = contest.Entries;
                    });
                }
            });
        }

        private async void HoleContestEntries_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            HoleContestEntry selectedContestEntry = lstHoleContestEntries.SelectedItem as HoleContestEntry;
            if (selectedContestEntry != null)
            {
                Xamarin.Forms.Page page = new EventHoleContestEntryPage(this.eventGolferRoundScoring, this.hole, this.contest, selectedContestEntry).AsNavigationPage();

                await Navigation.PushModalAsync(page);

                // Clearing the selection lets a tap on the same row raise ItemSelected again.
                lstHoleContestEntries.SelectedItem = null;
            }
        }
    }
}
