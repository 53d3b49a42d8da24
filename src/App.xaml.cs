/*
 * Sets up the application root. The themed constructor loads a theme's XAML resources, stores the
 * theme in Theme and shows a splash page inside a themed navigation page. Both constructors send
 * unhandled exceptions to a console logger. The properties hold app-wide state that pages share,
 * such as the purchase navigation stack that the PageExtensions helpers save and restore. On
 * start, a stored flag makes a stored login get logged out, and only while that flag is still
 * missing.
 */
using System;
using System.Collections.Generic;
using CYDEVEX.API;
using CYDEVEX.Page;
using CYDEVEX.Theme;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CYDEVEX
{
	public partial class App : Xamarin.Forms.Application
	{
        #region Properties

        /// <summary>
        /// Written by SaveNavigationStack and read back, last page first, by
        /// RestoreNavigationStack; it stays null until a save happens.
        /// </summary>
        public IReadOnlyList<Xamarin.Forms.Page> PurchaseNavigationStack;
        /// <summary>
        /// Casts Application.Current to App, so it only works while the running application is this
        /// class.
        /// </summary>
        public static App CurrentApp { get { return (App)Xamarin.Forms.Application.Current; } }
        /// <summary>
        /// Only the themed constructor sets this; AsNavigationPage and RankingOption.DisplayColor
        /// read its ActionColor.
        /// </summary>
        public BaseTheme Theme { get; private set; }
        public string DuplicateSessionMessage { get; set; }
        public bool DuplicateFound { get; set; }
        public bool Purchasing { get; set; } = false;
        public Model.Event PurchaseEvent { get; set; }
        public bool PurchaseMainEventPage { get; set; } = false;
        public bool ReloadTickets { get; set; } = false;
		public bool FromMain { get; set; } = false;
        public bool LeagueTicketingEnabled { get; set; } = false;
        public int AndroidTabBar { get; set; }
        public bool CheckedLatestBuild { get; set; }
        public bool NewBuildAvailable { get; set; }
        public string Build { get; set; }
        public string Version { get; set; }
        public string Identifier { get; set; }
        public string AppStoreUrl { get; set; }
        public bool NaggedNewestBuild { get; set; }
        public bool AllowEventNavigation { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Only loads the XAML and hooks the exception handler; Theme and MainPage stay unset here.
        /// </summary>
        public App()
		{
			InitializeComponent();
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.HandleUnhandledException);
        }

        public App(BaseTheme theme)
        {
            InitializeComponent();
            // Theme resources are added after InitializeComponent has loaded the XAML-declared
            // ones.
            theme.SetupXamlResources(Resources);
            this.Theme = theme;

            // Theme is assigned first because AsNavigationPage reads Theme.ActionColor through
            // App.CurrentApp to colour the bar.
            this.MainPage = new SplashPage().AsNavigationPage();
            this.MainPage.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, this.Theme.ActionColor);
            this.MainPage.SetValue(Xamarin.Forms.NavigationPage.BarTextColorProperty, Xamarin.Forms.Color.White);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.HandleUnhandledException);
        }

		#endregion

		#region Xamarin.Forms App Life Cycle

		protected override void OnStart ()
		{
            // The "2387" key works as a stored flag. While it is missing, it is added and saved,
            // so later starts skip this block, and a login restored from storage is logged out.
            if (!Application.Current.Properties.ContainsKey("2387"))
            {
                Application.Current.Properties.Add("2387", "2387");
                Application.Current.SavePropertiesAsync();
                if (WebService.LoginFromStorage())
                {
                    WebService.Logout();
                }
            }
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
        }

		#endregion

        #region Unhandled Exception Catcher
        protected void HandleUnhandledException(object sender, System.UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is typed as object; the cast expects an Exception, and only its
            // message is written to the console.
            var exception = (Exception)args.ExceptionObject;

            System.Console.WriteLine("========= MyHandler caught : " + exception.Message);
        }
        #endregion

        #region CanHandle Back!

        /// <summary>
        /// True when the main page is not a NavigationPage. Otherwise it is true only when pages
        /// sit above the root: a stack of 1 gives false, a stack of 3 gives true.
        /// </summary>
        public bool CanHandleBack
        {
            get {
                var nav = App.Current.MainPage as NavigationPage;
                if (nav == null)
                    return true;
                return nav.Navigation.NavigationStack.Count > 1;
            }
        }

        #endregion
        
    }
}
