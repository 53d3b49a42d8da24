/*
 * Supplies the theme for the ALRILIA league by overriding each BaseTheme member with a constant,
 * and no value is stored. League is built from League.Identifier.ALRILIA on every read, and the
 * colors are parsed from hex strings each time. The flags, the image count of 11, the store links
 * and the HighSchool league type are literals. BaseTheme.SetupXamlResources copies the colors and
 * the League-based account text into a resource dictionary.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class ALRILIATheme : BaseTheme
    {
        public override League League
        {
            get
            {
                return new League(League.Identifier.ALRILIA);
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
                // SetupXamlResources publishes this value under the "ActionColor" key, and
                // EventPairingSortBy also reads it directly to paint its sort buttons.
                return Color.FromHex("#009C7F");
            }
        }
        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#FF7023");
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
                return 11;
            }
        }
        public override string AppItunesLink
        {
            get
            {
                return "https://apps.apple.com/us/app/alrilia-golf/id1443870246";
            }
        }
        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.alrilia";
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
