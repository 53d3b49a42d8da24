/*
 * Shows an event's header details and a menu of edit sections; picking the "Rounds" entry pushes
 * the rounds list page for the same event.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using CYDEVEX.Model;
using CYDEVEX.API;
using CYDEVEX.Theme;

namespace CYDEVEX.Page
{
    public partial class EventEditPage : ContentPage
    {
        Event event_;

        public EventEditPage(Event event_)
        {
            InitializeComponent();

            this.event_ = event_;
            
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            imgIcon.Source = this.event_.ImageUrl;
            lblTitle.Text = this.event_.Name;
            lblDate.Text = this.event_.Date;
            lblCourse.Text = this.event_.CourseNames;
            lblIdentifier.Text = string.Format("Event code: {0}", this.event_.EventID);

            // The menu holds a single entry, and the selection handler matches entries by their
            // Title text, so any new entry needs a matching branch there.
            List<PageItem> items = new List<PageItem>();
            items.Add(new PageItem() { Title = "Rounds" });

            lstPageItems.ItemsSource = items;
        }

        private void PageItem_ItemSelected(object sender, EventArgs e)
        {
            PageItem item = lstPageItems.SelectedItem as PageItem;
            if (item != null)
            {
                var currentPage = Application.Current.MainPage;
                if (item.Title == "Rounds")
                {
                    Navigation.PushAsync(new EventEditRoundsPage(this.event_));
                }
            }

            // Clearing the selection lets the same entry be tapped again after coming back.
            lstPageItems.SelectedItem = null;
        }
    }
}
