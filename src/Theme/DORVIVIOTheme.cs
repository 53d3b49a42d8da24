/*
 * Supplies the theme for the DORVIVIO league by overriding each BaseTheme member with a constant
 * getter, and it stores nothing between reads. League is built from League.Identifier.DORVIVIO
 * each time, and the colors are parsed from hex strings. The feature flags, the image count of 8,
 * the two store links and the HighSchool league type are literals. BaseTheme.SetupXamlResources
 * copies the colors and the account text derived from League into XAML resources.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class DORVIVIOTheme : BaseTheme
    {
        public override League League
        {
            get
            {
                // Builds a new object on every read, so callers that keep one result hold an
                // instance separate from later reads.
                return new League(League.Identifier.DORVIVIO);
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
                return Color.FromHex("#21528f");
            }
        }
        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#c18027");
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
                return 8;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                return "https://apps.apple.com/us/app/velterix365-golf/id1141594905";
            }
        }
        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.ionicframework.velterix365732952&hl=en";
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
