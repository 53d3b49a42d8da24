/*
 * Overrides ten BaseTheme properties with constants and keeps no fields, so nothing here changes
 * while the app runs.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the VELDAVAN league, a junior league.
    /// </summary>
    public class VELDAVANTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // A new League is built from the VELDAVAN identifier on every access.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.VELDAVAN);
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
                return Color.FromHex("#009246");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                // Both action colours are hex literals, parsed each time they are read.
                return Color.FromHex("#016836");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags are on, as in every theme except BRASANIA and CYVIDEX.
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
                // One image, like LANLETEC, LAST and SYLANEX.
                return 1;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // Both store links are unique to this theme.
                return "https://apps.apple.com/us/app/veldavan-golf/id1490037622";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.veldavan";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // Junior, like BRANONOR, CALVATRO and SYLANEX.
                return LeagueType.Junior;
            }
        }
    }
}
