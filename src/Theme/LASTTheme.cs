/*
 * Overrides ten BaseTheme properties with literal values and stores no fields, giving the LAST
 * league its colours, feature flags, store links and league type.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class LASTTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Each read builds a new League from the LAST identifier instead of reusing one.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.LAST);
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
                return Color.FromHex("#e83e39");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                // Both action colours are parsed from hex strings on every call.
                return Color.FromHex("#58585b");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags are on, as for most themes here.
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
                // One background image, like LANLETEC, SYLANEX and VELDAVAN.
                return 1;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // This link carries the same store id as the BRANONOR and SYLANEX themes.
                return "https://apps.apple.com/us/app/last-golf/id1468164573?ls=1";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                // Only this theme returns this Google Play link.
                return "https://play.google.com/store/apps/details?id=com.quaravex.last";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // Junior, the same league type as BRANONOR and SYLANEX.
                return LeagueType.Junior;
            }
        }
    }
}
