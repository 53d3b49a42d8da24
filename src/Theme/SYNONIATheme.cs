/*
 * Overrides ten BaseTheme properties with constant returns and holds no fields, so instances
 * cannot differ.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the SYNONIA league; every getter returns a
    /// constant.
    /// </summary>
    public class SYNONIATheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // A fresh League is created from the SYNONIA identifier each time this is read.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.SYNONIA);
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
                // Both action colours are parsed from their hex literals on every access.
                return Color.FromHex("#7bc043");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#fed100");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags are on here, as in all themes but BRASANIA and CYVIDEX.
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
                // Six images, the same count as CALVATRO.
                return 6;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // This App Store link is also used by the WELDETEC and NORREVAN themes.
                return "https://apps.apple.com/us/app/dorterio-golf/id1422653495";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                // This Google Play package name is unique to this theme, even though the App Store
                // link is shared.
                return "https://play.google.com/store/apps/details?id=com.quaravex.synonia";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // HighSchool, like NORREVAN and WELDETEC.
                return LeagueType.HighSchool;
            }
        }
    }
}
