/*
 * Overrides ten BaseTheme properties with hard-coded returns and declares no fields, so the theme
 * carries no per-instance data.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the CALVATRO league, a junior league.
    /// </summary>
    public class CALVATROTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Constructs a new League from the CALVATRO identifier each time the property is
                // read.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.CALVATRO);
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
                // The two action colours are separate hex literals, parsed by Color.FromHex on
                // each call.
                return Color.FromHex("#7a1501");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#cdbc6a");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags return true here, as in most themes in this set.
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
                // Six images; SYNONIA is the only other theme with this count.
                return 6;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // No other theme here uses this App Store link.
                return "https://apps.apple.com/us/app/calvatro-golf/id1500364259";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.calvatro";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // Junior, the same league type as BRANONOR and VELDAVAN.
                return LeagueType.Junior;
            }
        }
    }
}
