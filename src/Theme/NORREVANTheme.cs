/*
 * Overrides ten BaseTheme properties with literal returns and keeps no fields, so nothing can
 * alter them at run time.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the NORREVAN league; every getter returns
    /// a constant.
    /// </summary>
    public class NORREVANTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Builds a new League from the NORREVAN identifier each time it is read.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.NORREVAN);
            }
        }

        public override Color BackgroundColor
        {
            get
            {
                // Every theme here returns this same background string.
                return Color.FromHex("#EEEEEE");
            }
        }

        public override Color ActionColor
        {
            get
            {
                // The two action colours are separate hex literals parsed on every call.
                return Color.FromHex("#0057ab");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#ffdd00");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both flags are on, matching most themes in this set.
                return true;
            }
        }

        public override bool UseTicketing
        {
            get
            {
                return true;
            }
        }

        public override int BackgroundImageCount
        {
            get
            {
                // Four background images, like MELLAFEN and PRIVIREL.
                return 4;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // This App Store link is also used by the WELDETEC and SYNONIA themes.
                return "https://apps.apple.com/us/app/dorterio-golf/id1422653495";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                // Unlike the App Store link, this Google Play package name is unique to this
                // theme.
                return "https://play.google.com/store/apps/details?id=com.quaravex.norrevan";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // HighSchool, the most common league type among these themes.
                return LeagueType.HighSchool;
            }
        }
    }
}
