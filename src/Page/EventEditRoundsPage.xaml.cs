/*
 * Lists the rounds of an event fetched from the web service and opens the round edit page for a
 * tapped round. The constructor starts the fetch behind a wait popup, and the response becomes the
 * list's items source.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using CYDEVEX.API;
using CYDEVEX.Theme;

namespace CYDEVEX.Page
{
    public partial class EventEditRoundsPage : ContentPage
    {
        Event event_;
        IEnumerable<EventRound> eventRounds;

        public EventEditRoundsPage(Event event_)
        {
            InitializeComponent();

            this.event_ = event_;

            NavigationPage.SetBackButtonTitle(this, "Edit Event");
            imgIcon.Source = this.event_.ImageUrl;
            lblTitle.Text = this.event_.Name;
            lblDate.Text = this.event_.Date;
            lblCourse.Text = this.event_.CourseNames;
            lblIdentifier.Text = string.Format("Event code: {0}", this.event_.EventID);

            // Runs async without being awaited, so the list stays empty until the response
            // arrives.
            GetEventRounds_Requested(this, EventArgs.Empty);
        }
        private void ProcessGetEventRoundsResponse(IEnumerable<EventRound> response)
        {
            this.eventRounds = response;
            lstRounds.ItemsSource = this.eventRounds;
        }

        async void GetEventRounds_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event rounds"), true);

            IEnumerable<EventRound> response = await WebService.GetEventRounds(this.event_);
            // When a duplicate is flagged, the method returns before popping the wait popup or
            // filling the list.
            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            ProcessGetEventRoundsResponse(response);
        }

        private void Round_ItemSelected(object sender, EventArgs e)
        {
            EventRound round = lstRounds.SelectedItem as EventRound;
            if (round != null)
            {
                // Records the chosen round's ID on the round's own Event object before the edit
                // page opens.
                round.Event.LastEventRoundID = round.EventRoundID;
                Navigation.PushAsync(new EventEditRoundPage(this.event_, round));
            }

            // Clearing the selection allows the same row to be tapped again.
            lstRounds.SelectedItem = null;
        }
    }
}
