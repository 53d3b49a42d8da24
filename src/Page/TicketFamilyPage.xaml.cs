/*
 * Collects details for the extra members of a family ticket package and moves on to choosing
 * golfers to follow once enough members are filled in. The list starts with three blank member
 * rows bound for editing; checkout copies the complete rows into the package and checks the
 * package's required count. The next page depends on the current league type.
 */
using CYDEVEX.Extensions;
using CYDEVEX.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketFamilyPage : ContentPage
    {
        private Package package;
        private bool seasonEnabled;
        private FollowingGolfer followingGolfer;
        public TicketFamilyPage(Package package, bool seasonEnabled, FollowingGolfer followingGolfer)
        {
            InitializeComponent();

            this.package = package;
            this.seasonEnabled = seasonEnabled;
            this.followingGolfer = followingGolfer;
            this.Title = Ticket.TicketTitle(package.PackageID);

            NavigationPage.SetBackButtonTitle(this, string.Empty);

            lstMembers.ItemsSource = new ObservableCollection<Member>(
                new List<Member>
                {
                    new Member { Title = "Family Member #1"},
                    new Member { Title = "Family Member #2"},
                    new Member { Title = "Family Member #3"}
                }
            );
        }

        /// <summary>
        /// Tapping a row only clears the selection, so rows act as editors rather than choices.
        /// </summary>
        private void Member_Tapped(object sender, EventArgs e)
        {
            if(e == null) { return; }
            lstMembers.SelectedItem = null;
        }

        private void Checkout_Clicked(object sender, EventArgs e)
        {
            package.ClearMembers();
            foreach (Member member in (ObservableCollection<Member>)lstMembers.ItemsSource)
            {
                // A row counts only if email, first name and last name are all filled and the
                // email passes IsEmailAddress; partial rows are skipped without a message.
                if(!string.IsNullOrEmpty(member.Email) && !string.IsNullOrEmpty(member.FirstName) && !string.IsNullOrEmpty(member.LastName) && member.Email.IsEmailAddress())
                {
                    package.AddMember(member);
                }
            }

            // For example, with a required count of 2 and two complete rows the user moves on;
            // with one complete row the alert is shown.
            if(package.Members.Count >= package.RequiredMemberCount)
            {
                // Amateur and AmateurJunior leagues use TicketFollowGolferPage; every other league
                // type uses TicketFollowGolferPage2.
                if(App.CurrentApp.Theme.LeagueType == CYDEVEX.Theme.LeagueType.Amateur || App.CurrentApp.Theme.LeagueType == CYDEVEX.Theme.LeagueType.AmateurJunior)
                {
                    Navigation.PushAsync(new TicketFollowGolferPage(package, seasonEnabled));
                }
                else
                {
                    Navigation.PushAsync(new TicketFollowGolferPage2(package, seasonEnabled));
                }
            }
            else
            {
                DisplayAlert("Member Issue", "Please fill out details for additional members", "OK");
            }
        }
    }
}
