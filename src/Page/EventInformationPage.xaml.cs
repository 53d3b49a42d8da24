/*
 * Loads an event's information and rules from the web service and shows each as HTML in its own
 * web view. The constructor starts the load, and OnAppeared, called by EventTabbedPage when this
 * page becomes the visible tab, retries it while no result has been stored. Each load shows a wait
 * popup, awaits the service and then hands the response to ProcessGetEventInfoResponse, which
 * stores it and fills both views.
 */
using CYDEVEX.Extensions;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventInformationPage : ContentPage, IApperable
    {
        private Event event_;
        private EventInfo eventInfo;
        public EventInformationPage(Event event_)
        {
            InitializeComponent();

            this.event_ = event_;
            if (this.event_ != null)
            {
                Title = event_.Name;
            }
            // eventInfo is still null on a new page, so the constructor always starts a load here.
            if (eventInfo == null)
            {
                GetEventInfo_Requested(this, EventArgs.Empty);
            }

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        public void OnAppeared()
        {
            // A stored response stops a fetch each time the tab reappears, so the service is
            // called again only while eventInfo is null.
            if (eventInfo == null)
            {
                GetEventInfo_Requested(this, EventArgs.Empty);
            }
        }

        private void ProcessGetEventInfoResponse(EventInfo response)
        {
            // Storing the response here is what OnAppeared and the constructor test to decide
            // whether to fetch again.
            eventInfo = response;

            webEventInfo.Source = new HtmlWebViewSource
            {
                Html = eventInfo.Info,
            };

            webEventRules.Source = new HtmlWebViewSource
            {
                Html = eventInfo.Rules
            };
        }

        /// <summary>
        /// Runs as async void without being awaited, so callers go on before the response arrives.
        /// </summary>
        private async void GetEventInfo_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching event information"), true);
            var response = await API.WebService.GetEventInfo(event_);
            // When the app has flagged a duplicate, the method stops here: the wait popup stays
            // pushed and the response is not applied.
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }
            await Navigation.PopPopupAsync(true);

            ProcessGetEventInfoResponse(response);
        }
    }
}
