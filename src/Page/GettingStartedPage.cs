/*
 * Builds the landing menu for a golfer. Each time the page appears it can fetch ticket, user and
 * team data behind a wait popup, checks once whether a newer store build exists, and then fills
 * lstPages with PageItem rows chosen by league settings. TickedEnabled_Requested must finish its
 * web calls before ProcessTickedEnabledResponse runs, because the rows and the phone and update
 * prompts read the state those calls leave on App.CurrentApp, User.Current and UserTicket.Current.
 * Pages_ItemSelected turns a tapped row into a page, matching rows by their Title text, and either
 * swaps it into the MainPage detail area or pushes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using CYDEVEX.Images;
using CYDEVEX.Model;
using CYDEVEX.API;
using CYDEVEX.Theme;
using Plugin.LatestVersion;

namespace CYDEVEX.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GettingStartedPage : ContentPage
    {
        /// <summary>
        /// Titles for the rows that lead to other league apps. Each string is both the text shown
        /// in the list and the key Pages_ItemSelected compares against, so editing one changes
        /// both. Two fields with equal text would send both rows to the earlier branch.
        /// </summary>
        private static string OtherEventsDORVIVIO = "DRADADEX Golf";
        private static string OtherEventsALRENEX= "CA HS Golf";
        private static string OtherEventsBRARANIA = "BRARANIA Golf";
        private static string OtherEventsALRILIA = "ALRILIA Golf";
        private static string OtherEventsBRABETIX = "HI HS Golf";
        private static string OtherEventsTELTEVIK = "IA Boys Golf";
        private static string OtherEventsSELMELIN = "IA Girls Golf";
        private static string OtherEventsRALNONIA = "RALNONIA Golf";
        private static string OtherEventsALVEZA = "ALVEZA Golf";
        private static string OtherEventsCYVIREN = "CYVIREN Golf";
        private static string OtherEventsDORTERIO = "DORTERIO Golf";
        private static string OtherEventsCALTATO = "CALTATO Golf";
        private static string OtherEventsRALTAZA = "RALTAZA Golf";
        private static string OtherEventsMELLAFEN = "PA HS Golf";
        private static string OtherEventsUIL = "TX HS Golf";
        private static string OtherEventsEVSADEX = "UT HS Golf";
        private static string OtherEventsPRIBERIX = "BRITERA Golf";
        private static string OtherEventsPRIVIREL = "PRIVIREL Golf";
        private static string OtherEventsVELDAVAN = "VELDAVAN Golf";
        private static string OtherEventsCALVATRO = "CALVATRO Golf";
        private static string OtherEventsMIREREX = "College Golf Live";
        private static string OtherEventsZENVEVIK = "ZENVEVIK Golf";
        private static string OtherEventsCYVIDEX = "CyviDex";
        private static string OtherEventsLANLETEC = "LANLETEC Golf";
        /// <summary>
        /// Only sets up the view. The menu rows are built on every appearance instead, because they
        /// depend on data fetched asynchronously.
        /// </summary>
        public GettingStartedPage()
        {
            InitializeComponent();
            
            // An empty back-button title means pages pushed from here show no text beside their
            // back control.
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            // The app name comes from the current theme's league, so the same page greets users of
            // each league app.
            txtWelcome.Text = $"Welcome to the {App.CurrentApp.Theme.League.AppName} golf app where golfers and their followers enjoy a unique and exciting Golf Experience with Live Scoring, Leaderboards, Rankings, Statistics and more.";

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning from a pushed page rebuilds the rows and
            // rechecks ticket settings. The call is not awaited, so OnAppearing returns before the
            // list is filled.
            TickedEnabled_Requested(this,EventArgs.Empty);
           
        }

        /// <summary>
        /// Builds and shows the menu from the two ticketing flags, then runs the phone-verification
        /// and new-version prompts. Each caller closes its wait popup before calling this, so the
        /// modal page and alert opened here come after the popup is gone.
        /// </summary>
        private async void ProcessTickedEnabledResponse(bool leagueEnabled, bool seasonEnabled)
        {
            // Kept for Pages_ItemSelected, which only gates the Rankings row on ticket ownership
            // while this is true.
            App.CurrentApp.LeagueTicketingEnabled = leagueEnabled;

            // Find an Event is the one row every league gets.
            var pageList = new List<PageItem>{
                new PageItem{
                    Title = "Find an Event",
                    ImageSource = ImageManager.Instance.CreateImageSource("calendar", 100, 100, true),
                    TargetType = typeof(EventsPage)
                }
            };

                //Only want to show ticket purchase if the league supports ticketing AND ticket purchase is enabled AND user doesn't have an unlimited ticket...
                if(App.CurrentApp.Theme.UseTicketing && leagueEnabled && seasonEnabled)
			    {
                      // A ticket with TypeID 0 hides the Buy a Ticket row, and a null ticket list
                      // counts as owning none. In the non-ticketing path both flags arrive false,
                      // so the row never appears there.
                      if(UserTicket.Current == null || UserTicket.Current.FirstOrDefault(t => t.TypeID == 0) == null)
                      {
                            pageList.Add(new PageItem{
                                Title = "Buy a Ticket",
                                ImageSource = ImageManager.Instance.CreateImageSource("ticket", 100, 100, false),
                                TargetType = typeof(TicketPurchasePageExtended),
                                Modal = false
                            });
                      }
			    }

			// Rankings and a team-picker row are added only for college-type leagues with a
			// positive ID. A LeagueID of zero gets neither these rows nor the other-app rows
			// below.
			if(App.CurrentApp.Theme.League.LeagueID > 0 && App.CurrentApp.Theme.LeagueType == LeagueType.College)
            {
                pageList.Add(new PageItem{
                    Title = "Rankings",
                    ImageSource = ImageManager.Instance.CreateImageSource("rankings", 100, 100, false),
                    TargetType = typeof(RankingsPage)
                });

                // Both branches target ChooseTeamPage; only the label differs, with MIREREX
                // getting Colleges.
                if(App.CurrentApp.Theme.League.LeagueID == (int)League.Identifier.MIREREX)
			    {
                    pageList.Add(new PageItem{
                        Title = "Colleges",
                        ImageSource = ImageManager.Instance.CreateImageSource("schools", 100, 100, false),
                        TargetType = typeof(ChooseTeamPage)
                    });
			    }
			    else
			    {
                    pageList.Add(new PageItem{
                        Title = "Schools",
                        ImageSource = ImageManager.Instance.CreateImageSource("schools", 100, 100, false),
                        TargetType = typeof(ChooseTeamPage)
                    });
			    }
				
            }

			
            // A negative LeagueID adds one row per other-app title field, 24 in all, each with its
            // own bundled small logo file. Their TargetType is not used when tapped:
            // Pages_ItemSelected builds GetOtherAppPage itself with the matching theme.
            if (App.CurrentApp.Theme.League.LeagueID < 0)
            {
                pageList.Add(new PageItem
                {
                    Title = OtherEventsDORVIVIO,
                    ImageSource = "dorvivio_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsALRENEX,
                    ImageSource = "alrenex_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsBRARANIA,
                    ImageSource = "brarania_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsALRILIA,
                    ImageSource = "alrilia_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsBRABETIX,
                    ImageSource = "brabetix_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsSELMELIN,
                    ImageSource = "selmelin_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsTELTEVIK,
                    ImageSource = "teltevik_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsRALNONIA,
                    ImageSource = "ralnonia_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsALVEZA,
                    ImageSource = "alveza_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsCYVIREN,
                    ImageSource = "cyviren_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsDORTERIO,
                    ImageSource = "dorterio_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsCALTATO,
                    ImageSource = "caltato_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsRALTAZA,
                    ImageSource = "raltaza_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsMELLAFEN,
                    ImageSource = "mellafen_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsUIL,
                    ImageSource = "uil_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsEVSADEX,
                    ImageSource = "evsadex_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsPRIBERIX,
                    ImageSource = "priberix_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsPRIVIREL,
                    ImageSource = "privirel_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsVELDAVAN,
                    ImageSource = "veldavan_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsCALVATRO,
                    ImageSource = "calvatro_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsMIREREX,
                    ImageSource = "mirerex_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsZENVEVIK,
                    ImageSource = "zenvevik_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsCYVIDEX,
                    ImageSource = "cyvidex_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
                pageList.Add(new PageItem
                {
                    Title = OtherEventsLANLETEC,
                    ImageSource = "lanletec_sm_logo.png",
                    TargetType = typeof(GetOtherAppPage),
                    Modal = false
                });
            }

            // The list is rebuilt from scratch on each appearance and swapped in whole, rather
            // than edited in place.
            lstPages.ItemsSource = pageList;
    
            // Prompts only when a verification check has run and found the phone unverified.
            if (!User.Current.PhoneVerified && User.Current.PhoneVerifiedChecked)
            {
                // The counter persists across launches in Preferences. The capture page opens at
                // 0, 25, 50 and so on. The first appearance prompts and stores 1, counts 1 through
                // 24 pass silently, and 25 prompts again.
                int count = Preferences.Get("phoneVerifyCount", 0);
                if (count % 25 == 0)  //let the user take a break for a while before bugging them again...
                {
                    Navigation.PushModalAsync(new CapturePhonePage().AsNavigationPage());
                }

                // Incremented on every qualifying appearance, prompt or not, so the spacing counts
                // page visits rather than dismissals.
                count++;
                Preferences.Set("phoneVerifyCount", count);
                
            }

            // NewBuildAvailable is filled by the store check in TickedEnabled_Requested, which
            // runs only while CheckedLatestBuild is false.
            if (App.CurrentApp.NewBuildAvailable && App.CurrentApp.NaggedNewestBuild == false)
            {
                // Set before the alert is awaited, so another appearance while the alert is open,
                // or any later one, does not show it again while the flag stays true.
                App.CurrentApp.NaggedNewestBuild = true;
                // The store name follows Device.RuntimePlatform: iOS shows App Store, and any
                // other platform shows Google Play Store.
                var openStore = await DisplayAlert("New Version Available",$"There is a new version of {App.CurrentApp.Theme.League.AppName} available.  Would you like to open the {(Device.RuntimePlatform == "iOS" ? "App Store" : "Google Play Store")} and update the app?","Yes","Not now");
                if (openStore)
                {
                    await CrossLatestVersion.Current.OpenAppInStore();
                }
            }

        }

        /// <summary>
        /// With UseTicketing on, it runs the ticket, user and team fetches one after another under
        /// a single wait popup. With it off, it only runs the version check, showing a popup just
        /// when that check is still pending. It then builds the list with both ticket flags false.
        /// </summary>
        private async void TickedEnabled_Requested(object sender, EventArgs e)
        {
			if(App.CurrentApp.Theme.UseTicketing)
			{
				// The wait popup must be popped on every path, the duplicate returns included.
				await Navigation.PushPopupAsync(new WaitPage("Fetching ticket settings"));
                //execute in sequence...
                await WebService.ListUserTickets();
                // DuplicateFound is read right after the ticket fetch. When it is true the popup
                // is closed and the method leaves without calling ProcessTickedEnabledResponse, so
                // the rows and prompts are not rebuilt on this appearance.
                if (App.CurrentApp.DuplicateFound) { await Navigation.PopPopupAsync(); return; }


                var user = User.Current;
                // The server's user type is stored on the shared User.Current instance.
                var userType = await WebService.GetUserType(App.CurrentApp.Theme.League);
                user.UserType = userType;

                await WebService.GetUserInfo(App.CurrentApp.Theme.League);

                // Both flags are needed: ProcessTickedEnabledResponse offers a ticket purchase
                // only when league and season ticketing are both on.
                bool leagueEnabled = await WebService.TicketEnabled(App.CurrentApp.Theme.League);
                bool seasonEnabled = await WebService.SeasonTicketEnabled(App.CurrentApp.Theme.League);

                // DuplicateFound is read again after the later calls, with the same early exit
                // that closes the popup first.
                if(App.CurrentApp.DuplicateFound)
                {
                    await Navigation.PopPopupAsync();
                    return;
                }

				// The store lookup runs only while CheckedLatestBuild is false. Any exception is
				// treated as being on the latest build, so a failed lookup never triggers the
				// update prompt.
				if(!App.CurrentApp.CheckedLatestBuild)
				{
					try
					{
						var isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();
                        App.CurrentApp.NewBuildAvailable = !isLatest;
						
					}catch(Exception)
					{
                        App.CurrentApp.NewBuildAvailable = false;
					}

					// Set even after a failure, so a failing lookup is not retried on later
					// appearances.
					App.CurrentApp.CheckedLatestBuild= true;
				}

                // Only college, junior and amateur-junior leagues load the user's team, passing
                // the league type as its integer value. Other types skip it.
                switch (App.CurrentApp.Theme.LeagueType)
                {
                    case LeagueType.College:
                    case LeagueType.Junior:
                    case LeagueType.AmateurJunior:
                        await WebService.GetUserTeam(App.CurrentApp.Theme.League, (int)App.CurrentApp.Theme.LeagueType);
                        break;
                }

                // Closed before the list is built, so the phone page and update alert open after
                // the wait popup is gone.
                await Navigation.PopPopupAsync();
                // Not awaited, so this method can finish while a prompt is still open.
                ProcessTickedEnabledResponse(leagueEnabled, seasonEnabled);

			}
			else
			{
				// Without ticketing nothing is fetched. The wait popup appears only while the
				// version check is still pending, so later appearances build the list with no
				// popup.
				if(!App.CurrentApp.CheckedLatestBuild)
				{
					await Navigation.PushPopupAsync(new WaitPage("Checking version"));

					try
					{
						var isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();
                        App.CurrentApp.NewBuildAvailable = !isLatest;
						
					}catch(Exception)
					{
                        // A failed lookup counts as up to date here as well.
                        App.CurrentApp.NewBuildAvailable = false;
					}

					App.CurrentApp.CheckedLatestBuild= true;

                    await Navigation.PopPopupAsync();
				}


                // Both flags are false, so no Buy a Ticket row is added. LeagueTicketingEnabled
                // also becomes false, which switches off the Rankings ticket check.
                ProcessTickedEnabledResponse(false,false);
				
			}
        }

        /// <summary>
        /// Opens the page for the tapped row. The other-app and Rankings cases are told apart by
        /// Title text, not by TargetType.
        /// </summary>
        private void Pages_ItemSelected(object sender, EventArgs e)
        {            
            // SelectedItem can be null when the selection is cleared, as the reset at the end of
            // this method does, hence the null check.
            var item = lstPages.SelectedItem as PageItem;
            if (item != null)
            {
                ContentPage p = null;

                // Modal rows are created by reflection from TargetType, which needs a
                // parameterless constructor. A type that is not a ContentPage yields null and
                // nothing opens.
                if (item.Modal)
                {
                   
                    p = Activator.CreateInstance(item.TargetType) as ContentPage;
                    if(p != null)
                    {
                        Navigation.PushModalAsync(p.AsNavigationPageNoActionBar());
                    }


                }
                else
                {
                    // When masterPage is true the page replaces the MainPage detail area. When
                    // false it is pushed on this page's stack, so the user can go back.
                    bool masterPage = true;
                    // Any title containing Ticket, such as Buy a Ticket, is pushed instead of
                    // replacing the detail.
                    if (item.Title.Contains("Ticket"))
                    {
                        masterPage = false;
                    }

                    // Each other-app title builds GetOtherAppPage with that league's theme and is
                    // always pushed.
                    if (item.Title.Equals(OtherEventsDORVIVIO))
                    {
                        p = new GetOtherAppPage(new DORVIVIOTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsALRENEX))
                    {
                        p = new GetOtherAppPage(new ALRENEXTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsBRARANIA))
                    {
                        p = new GetOtherAppPage(new BRARANIATheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsALRILIA))
                    {
                        p = new GetOtherAppPage(new ALRILIATheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsBRABETIX))
                    {
                        p = new GetOtherAppPage(new BRABETIXTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsSELMELIN))
                    {
                        p = new GetOtherAppPage(new SELMELINTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsTELTEVIK))
                    {
                        p = new GetOtherAppPage(new TELTEVIKTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsRALNONIA))
                    {
                        p = new GetOtherAppPage(new RALNONIATheme());
                        masterPage = false;
                    }
                    else if (item.Title.Equals(OtherEventsALVEZA))
                    {
                        p = new GetOtherAppPage(new ALVEZATheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsCYVIREN))
                    {
                        p = new GetOtherAppPage(new CYVIRENTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsDORTERIO))
                    {
                        p = new GetOtherAppPage(new DORTERIOTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsCALTATO))
                    {
                        p = new GetOtherAppPage(new CALTATOTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsRALTAZA))
                    {
                        p = new GetOtherAppPage(new RALTAZATheme());
                        masterPage = false;

                    }
					else if (item.Title.Equals(OtherEventsMELLAFEN))
					{
                        p = new GetOtherAppPage(new MELLAFENTheme());
                        masterPage = false;
					}
                    else if (item.Title.Equals(OtherEventsUIL))
					{
                        p = new GetOtherAppPage(new UILTheme());
                        masterPage = false;
					}
                    else if (item.Title.Equals(OtherEventsEVSADEX))
                    {
                        p = new GetOtherAppPage(new EVSADEXTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsPRIBERIX))
                    {
                        p = new GetOtherAppPage(new PRIBERIXTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsPRIVIREL))
                    {
                        p = new GetOtherAppPage(new PRIVIRELTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsVELDAVAN))
                    {
                        p = new GetOtherAppPage(new VELDAVANTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsCALVATRO))
                    {
                        p = new GetOtherAppPage(new CALVATROTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsMIREREX))
                    {
                        p = new GetOtherAppPage(new MIREREXTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsZENVEVIK))
                    {
                        p = new GetOtherAppPage(new ZENVEVIKTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsCYVIDEX))
                    {
                        p = new GetOtherAppPage(new CYVIDEXTheme());
                        masterPage = false;

                    }
                    else if (item.Title.Equals(OtherEventsLANLETEC))
                    {
                        p = new GetOtherAppPage(new LANLETECTheme());
                        masterPage = false;

                    }
                    else if (item.Title == "Rankings" && App.CurrentApp.LeagueTicketingEnabled)
                    {
                        // Counts only tickets whose TicketForID is the current LeagueID: first
                        // those with TypeID 0, then those with a nonzero TaxonomyId.
                        var pastUnlimited = UserTicket.Current.Count(t => t.TypeID == 0 && t.TicketForID == App.CurrentApp.Theme.League.LeagueID);
                        var pastSeasonal = UserTicket.Current.Count(t => t.TaxonomyId != 0 && t.TicketForID == App.CurrentApp.Theme.League.LeagueID);

                        // With neither kind, for example 0 and 0, tapping Rankings opens the
                        // purchase page instead. With at least one, for example 1 and 0, Rankings
                        // opens as usual.
                        if (pastUnlimited == 0 && pastSeasonal == 0)
                        {
                            //We are going to force this first purchase equal to this page call
                            App.CurrentApp.Purchasing = true;
                            // The purchase flags on App.CurrentApp are set and SaveNavigationStack
                            // is called before the push. The early return means the detail swap
                            // below does not run.
                            App.CurrentApp.PurchaseMainEventPage = true;
                            Navigation.SaveNavigationStack();
                            Navigation.PushAsync(new TicketPurchasePageExtended());
                            return;
                        }
                        else
                        {
                            p = Activator.CreateInstance(item.TargetType) as ContentPage;
                        }
                    }
                    else
                    {
                        p = Activator.CreateInstance(item.TargetType) as ContentPage;
                    }
                    // homePage is null when the app's root is not a MainPage, and then every
                    // non-modal page is pushed instead.
                    var homePage = Application.Current.MainPage as MainPage;
                    if(p != null)
                    {
                        if(homePage != null && masterPage  )
                        {
                            // Replaces the detail with the new page wrapped in a navigation page,
                            // which starts its own back stack.
                            homePage.Detail = p.AsNavigationPage();
                        }
                        else
                        {
                            Navigation.PushAsync(p);
                        }

                    }

                }
                // Clears the highlight so the same row can be tapped again.
                lstPages.SelectedItem = null;
            }
        }

    }
}
