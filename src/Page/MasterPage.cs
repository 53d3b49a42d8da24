/*
 * Flyout menu page that shows the signed-in user's picture, name and email, refreshed on every
 * appearance, above a list of PageItem rows. The owner reads those rows through the ListView
 * property to handle selection. Tapping the profile area raises ProfileClickedEventHandler for the
 * owner to act on. The rows are built in the constructor and only change when ReloadListItems is
 * called again, so a new current team or league shows only after a reload.
 */
using System;
using System.Collections.ObjectModel;
using CYDEVEX.Images;
using CYDEVEX.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Exposes the XAML list so the owning page can handle its selection. Rows carry
        /// TargetType, MainPage or CurrentTeam for that handler.
        /// </summary>
        public ListView ListView { get { return this.lstPages; } }

        public delegate void ProfileClickedEventDelegate(object sender, EventArgs args);
        public event ProfileClickedEventDelegate ProfileClickedEventHandler;

        protected override void OnAppearing()
        {
                base.OnAppearing();
                // Shows either the image from the URL or the placeholder, never both.
                if(!string.IsNullOrEmpty(CYDEVEX.Model.User.Current.ProfileImageUrl))
                {
                    profileImage.Source = CYDEVEX.Model.User.Current.ProfileImageUrl;
                    profileImage.IsVisible = true;
                    emptyProfileImage.IsVisible = false;
                }
                else
                {
                    profileImage.IsVisible = false;
                    emptyProfileImage.IsVisible = true;
                }
                txtFullName.Text = CYDEVEX.Model.User.Current != null ? CYDEVEX.Model.User.Current.FirstName + " " + CYDEVEX.Model.User.Current.LastName: string.Empty;
                txtUserName.Text = CYDEVEX.Model.User.Current != null ? CYDEVEX.Model.User.Current.Email: string.Empty;
                // The flyout toggle icon is reset on every appearance.
                IconImageSource = ImageManager.Instance.CreateImageSource("menu_white", 24, 24, true);      
        }
        public MasterPage()
        {
            InitializeComponent();

            ReloadListItems();

            var profileGesture = new TapGestureRecognizer();
            // The null-conditional invoke means a tap does nothing when there is no subscriber.
            profileGesture.Tapped += (s, e) => {ProfileClickedEventHandler?.Invoke(this, EventArgs.Empty); };

            Profile.GestureRecognizers.Add(profileGesture);
        }

        /// <summary>
        /// Rebuilds the rows from current user and league state into a new collection rather than
        /// editing the old one.
        /// </summary>
        public void ReloadListItems()
        {
            // Detaching first makes the list drop the old collection before the new one is
            // assigned.
            this.lstPages.ItemsSource = null;

            ObservableCollection<PageItem> pages = new ObservableCollection<PageItem>();
  
            pages.Add(new PageItem
            {
                Title = "Getting Started",
                ImageSource = ImageManager.Instance.CreateImageSource("sm_logo.png", 100, 100, false),
                TargetType = typeof(GettingStartedPage)
            });


            // The team row has no TargetType; it carries the CurrentTeam object instead. It shows
            // no icon when IconUrl is empty.
            if(User.Current.CurrentTeam != null)
            {
                PageItem item = new PageItem();
                item.Title = User.Current.CurrentTeam.Name;
                item.CurrentTeam = User.Current.CurrentTeam;
                if(!string.IsNullOrEmpty(User.Current.CurrentTeam.IconUrl))
                {      
                    // new Uri throws UriFormatException for a string that is not an absolute URI.
                    Uri myUri = new Uri(User.Current.CurrentTeam.IconUrl);
                    item.ImageSource = ImageSource.FromUri(myUri);
                }
                            
                pages.Add(item);
            }

            pages.Add(new PageItem
            {
                Title = "Events",
                ImageSource = ImageManager.Instance.CreateImageSource("calendar", 100, 100, false),
                TargetType = typeof(EventsPage)
            });

            // Unlike GettingStartedPage, any positive league ID adds these rows, whatever the
            // league type.
            if (App.CurrentApp.Theme.League.LeagueID > 0)
            {
                pages.Add(new PageItem
                {
                    Title = "Rankings",
                    ImageSource = ImageManager.Instance.CreateImageSource("rankings", 100, 100, false),
                    TargetType = typeof(RankingsPage)
                });

                if (App.CurrentApp.Theme.League.LeagueID == (int)League.Identifier.MIREREX)
                {
                    pages.Add(new PageItem
                    {
                        Title = "Colleges",
                        ImageSource = ImageManager.Instance.CreateImageSource("schools", 100, 100, false),
                        TargetType = typeof(ChooseTeamPage)
                    });
                }
                else
                {
                    pages.Add(new PageItem
                    {
                        Title = "Schools",
                        ImageSource = ImageManager.Instance.CreateImageSource("schools", 100, 100, false),
                        TargetType = typeof(ChooseTeamPage)
                    });
                }

            }

            // Logout is flagged MainPage and targets SplashPage. What happens on tap is left to
            // the selection handler.
            pages.Add(new PageItem
            {
                Title = "Logout",
                ImageSource = ImageManager.Instance.CreateImageSource("logout", 100, 100, false),
                TargetType = typeof(SplashPage),
                MainPage = true
            });

            this.lstPages.ItemsSource = pages;
           
        }
    }
}
