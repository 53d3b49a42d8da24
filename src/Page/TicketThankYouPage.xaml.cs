/*
 * Confirms a ticket purchase with text chosen by package id, then sends the user back into the app
 * on a fresh MainPage. The back button is hidden, so Next is the way to leave this page. When the
 * purchased package belongs to an event, Next opens that event's EventPage inside the new
 * MainPage.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketThankYouPage : ContentPage
    {
        private CYDEVEX.Model.Ticket ticket;
        private bool seasonEnabled;
        public TicketThankYouPage(CYDEVEX.Model.Ticket ticket, bool seasonEnabled)
        {
            InitializeComponent();

            this.ticket = ticket;
            this.seasonEnabled = seasonEnabled;
            this.Title = CYDEVEX.Model.Ticket.TicketTitle(this.ticket.Package.PackageID);

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasBackButton(this, false);

            // Package id 10 shows the package's validity dates, id 1 names the event the ticket is
            // for, and any other id is described as a regular season ticket for the current
            // league.
            if(this.ticket != null && this.ticket.Package != null && this.ticket.Package.PackageID == 10)
            {
                lblText1.Text = $"Your purchase is complete and your ticket is valid from {this.ticket.Package.StartDate} to {this.ticket.Package.EndDate}.";
                lblText2.Text = "";
                lblText3.Text = "The setup and scoring of events is the responsibility of organization hosting the event. Please contact the event host with questions or concerns.";
            }
            else if(this.ticket != null && this.ticket.Package != null && this.ticket.Package.PackageID == 1)
            {
                lblText1.Text = $"Your event ticket will give you full access to the {this.ticket.Package.Event.Name} pairings, leaderboards, scorecards, and more.";
                lblText2.Text = "";
                lblText3.Text = "The setup and scoring of this event is the responsibility of organization hosting the event. Please contact the event host with questions or concerns.";
            }
            else
            {
                lblText1.Text = $"Your regular season ticket will give you access to all {App.CurrentApp.Theme.League.LongName} golf events, pairings, leaderboards, scorecards, and more.";
                lblText2.Text = "";
                lblText3.Text = "The setup and scoring of events is the responsibility of organization hosting the event. Please contact the event host with questions or concerns.";
            }
        }

        private async void Next_Clicked(object sender, EventArgs e)
        {
            MainPage mainPage = App.Current.MainPage as MainPage;

            // When the root is already a MainPage this page was shown modally, so the modal is
            // popped first; otherwise the root is replaced directly.
            if(mainPage != null)
            {
                // The continuation of ContinueWith may run off the UI thread, so every page change
                // inside it goes through BeginInvokeOnMainThread.
                await Navigation.PopModalAsync().ContinueWith(t => {

                    if(ticket != null && ticket.Package != null && ticket.Package.Event != null)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            mainPage = new MainPage();
                            // EventPage is pushed onto the new MainPage's detail before the
                            // MainPage becomes the app root, so the event is on screen when the
                            // new root appears.
                            await mainPage.Detail.Navigation.PushAsync(new EventPage(ticket.Package.Event));
                            App.CurrentApp.MainPage = mainPage;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Without an event on the package, the user lands on a plain new
                            // MainPage.
                            App.CurrentApp.MainPage = new MainPage();
                        });
                    };
                });
            }
            else
            {
                App.Current.MainPage = new MainPage();
            }
        }
    }
}
