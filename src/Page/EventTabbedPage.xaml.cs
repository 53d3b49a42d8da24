/*
 * Builds the tab set for one event, with Home, Pairings, optional Score and Attest or Unlock, and
 * Leaderboard, in the same order as EventPage's menu, and opens the requested tab. Whenever the
 * first tab is chosen, the whole app root is replaced by a new MainPage showing EventPage. Picking
 * any other tab notifies its page through IApperable so it can refresh.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventTabbedPage : TabbedPageExtended
    {
        private Model.Event event_;
        /// <summary>
        /// initialTabPageIndex is a child index. The tab order is Home, Pairings, then Score, Attest
        /// or Unlock when present, then Leaderboard.
        /// </summary>
        public EventTabbedPage(Model.Event event_, int initialTabPageIndex)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            SelectedTabColor = App.CurrentApp.Theme.ActionColor;
            Title = event_.Name;
            if (event_.CanScore)
            {
              Children.Add(new EventPage(event_).AsNavigationPage("Home", "event_home.png"));
              Children.Add(new EventRoundsPage(event_).AsNavigationPage("Pairings", "pairings.png"));
              Children.Add(new EventRoundsScorePage(event_).AsNavigationPage("Score", "score_round.png"));
              if(event_.CanAttest)
              {
                Children.Add(new EventRoundsPage(event_, true).AsNavigationPage("Attest", "score_round.png"));
              }

              Children.Add(new EventLeaderboardsPage(event_).AsNavigationPage("Leaderboard", "leaderboard.png"));

            }
            else
            {
              Children.Add(new EventPage(event_).AsNavigationPage("Home", "event_home.png"));
              Children.Add(new EventRoundsPage(event_).AsNavigationPage("Pairings", "pairings.png"));
              
              if(event_.CanAttest || event_.CanManagerAttest)
              {
                // One tab serves both roles: its label is Attest when the user can attest, or
                // Unlock when only manager unlock is allowed.
                Children.Add(new EventRoundsPage(event_, true).AsNavigationPage(event_.CanAttest ? "Attest" : "Unlock", "score_round.png"));
              }
              
              Children.Add(new EventLeaderboardsPage(event_).AsNavigationPage("Leaderboard", "leaderboard.png"));

              // For non-scoring events an index of 4 means Leaderboard and is mapped to the last
              // tab; with Home, Pairings and Leaderboard that gives index 2.
              if(initialTabPageIndex == 4)
              {
                initialTabPageIndex = Children.Count - 1;
              }
            }
            // event_ must be set before the handler call below, which builds a new EventPage from
            // it when tab 0 is selected.
            this.event_ = event_;

            CurrentPage = Children[initialTabPageIndex];
            // Called once by hand for the opening tab, then subscribed for later changes, so the
            // handler runs for the initial tab too.
            Handle_CurrentPageChanged(this, EventArgs.Empty);
            CurrentPageChanged += Handle_CurrentPageChanged;

            BarTextColor = App.CurrentApp.Theme.ActionColor;
        }

        void Handle_CurrentPageChanged(object sender, System.EventArgs e)
        {
            var navPage = CurrentPage as NavigationPage;
            
            // Selecting Home leaves the tabbed view: the app root becomes a new MainPage whose
            // detail is a NavigationPage showing EventPage in theme colors.
            if (Children.IndexOf(this.CurrentPage) == 0)
            {
                MainPage mainPage = new MainPage();
                App.Current.MainPage = mainPage;
                Xamarin.Forms.NavigationPage np = new Xamarin.Forms.NavigationPage(new EventPage(event_));
                np.BarBackgroundColor = App.CurrentApp.Theme.ActionColor;
                np.BarTextColor = Color.White;
                mainPage.Detail = np;
            }
            else if (navPage != null)
            {
                IApperable appearableCurrentPage = navPage.CurrentPage as IApperable;
                if (appearableCurrentPage != null)
                {
                    // Lets pages such as EventInformationPage fetch data again each time their tab
                    // is shown.
                    appearableCurrentPage.OnAppeared();
                }
            }
        }
    }
}
