/*
 * Shows the golfer the buyer already follows and lets them continue to checkout with that golfer
 * or choose a new one. The constructor fills the school image and labels from followingGolfer.
 * Continuing copies the followed school and golfer IDs onto the package before opening express
 * checkout. Choosing a new golfer opens the follow page with the package unchanged. Both paths
 * pass seasonEnabled along.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CYDEVEX.Page
{
    public partial class TicketContinueFollowingGolferPage : ContentPage
    {        
        Model.Package package;
        bool seasonEnabled;

        List<Model.School> schools = null;
        List<Model.Golfer> golfers = null;
        Model.School selectedSchool = null;
        Model.Golfer selectedGolfer = null;
        Model.FollowingGolfer followingGolfer;

        public TicketContinueFollowingGolferPage(Model.FollowingGolfer followingGolfer, Model.Package package, bool seasonEnabled)
        {
            InitializeComponent();

            this.followingGolfer = followingGolfer;
            this.package = package;
            this.seasonEnabled = seasonEnabled;            
            
            // The title comes from the package ID.
            Title = Model.Ticket.TicketTitle(package.PackageID);

            SchoolImage.Source = this.followingGolfer.SchoolImage;
            Golfer.Text = this.followingGolfer.GolferName;
            School.Text = this.followingGolfer.SchoolName;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        void Handle_FollowNewGolferClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Page.TicketFollowGolferPage(package, seasonEnabled));
        }

        void Handle_FollowGolferClicked(object sender, EventArgs e)
        {
            package.SchoolId = followingGolfer.SchoolID;
            package.GolferId = followingGolfer.GolferID;
            // Checkout receives the package with the IDs just set.
            Navigation.PushAsync(new Page.SalesExpressCheckoutPage(package, seasonEnabled));
        }
    }
}
