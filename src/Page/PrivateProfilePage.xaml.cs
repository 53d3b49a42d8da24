/*
 * Shows the current user's photo and full name, and opens the profile editor modally on a clone of
 * User.Current, so edits are made on the copy and not on User.Current.
 */
namespace CYDEVEX.Page
{
    using Model;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Forms;

    public partial class PrivateProfilePage : ContentPage
    {
        public PrivateProfilePage()
        {
            this.InitializeComponent();
            this.InitializeProfile();
        }

        protected override void OnAppearing()
        {
            // An empty toolbar marks the first appearance: the Edit button is added and the editor
            // is presented right away. Later appearances, such as after the editor closes, only
            // refresh the header.
            if (this.ToolbarItems.Count == 0)
            {
                // Add Toolbar Button
                this.ToolbarItems.Add(
                    new ToolbarItem(
                        "Edit",
                        string.Empty,
                        () =>
                        {
                            var page = new PrivateProfileEditPage(User.Clone(User.Current));
                            this.Navigation.PushModalAsync(page.AsNavigationPage());
                        },
                        ToolbarItemOrder.Default,
                        0));

                // Present Edit Page
                var editPage = new PrivateProfileEditPage(User.Clone(User.Current));
                _ = this.Navigation.PushModalAsync(editPage.AsNavigationPage());
            }

            this.InitializeProfile();
        }

        /// <summary>
        /// Only ProfileImageUrl is used here, with a bundled gray image as the fallback; with no
        /// current user the name is empty.
        /// </summary>
        private void InitializeProfile()
        {
            // Set Profile Image
            if (!string.IsNullOrEmpty(User.Current?.ProfileImageUrl))
            {
                this.imgProfile.Source = User.Current.ProfileImageUrl;
            }
            else
            {
                this.imgProfile.Source = "user_gray.png";
            }

            // Set Name
            this.txtFullName.Text = User.Current != null ? User.Current.FirstName + " " + User.Current.LastName : string.Empty;
        }
    }
}
