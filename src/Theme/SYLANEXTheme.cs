/*
 * Overrides ten BaseTheme properties with fixed literals and keeps no fields, so every read
 * returns the same data.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the SYLANEX league, a junior league.
    /// </summary>
    public class SYLANEXTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Builds a new League from the SYLANEX identifier on every read.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.SYLANEX);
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
                // The two action colours are separate hex literals, parsed each time they are
                // read.
                return Color.FromHex("#169D65");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#cc243d");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags are on, as for every theme here except BRASANIA and CYVIDEX.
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
                // One image, like LANLETEC, LAST and VELDAVAN.
                return 1;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // This App Store link is the same one the BRANONOR theme returns, so changing one
                // does not change the other.
                return "https://apps.apple.com/us/app/zenvevik-golf/id1468164573?ls=1";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                // Unlike its App Store link, this Google Play package name is not shared with
                // BRANONOR.
                return "https://play.google.com/store/apps/details?id=com.quaravex.sylanex";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // Junior, the same league type as BRANONOR.
                return LeagueType.Junior;
            }
        }
    }
}
