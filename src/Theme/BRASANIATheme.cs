/*
 * Overrides ten BaseTheme properties with fixed values and keeps no state, so each getter gives
 * the same answer on every call.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding for the BRASANIA league, one of the few themes with both extra
    /// features off.
    /// </summary>
    public class BRASANIATheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // A new League is constructed from the BRASANIA identifier on each access.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.BRASANIA);
            }
        }

        public override Color BackgroundColor
        {
            get
            {
                return Color.FromHex("#EEEEEE");
            }
        }

        public override Color ActionColor
        {
            get
            {
                return Color.FromHex("#106533");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#d46142");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // This is the only theme here that returns false for this flag.
                return false;
            }
        }

        public override bool UseTicketing
        {
            get
            {
                // CYVIDEX also turns ticketing off; every other theme here returns true.
                return false;
            }
        }

        public override int BackgroundImageCount
        {
            get
            {
                // Four background images, the count used most often across these themes.
                return 4;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // Unlike the other themes, this App Store link is a short redirect form rather
                // than a full store page path.
                return "https://appsto.re/us/CqWldb.i";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.brasania";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // Junior even though both features are off; the league type and the flags are
                // separate literals.
                return LeagueType.Junior;
            }
        }
    }
}
