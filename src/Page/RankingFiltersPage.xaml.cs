using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class RankingFiltersPage : ContentPage
    {
        private League league;
        private RankingFilter filter;
        private Func<RankingFilter, Task> callback;
        private List<Picker> pickers = new List<Picker>();

        /// <summary>
        /// Opened by RankingsPage under its "Fetching filters" wait popup, which this page pops
        /// once the filters are loaded.
        /// </summary>
        public RankingFiltersPage(League league, RankingFilter filter, Func<RankingFilter, Task> callback)
        {
            InitializeComponent();
            this.league = league;
            this.filter = filter;
            this.callback = callback;
            Filters_Requested();
        }

        /// <summary>
        /// Asks for the filters offered with the current choices; an empty reply keeps the filter
        /// that was passed in.
        /// </summary>
        private async void Filters_Requested()
        {
            var response = await API.WebService.LeagueRankingsFiltersV2(league, filter?.FilterDefaults);
            if (App.CurrentApp.DuplicateFound)
            {
                return;
            }
            await Navigation.PopPopupAsync();
            if (response.Items.Count > 0)
            {
                filter = response;
            }
            if (filter == null)
            {
                return;
            }

            // One picker per filter, its values in the server's order, the default selected.
            foreach (var item in filter.Items)
            {
                var picker = new Picker { Title = item.Name };
                foreach (var value in item.Items)
                {
                    picker.Items.Add(value.DisplayValue);
                }
                picker.SelectedIndex = item.Items.FindIndex(p => p.IsDefault);
                pickers.Add(picker);
                filtersContainer.Children.Add(new Label { Text = item.Name, FontAttributes = FontAttributes.Bold });
                filtersContainer.Children.Add(picker);
            }
        }

        /// <summary>
        /// The chosen values become the defaults of the filter handed back, so FilterDefaults is
        /// what the next rankings request sends.
        /// </summary>
        private async void Apply_Clicked(object sender, EventArgs e)
        {
            if (filter == null)
            {
                return;
            }
            var chosen = new RankingFilter { Items = filter.Items };
            for (int i = 0; i < pickers.Count; i++)
            {
                var item = filter.Items[i];
                for (int x = 0; x < item.Items.Count; x++)
                {
                    item.Items[x].IsDefault = x == pickers[i].SelectedIndex;
                }
                var selected = item.Items.FirstOrDefault(p => p.IsDefault);
                if (selected != null)
                {
                    chosen.FilterDefaults[item.Key] = selected.Value;
                }
            }
            await callback(chosen);
            await Navigation.PopModalAsync();
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// RankingInfo holds no filter choices, so the first rankings service shows none.
        /// </summary>
        public static string RankingFiltersDisplayValue(RankingInfo rankingInfo)
        {
            return string.Empty;
        }

        /// <summary>
        /// The chosen value of each filter, e.g. "Boys, 2024, Individual".
        /// </summary>
        public static string RankingFiltersV2DisplayValue(RankingFilter filter)
        {
            if (filter == null)
            {
                return string.Empty;
            }
            return string.Join(", ", filter.Items
                .Select(item => item.Items.FirstOrDefault(p => p.IsDefault)?.DisplayValue)
                .Where(p => !string.IsNullOrEmpty(p)));
        }
    }
}
