/*
 * Overrides ten BaseTheme properties with hard-coded values and keeps no state, so repeated reads
 * agree.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the PRIVIREL league; every getter returns a
    /// constant.
    /// </summary>
    public class PRIVIRELTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Each read constructs a new League from the PRIVIREL identifier.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.PRIVIREL);
            }
        }

        public override Color BackgroundColor
        {
            get
            {
                // The background string is identical in every theme here.
                return Color.FromHex("#EEEEEE");
            }
        }

        public override Color ActionColor
        {
            get
            {
                // Both action colours are hex literals, parsed again on every call.
                return Color.FromHex("#294078");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#e3412b");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags are on here, as in every theme except BRASANIA and CYVIDEX.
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
                // Four images, the most common count in this set.
                return 4;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // No other theme returns this App Store link.
                return "https://apps.apple.com/us/app/wy-hs-golf/id1477287754";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.privirel";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // HighSchool, the league type ten of these themes return.
                return LeagueType.HighSchool;
            }
        }
    }
}
