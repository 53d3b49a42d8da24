/*
 * Tells the user that the league's golf events are reached through another app, naming it from the
 * theme's league, and opens that app's store link for the current platform.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CYDEVEX.Model;
using CYDEVEX.Theme;

namespace CYDEVEX.Page
{
    public partial class GetOtherAppPage : ContentPage
    {
        BaseTheme theme;

        public GetOtherAppPage(BaseTheme theme)
        {
            InitializeComponent();

            this.theme = theme;

            Title = string.Format("Get the {0} Golf App", theme.League.AppName);

            lblInstructions.Text = string.Format("{0} golf events are accessible on mobile using the {1} Golf App.", theme.League.LongName, theme.League.AppName);
        }

        void GetTheApp_Clicked(object sender, EventArgs e)
        {
            // Only iOS and Android have a link; on other platforms the button does nothing.
            switch (Device.OS)
            {
                case TargetPlatform.iOS:

                    Device.OpenUri(new Uri(theme.AppItunesLink));
                    return;

                case TargetPlatform.Android:

                    Device.OpenUri(new Uri(theme.AppGoogleLink));
                    return;
            }
        }
    }
}
