/*
 * Lets a manager change golfer seeds, team by team, for one round of an event. Groups loaded from
 * the web service are kept in items as the master copy, while the list shows searchedItems, a deep
 * copy that the search box filters. Choosing a golfer stores it in current and moves the picker to
 * its seed. A picker change writes the seed to current and to the golfer with the same
 * GolferRoundId in items. Done rejects any team with repeated seeds; otherwise it sends every
 * golfer in items to the web service and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CYDEVEX.Images;
using CYDEVEX.Model;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using HtmlAgilityPack;
using System.IO;

namespace CYDEVEX.Page
{
    public partial class EventManagerOverrideSeedsPage : ContentPage
    {
        Event event_;
        EventRound round;
        /// <summary>
        /// Master copy from the service; seed edits are mirrored here, and Done reads from it.
        /// </summary>
        List<EventRoundOverrideSeedGroup> items;
        /// <summary>
        /// Copy bound to the list; search removes golfers from it without touching items.
        /// </summary>
        List<EventRoundOverrideSeedGroup> searchedItems;
        /// <summary>
        /// Golfer last chosen in the list; it is an object in the displayed copy, not in items.
        /// </summary>
        EventRoundOverrideSeed current;
        
        public EventManagerOverrideSeedsPage(Event event_, EventRound round)
        {
            this.InitializeComponent();
            this.event_ = event_;
            this.round = round;
            
            info.Source = ImageManager.Instance.CreateImageSource("info", 100, 100, false);

            pkrSeed.Items.Clear();
            // Seeds are offered as the strings "1" to "50" and are compared as strings throughout.
            for (int i = 1; i <= 50; i++)
            {
                pkrSeed.Items.Add($"{i}");
            }

            // With no round nothing is fetched and items stays empty, so Done simply closes the
            // page.
            if (this.round != null)
                FetchEventManagerOverrideSeeds();
            else
            {
                items = new List<EventRoundOverrideSeedGroup>();
                searchedItems = CloneSeedGroups();
            }
        }

        /// <summary>
        /// Called from the constructor without awaiting, so the list stays empty until the service
        /// call returns.
        /// </summary>
        async void FetchEventManagerOverrideSeeds()
        {
            await Navigation.PushPopupAsync(new WaitPage("Fetching Seeds"));
            items = await API.WebService.GetEventRoundOverrideSeed(event_.EventID, round.EventRoundID);
            await Navigation.PopPopupAsync();

            searchedItems = CloneSeedGroups();
            lstPageItems.ItemsSource = searchedItems;
        }

        void PageItem_ItemSelected(object sender, EventArgs e)
        {
            if (lstPageItems.SelectedItem is EventRoundOverrideSeed selected)
            {
                current = selected;

                var seed = selected.Seed;
                // A seed outside "1" to "50", including null, falls back to index 0, the seed "1".
                var index = pkrSeed.Items.IndexOf(seed);
                if (index >= 0)
                    pkrSeed.SelectedIndex = index;
                else
                    pkrSeed.SelectedIndex = 0;
                
                // If SelectedIndex changed above, SelectedIndexChanged has already run and written
                // the picker's value back to the golfer.
                pkrSeed.Focus();
            }
            lstPageItems.SelectedItem = null;
        }

        /// <summary>
        /// Relies on current having been set by a list selection before the picker changes.
        /// </summary>
        void pkrSeed_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Updates the displayed copy so the list shows the new seed; the loop below mirrors it
            // into items, which hold separate objects.
            current.Seed = pkrSeed.SelectedItem as string;
            foreach (EventRoundOverrideSeedGroup g in items)
            {
                var teamId = g.TeamId;
                // Takes the first group in items with this TeamId; when team IDs are unique, that
                // is g itself.
                List<EventRoundOverrideSeedGroup> group = items.Where(p => p.TeamId == teamId).ToList();

                foreach (EventRoundOverrideSeed t in group[0])
                {
                    if(t.GolferRoundId == current.GolferRoundId)
                    {
                        t.Seed = pkrSeed.SelectedItem as string;
                    }
                }
            }
        }

        void pkrSeed_Focused(object sender, FocusEventArgs e)
        {

        }

        void Cancel_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        async void Done_Clicked(object sender, System.EventArgs e)
        {
            if (round == null)
            {
                await Navigation.PopModalAsync();
                return;
            }

            // message keeps only the last team found with duplicates.
            bool problem = false;
            string message = "";
            foreach (EventRoundOverrideSeedGroup g in items)
            {
                var teamId = g.TeamId;
                var teamName = g.TeamName;
                List<EventRoundOverrideSeedGroup> group = items.Where(p => p.TeamId == teamId).ToList();

                bool hasDuplicate = false;

                // Example: seeds "1", "2", "2" give the key "2" a count of 2, so the team has a
                // duplicate; two golfers with no seed also match as a null key.
                foreach(var groupSeed in group[0].GroupBy(p => p.Seed).ToList())
                {
                    if (group[0].Count(p => p.Seed == groupSeed.Key) > 1)
                    {
                        hasDuplicate = true;
                        break;
                    }
                }

                if (hasDuplicate == true)
                {
                    message = $"Please ensure team {teamName} does not have duplicate seeds.";
                    problem = true;
                }
            }
            
            if (problem == true)
            {
                await DisplayAlert("Seeding Error", message, "OK");
            }
            else
            {
                // Golfers come from items, not the filtered copy, so golfers hidden by a search
                // are still sent.
                List<EventRoundOverrideSeed> seeds = new List<EventRoundOverrideSeed>();
                foreach (EventRoundOverrideSeedGroup g in items)
                {
                    var teamId = g.TeamId;
                    List<EventRoundOverrideSeedGroup> group = items.Where(p => p.TeamId == teamId).ToList();
                    seeds.AddRange(group[0].ToList());
                }

                await Navigation.PushPopupAsync(new WaitPage("Updating Seeds"));
                await API.WebService.EventRoundOverrideSeedUpdate(event_.EventID, round.EventRoundID, seeds);
                await Navigation.PopPopupAsync();
                
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Team names that contain the text keep the whole team; otherwise a team is kept if any
        /// golfer's first or last name contains it, trimmed to those golfers. Matching ignores
        /// case. Example: "smi" against team "Eagles" with golfers Smith and Jones shows Eagles
        /// with only Smith.
        /// </summary>
        void search_TextChanged(object sender, TextChangedEventArgs e)
        {
            var search = this.search.Text;
            if (string.IsNullOrEmpty(search))
                search = "";
            search = search.ToLower();
            if (search == "")
                searchedItems = CloneSeedGroups();
            else
            {
                var newSearchGroup = new List<EventRoundOverrideSeedGroup>();
                // Each search starts from a fresh copy of items, so earlier filters never narrow
                // later ones and removals never reach items.
                List<EventRoundOverrideSeedGroup> searchingItems = CloneSeedGroups();

                foreach (EventRoundOverrideSeedGroup item in searchingItems)
                {
                    if (item.TeamName.ToLower().Contains(search))
                    {
                        newSearchGroup.Add(item);
                        continue;
                    }

                    var teamId = item.TeamId;
                    // Name matching here reads golfers from items, while the trimming below works
                    // on the copied groups.
                    List<EventRoundOverrideSeedGroup> group = items.Where(p => p.TeamId == teamId).ToList();

                    bool foundFirstLastName = false;
                    foreach (EventRoundOverrideSeed p in group[0])
                    {
                        if (p.FirstName.ToLower().Contains(search) || p.LastName.ToLower().Contains(search))
                        {
                            foundFirstLastName = true;
                            break;
                        }
                    }

                    if (foundFirstLastName)
                    {
                        newSearchGroup.Add(item);
                        continue;
                    }
                }

                // Second pass: teams kept for their name are left whole, and the others lose the
                // golfers whose names do not match.
                for (var i = 0; i < newSearchGroup.Count; i++)
                {
                    EventRoundOverrideSeedGroup item = newSearchGroup[i];
                    if (item.TeamName.ToLower().Contains(search) == false)
                    {
                        var teamId = item.TeamId;
                        List<EventRoundOverrideSeedGroup> group = newSearchGroup.Where(p => p.TeamId == teamId).ToList();

                        List<EventRoundOverrideSeed> remove = new List<EventRoundOverrideSeed>();

                        foreach (EventRoundOverrideSeed p in group[0])
                        {
                            if (p.FirstName.ToLower().Contains(search) == false && p.LastName.ToLower().Contains(search) == false)
                            {
                                remove.Add(p);
                            }
                        }

                        foreach (EventRoundOverrideSeed p in remove)
                        {
                            group[0].Remove(p);
                        }
                    }
                }

                searchedItems = newSearchGroup;
            }

            lstPageItems.ItemsSource = searchedItems;
        }

        void info_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new EventManagerOverrideSeedDescriptionPage());
        }

        /// <summary>
        /// Round-tripping items through BinaryFormatter yields a deep copy whose groups and golfers
        /// are new objects, so changes to the copy don't reach items; every type in the graph must
        /// be serializable.
        /// </summary>
        List<EventRoundOverrideSeedGroup> CloneSeedGroups()
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, items);
                ms.Position = 0;

                return (List<EventRoundOverrideSeedGroup>)formatter.Deserialize(ms);
            }
        }
    }
}
