/*
 * Supplies the theme for the BRABETIX league by overriding each BaseTheme member with a constant,
 * and nothing is stored between reads. League is built from League.Identifier.BRABETIX, and the
 * two action colors are parsed from hex strings on each access. The feature flags, the image count
 * of 4, the store links and the HighSchool league type are literals. BaseTheme.SetupXamlResources
 * reads the colors and the League-derived account text into a resource dictionary.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class BRABETIXTheme : BaseTheme
    {
        public override League League
        {
            get
            {
                // Builds a new League on every read, so separate reads never return the same
                // reference.
                return new League(League.Identifier.BRABETIX);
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
                return Color.FromHex("#004a2f");
            }
        }
        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#a1ba17");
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
                return 4;
            }
        }
        public override string AppItunesLink
        {
            get
            {
                return "https://apps.apple.com/us/app/hi-hs-golf/id1477280390";
            }
        }
        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.brabetix";
            }
        }
        public override LeagueType LeagueType
        {
            get
            {
                return LeagueType.HighSchool;
            }
        }
    }
}
