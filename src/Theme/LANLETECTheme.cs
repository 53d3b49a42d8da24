/*
 * Overrides ten BaseTheme properties with fixed literals and keeps no state between reads.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the LANLETEC league.
    /// </summary>
    public class LANLETECTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Builds a new League from the LANLETEC identifier on each read.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.LANLETEC);
            }
        }

        public override Color BackgroundColor
        {
            get
            {
                // This is the same background string as every other theme here, parsed again on
                // each read.
                return Color.FromHex("#EEEEEE");
            }
        }

        public override Color ActionColor
        {
            get
            {
                return Color.FromHex("#055f4a");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                // ActionColorAlt has the same hex value that PRIBERIX and SELMELIN return.
                return Color.FromHex("#000000");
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
                // One image, a count shared with LAST, SYLANEX and VELDAVAN.
                return 1;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // Both store links are unique to this theme.
                return "https://apps.apple.com/us/app/lanletec-golf/id1556539094";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.lanletec";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // AmateurJunior is returned only by this theme.
                return LeagueType.AmateurJunior;
            }
        }
    }
}
