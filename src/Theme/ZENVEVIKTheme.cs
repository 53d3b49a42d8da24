/*
 * Supplies the theme for the ZENVEVIK league by overriding each BaseTheme member with a constant,
 * and no value is stored. League is built from League.Identifier.ZENVEVIK per read, and the colors
 * are parsed from hex strings. The flags, the image count of 3, the store links and the league
 * type are literals. BaseTheme.SetupXamlResources copies the colors and the League-derived account
 * text into XAML resources.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class ZENVEVIKTheme : BaseTheme
    {
        public override League League
        {
            get
            {
                return new League(League.Identifier.ZENVEVIK);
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
                return Color.FromHex("#0f75bc");
            }
        }
        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#cddc29");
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
                return 3;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                return "https://apps.apple.com/us/app/zenvevik-golf/id1468164573?ls=1";
            }
        }
        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.zenvevik";
            }
        }
        public override LeagueType LeagueType
        {
            get
            {
                // Only this theme returns Junior; the others return HighSchool, except
                // QuaraVexTheme, which returns Amateur.
                return LeagueType.Junior;
            }
        }
    }
}
