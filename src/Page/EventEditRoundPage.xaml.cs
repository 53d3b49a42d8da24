/*
 * Reloads an event's rounds, picks out the one this page was opened for, and shows whether it is
 * open on a switch; flipping the switch sends the new state to the web service. The constructor
 * starts the fetch. The response handler replaces the round with the fresh copy and only then
 * hooks up the toggle handler. The switch is inverted: on means closed.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using CYDEVEX.API;
using CYDEVEX.Theme;

namespace CYDEVEX.Page
{
    public partial class EventEditRoundPage : ContentPage
    {
        Event event_;
        EventRound round;
        IEnumerable<EventRound> eventRounds;
        public EventEditRoundPage(Event event_, EventRound round)
        {
            InitializeComponent();

            this.round = round;
            this.event_ = event_;

            Title = round.Title;

            NavigationPage.SetBackButtonTitle(this, "Rounds");
            imgIcon.Source = this.event_.ImageUrl;
            lblTitle.Text = this.event_.Name;
            lblDate.Text = this.event_.Date;
            lblCourse.Text = this.event_.CourseNames;
            lblIdentifier.Text = string.Format("Event code: {0}", this.event_.EventID);

            // The fetch is async void, so the constructor returns before any rounds arrive.
            GetEventRounds_Requested(this.event_, null);
        }

        private void ProcessGetEventRoundsResponse(IEnumerable<EventRound> response)
        {
            eventRounds = response;

            // Matches by EventRoundID; First throws if the refreshed list lacks this round.
            round = (eventRounds.First<EventRound>(p => p.EventRoundID == round.EventRoundID));

            if (round.IsOpen == true)
            {
                switchRoundOpen.IsToggled = false;
                lblRoundOpen.Text = "Open";
            }
            else
            {
                lblRoundOpen.Text = "Closed";
                switchRoundOpen.IsToggled = true;
            }

            // Subscribing after IsToggled is set keeps the initial state from triggering a server
            // update.
            switchRoundOpen.Toggled += switchRoundOpen_Toggled;
        }

        async void GetEventRounds_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching round information"), true);

            IEnumerable<EventRound> response = await WebService.GetEventRounds(this.event_);
            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }

            await Navigation.PopPopupAsync(true);

            ProcessGetEventRoundsResponse(response);
        }

        async void switchRoundOpen_Toggled(object sender, ToggledEventArgs e)
        {
            // The switch on means closed, so a switch that is off maps to IsOpen true.
            this.round.IsOpen = !switchRoundOpen.IsToggled;
            await Navigation.PushPopupAsync(new WaitPage("Updating round"), true);
            await WebService.ToggleRound(this.round.EventRoundID, this.round.IsOpen,this.round.QR);
            await Navigation.PopPopupAsync(true);
            // The label changes only after the service call and popup removal have finished.
            if (round.IsOpen == true)
            {
                lblRoundOpen.Text = "Open";
            }
            else
            {
                lblRoundOpen.Text = "Closed";
            }
        }
    }
}
