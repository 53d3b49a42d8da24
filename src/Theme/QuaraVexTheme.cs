/*
 * Supplies the theme for the QuaraVex league by overriding each BaseTheme member with a constant,
 * and no value is stored. It differs from the other themes here: both feature flags are false, the
 * image count is 1 and the league type is Amateur. League is built from League.Identifier.QuaraVex
 * on every read, and the colors are parsed from hex strings. BaseTheme.SetupXamlResources copies
 * the colors and the account text into XAML resources.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class QuaraVexTheme : BaseTheme
    {
        public override League League
        {
            get
            {
                return new League(League.Identifier.QuaraVex);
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
                return Color.FromHex("#14284e");
            }
        }
        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#b7985b");
            }
        }
        public override bool UseExtendedRegistration
        {
            get
            {
                // Returns false here and in UseTicketing, while each other theme in this folder
                // returns true for both flags.
                return false;
            }
        }
        public override bool UseTicketing
        {
            get
            {
                return false;
            }
        }
        public override int BackgroundImageCount
        {
            get
            {
                return 1;
            }
        }
        public override string AppItunesLink
        {
            get
            {
                return "https://appsto.re/us/CqWldb.i";
            }
        }
        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.quaravex";
            }
        }
        public override LeagueType LeagueType
        {
            get
            {
                return LeagueType.Amateur;
            }
        }
    }
}
