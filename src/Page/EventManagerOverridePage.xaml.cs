/*
 * Shows an event's header details and a menu of manager-override actions, then sends the chosen
 * action to the matching editor page. Choosing an item first loads the event's rounds from the web
 * service behind a wait popup. Seeds and Eligibility go through a round picker when there is more
 * than one round, or straight to a modal editor for that round otherwise. Scores sets the
 * manager-override flag on both the event and the current user before pushing the scores page, and
 * OnAppearing clears both flags whenever this page comes back into view.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

using System.Threading.Tasks;
using System.Linq;

namespace CYDEVEX.Page
{
    public partial class EventManagerOverridePage : ContentPage
    {
        Model.Event event_;

        public EventManagerOverridePage(Model.Event event_)
        {
            this.InitializeComponent();
            this.event_ = event_;

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            imgIcon.Source = this.event_.ImageUrl;
            lblTitle.Text = this.event_.Name;
            lblDate.Text = this.event_.Date;
            lblCourse.Text = this.event_.CourseNames;
            lblIdentifier.Text = $"Event code: {this.event_.EventID}";

            List<Model.PageItem> items = new List<Model.PageItem>();

            items.Add(new Model.PageItem() { Title = "Scores", Subtitle = "Edit scores for paired golfers" });
            // The Seeds entry is added only for seeded events, so the list holds either two or
            // three items.
            if (this.event_.IsSeeded)
            {
                items.Add(new Model.PageItem() { Title = "Seeds", Subtitle = "Modify the seed for paired golfers" });
            }
            items.Add(new Model.PageItem() { Title = "Eligibility", Subtitle = "Modify the eligibility status for paired golfers" });

            lstPageItems.ItemsSource = items;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing both flags here undoes what the Scores branch set before it navigated away,
            // once the user returns to this page.
            event_.IsManagerOverride = false;
            Model.User.Current.IsManagerOverride = false;
        }

        async void PageItem_ItemSelected(object sender, EventArgs e)
        {
            if (lstPageItems.SelectedItem is Model.PageItem item)
            {
                // Rounds are fetched for every selected item, including Scores, whose branch does
                // not use them.
                List<Model.EventRound> rounds = await FetchEventRounds();
                // Routing matches substrings of the titles set in the constructor, so renaming a
                // title there changes which branch runs.
                if (item.Title.Contains("Seed"))
                {
                    if (rounds.Count > 1)
                    {
                        await Navigation.PushAsync(new EventManagerOverrideRoundsPage(event_, rounds, EventManagerOverrideRoundsPage.EventManagerOverrideRoundsPageType.Seeds));
                    }
                    else
                    {
                        // With zero or one round, FirstOrDefault passes the single round or null;
                        // the seeds page treats a null round as an empty list with nothing to
                        // fetch.
                        await Navigation.PushModalAsync(new EventManagerOverrideSeedsPage(event_, rounds.FirstOrDefault()).AsNavigationPage());
                    }
                }
                else if (item.Title.Contains("Eligibility"))
                {
                    if (rounds.Count > 1)
                    {
                        await Navigation.PushAsync(new EventManagerOverrideRoundsPage(event_, rounds, EventManagerOverrideRoundsPage.EventManagerOverrideRoundsPageType.Eligibility));
                    }
                    else
                    {
                        await Navigation.PushModalAsync(new EventManagerOverrideEligibilityPage(event_, rounds.FirstOrDefault()).AsNavigationPage());
                    }
                }
                else if (item.Title.Contains("Scores"))
                {
                    event_.IsManagerOverride = true;
                    Model.User.Current.IsManagerOverride = true;
                    await Navigation.PushAsync(new EventRoundsScorePage(event_));
                }
            }
            // Clearing the selection lets the same item be chosen again; a null selection fails
            // the pattern test above, so no branch runs.
            lstPageItems.SelectedItem = null;
        }

        async Task<List<Model.EventRound>> FetchEventRounds()
        {
            WaitPage page = new WaitPage("Fetching event data");
            await Navigation.PushPopupAsync(page);

            IEnumerable<Model.EventRound> rounds = await API.WebService.GetEventRounds(event_);

            await Navigation.PopPopupAsync();

            return rounds.ToList();
        }
    }
}
