/*
 * Overrides ten BaseTheme properties with fixed values and holds no fields between calls.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the PRIBERIX league; every getter returns
    /// a constant.
    /// </summary>
    public class PRIBERIXTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // A new League is constructed from the PRIBERIX identifier on each access.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.PRIBERIX);
            }
        }

        public override Color BackgroundColor
        {
            get
            {
                // The background matches every theme here; all colours are parsed from hex on each
                // read.
                return Color.FromHex("#EEEEEE");
            }
        }

        public override Color ActionColor
        {
            get
            {
                return Color.FromHex("#ed2224");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                // ActionColorAlt has the same hex value as LANLETEC and SELMELIN.
                return Color.FromHex("#000000");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Extended registration and ticketing are both on here; only BRASANIA and CYVIDEX
                // turn either off.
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
                // No other theme here uses a count of five.
                return 5;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // Neither store link is shared with another theme.
                return "https://apps.apple.com/us/app/wi-hs-golf/id1477286617";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.priberix";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // HighSchool, like most themes in this set.
                return LeagueType.HighSchool;
            }
        }
    }
}
