//RankingsPage.xaml.cs

/*
 * Rankings page
 */

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class RankingsPage : ContentPage
    {
        /// <summary>
        /// Shows league rankings in a list and lets the user change the filters behind them. The
        /// constructor adds an info toolbar button, wires the filter button and starts
        /// Rankings_Requested, which loads the filter definitions, then the rankings for their
        /// defaults, and fills the view through ConfigureView2. The filter page gets
        /// RankingFiltersV2Updated as a callback, which stores the chosen filter and reloads the
        /// rankings the same way. RankingFiltersUpdated and ConfigureView do the same job for the
        /// RankingInfo model, and each fetch runs behind a WaitPage popup.
        /// </summary>
        private Model.RankingInfo rankingInfo;
        private CYDEVEX.Model.RankingInfoV2 rankingInfoV2;
        private Model.RankingFilter filter;
        private bool isRefreshing = false;
        /// <summary>
        /// Set while the filter page is being opened, so a second tap returns at once instead of
        /// opening another one.
        /// </summary>
        private bool isDisplayingFilters = false;

        public RankingsPage()
        {
            InitializeComponent();

            // Pages pushed from here show their back button without this page's title.
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            var infoItem = new ToolbarItem
            {
                IconImageSource = CYDEVEX.Images.ImageManager.Instance.CreateImageSource("info_white", 24, 24, true), Priority = 0
            };
            infoItem.Clicked +=
                async (sender, e) => { await Navigation.PushAsync(new RatingCalculationPage()); };
            ToolbarItems.Add(infoItem);
            
            btnFilter.GestureRecognizers.Add(new TapGestureRecognizer(async sender =>
            {
                if (this.isDisplayingFilters)
                {
                    return;
                }
                this.isDisplayingFilters = true;
                await Navigation.PushPopupAsync(new WaitPage("Fetching filters"));
                RankingFiltersPage rankingFiltersPage = new RankingFiltersPage(App.CurrentApp.Theme.League, filter,
                    RankingFiltersV2Updated);
                await Navigation.PushModalAsync(rankingFiltersPage.AsNavigationPage(null, null));
                this.isDisplayingFilters = false;
            }));

            btnFilter.Source = CYDEVEX.Images.ImageManager.Instance.CreateImageSource("filter", 100, 100, false);
            // Rankings_Requested is async void, so the constructor returns before the rankings
            // arrive and the fetch finishes in the background.
            Rankings_Requested(this, EventArgs.Empty);
        }
        
        

        private async void Rankings_Requested(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching rankings"));
            // The filters are fetched first because the rankings request is built from their
            // FilterDefaults.
            this.filter = await API.WebService.LeagueRankingsFiltersV2(App.CurrentApp.Theme.League, null);
            this.rankingInfoV2 =
                await API.WebService.LeagueRankingsV2(App.CurrentApp.Theme.League, filter.FilterDefaults);
            this.ConfigureView2();
            await Navigation.PopPopupAsync();
        }

        private async Task RankingFiltersV2Updated(Model.RankingFilter rankingFilter)
        {
            this.filter = rankingFilter;
            await Navigation.PushPopupAsync(new WaitPage("Fetching rankings"));
            this.rankingInfoV2 =
                await API.WebService.LeagueRankingsV2(App.CurrentApp.Theme.League, filter.FilterDefaults);
            this.ConfigureView2();
            await Navigation.PopPopupAsync();
        }

        private async Task RankingFiltersUpdated(Model.RankingInfo rankingInfoUpdated)
        {
            this.rankingInfo = rankingInfoUpdated;
            isRefreshing = true;
            await Navigation.PushPopupAsync(new WaitPage("Fetching rankings"));
            this.rankingInfo = await API.WebService.LeagueRankings(this.rankingInfo, App.CurrentApp.Theme.League, false, 0);
            // When App.CurrentApp.DuplicateFound is true, the method returns right after the
            // fetch, before the list, the scroll position or the labels are updated.
            if (App.CurrentApp.DuplicateFound == true)
            {
                return;
            }

            await Navigation.PopPopupAsync();
            lstRankings.ItemsSource = this.rankingInfo.Rankings;
            if (this.rankingInfo.Rankings != null && this.rankingInfo.Rankings.Count > 0)
            {
                // Without animation, the list moves to its first entry so new results start at the
                // top.
                lstRankings.ScrollTo(this.rankingInfo.Rankings.First(), ScrollToPosition.Center, false);
            }

            this.ConfigureView();
            isRefreshing = false;
        }

        public async void ListRanking_Appearing(object sender, ItemVisibilityEventArgs e)
        {
        }

        private void ConfigureView()
        {
            this.lblFilters.Text = Page.RankingFiltersPage.RankingFiltersDisplayValue(this.rankingInfo);
            if (this.rankingInfo.Rankings != null && this.rankingInfo.Rankings.Count > 0)
            {
                // The column header follows the Type of the first ranking: "Individual" gives
                // "Player" and any other value gives "Team". An empty or null list leaves the
                // header unchanged.
                if (this.rankingInfo.Rankings.First().Type == "Individual")
                {
                    this.lblGridDescriptionType.Text = "Player";
                }
                else
                {
                    this.lblGridDescriptionType.Text = "Team";
                }
            }
        }

        private void ConfigureView2()
        {
            this.lblFilters.Text = Page.RankingFiltersPage.RankingFiltersV2DisplayValue(this.filter);
            // The header shows the default option of the filter named "Type". Without that filter
            // the header stays as it was, and without a default option it is set to null.
            if (this.filter.Items.FirstOrDefault(p => p.Name == "Type") != null)
            {
                this.lblGridDescriptionType.Text = this.filter.Items.FirstOrDefault(p => p.Name == "Type")
                    ?.Items.FirstOrDefault(p=>p.IsDefault)
                    ?.DisplayValue;
            }
            this.lstRankings.ItemsSource = this.rankingInfoV2.Rankings;
        }
    }

    public static class CollectionUtilities
    {
        /// <summary>
        /// Sorts in place by moving each item to its sorted index, so bound views see moves rather
        /// than a reset. For example, [3,1,2] sorts to [1,2,3]: step 0 moves 1 from index 1 to 0,
        /// giving [1,3,2], and step 1 moves 2 from index 2 to 1.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection) where T : IComparable
        {
            List<T> sorted = collection.OrderBy(x => x).ToList();
            for (int i = 0; i < sorted.Count(); i++) 
                collection.Move(collection.IndexOf(sorted[i]), i);
        }
    }
}
