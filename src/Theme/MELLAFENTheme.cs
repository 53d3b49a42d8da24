/*
 * Overrides ten BaseTheme properties with constants and keeps no state, so every instance behaves
 * the same.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the MELLAFEN league; every getter returns
    /// a constant.
    /// </summary>
    public class MELLAFENTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // A fresh League is built from the MELLAFEN identifier on each read.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.MELLAFEN);
            }
        }

        public override Color BackgroundColor
        {
            get
            {
                // Every other theme here returns this same background string.
                return Color.FromHex("#EEEEEE");
            }
        }

        public override Color ActionColor
        {
            get
            {
                // Both action colours come from hex literals parsed on every access.
                return Color.FromHex("#d2ac67");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#003263");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags are on; only BRASANIA and CYVIDEX turn either off.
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
                // Four images, the most common count among these themes.
                return 4;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // No other theme uses this App Store link.
                return "https://apps.apple.com/us/app/pa-hs-golf/id1477286009";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.mellafen";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // HighSchool, the league type shared by most themes here.
                return LeagueType.HighSchool;
            }
        }
    }
}
