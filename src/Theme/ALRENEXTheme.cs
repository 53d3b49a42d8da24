/*
 * Supplies the theme for the ALRENEX league by overriding each BaseTheme member with a constant,
 * and nothing is cached, so every read rebuilds its value. League is built from
 * League.Identifier.ALRENEX, the colors are parsed from hex strings, and the flags, image count of
 * 4, store links and HighSchool league type are literals. BaseTheme.SetupXamlResources later
 * copies the colors and the account text derived from League into a resource dictionary.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class ALRENEXTheme : BaseTheme
    {
        public override League League
        {
            get
            {
                // Builds a new object on each read, so AccountsValidOnText, which reads League
                // twice, works with two separate instances.
                return new League(League.Identifier.ALRENEX);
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
                return Color.FromHex("#e7ad11");
            }
        }
        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#10165b");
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
                return "https://apps.apple.com/us/app/ca-hs-golf/id1477205170";
            }
        }
        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.alrenex";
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
