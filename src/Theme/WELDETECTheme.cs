/*
 * Overrides ten BaseTheme properties with literals and holds no fields, so repeated reads always
 * agree.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the WELDETEC league; every getter returns
    /// a constant.
    /// </summary>
    public class WELDETECTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Each read constructs a new League from the WELDETEC identifier.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.WELDETEC);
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
                // SYREMEX returns the same two colour strings, and its image count of eight
                // matches too.
                return Color.FromHex("#154f8f");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#6e6f72");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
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
                // Eight is the largest image count among these themes.
                return 8;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // NORREVAN and SYNONIA return this exact App Store link.
                return "https://apps.apple.com/us/app/dorterio-golf/id1422653495";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                // Unlike most themes here, this Google Play package name does not follow the
                // league name.
                return "https://play.google.com/store/apps/details?id=com.quaravex.dorterio";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // HighSchool, like SYREMEX.
                return LeagueType.HighSchool;
            }
        }
    }
}
