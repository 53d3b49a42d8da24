/*
 * Lists an event's rounds and, when one is picked, records it as the event's last chosen round. It
 * then opens the seeds or eligibility editor modally for that round, depending on the page type
 * given at construction.
 */
using System;
using System.Collections.Generic;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class EventManagerOverrideRoundsPage : ContentPage
    {
        public enum EventManagerOverrideRoundsPageType
        {
            Scores,
            Seeds,
            Eligibility

        }
        Event event_;
        List<EventRound> rounds;
        EventManagerOverrideRoundsPageType type;

        public EventManagerOverrideRoundsPage(Event event_, List<EventRound> rounds, EventManagerOverrideRoundsPageType type)
        {
            this.InitializeComponent();
            this.event_ = event_;
            this.rounds = rounds;
            this.type = type;

            lstRounds.ItemsSource = this.rounds;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        void Round_ItemSelected(object sender, EventArgs e)
        {
            if (lstRounds.SelectedItem is EventRound round)
            {
                // The choice is recorded through the round's own Event reference, not through the
                // event_ field.
                round.Event.LastEventRoundID = round.EventRoundID;
                // Scores has no case here, so a page built with that type records the round but
                // opens no editor.
                switch (type)
                {
                    case EventManagerOverrideRoundsPageType.Seeds:
                        // The push is not awaited, so the selection below is cleared while the
                        // modal is still opening.
                        Navigation.PushModalAsync(new EventManagerOverrideSeedsPage(event_, round).AsNavigationPage());
                        break;
                    case EventManagerOverrideRoundsPageType.Eligibility:
                        Navigation.PushModalAsync(new EventManagerOverrideEligibilityPage(event_, round).AsNavigationPage());
                        break;
                    
                }
            }

            lstRounds.SelectedItem = null;
        }
    }
}
