/*
 * Overrides ten BaseTheme properties with literals and holds no fields, so its answers cannot
 * change while the app runs.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the BRANONOR league, a junior league.
    /// </summary>
    public class BRANONORTheme : BaseTheme
    {
        /// <summary>
        /// Each read builds a new League from the identifier rather than returning a cached
        /// instance.
        /// </summary>
        public override CYDEVEX.Model.League League
        {
            get
            {
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.BRANONOR);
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
                // Both action colours are parsed from their hex strings again on every read.
                return Color.FromHex("#c52026");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#16214d");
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
                // No other theme here returns a count of two.
                return 2;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // SYLANEX returns this exact string, and LAST uses a link with the same store id.
                return "https://apps.apple.com/us/app/zenvevik-golf/id1468164573?ls=1";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                // This Google Play package name does not follow the league name, as is also the
                // case for SELMELIN and WELDETEC.
                return "https://play.google.com/store/apps/details?id=com.quaravex.zenvevik";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // Junior, like BRASANIA, CALVATRO, LAST, SYLANEX and VELDAVAN.
                return LeagueType.Junior;
            }
        }
    }
}
