/*
 * Supplies the theme for the DORTERIO league by overriding each BaseTheme member with a constant,
 * and no value is cached. League is built from League.Identifier.DORTERIO on every read, and the
 * colors are parsed from hex strings each time. The flags, the image count of 8, the store links
 * and the HighSchool league type are literals. BaseTheme.SetupXamlResources pushes the colors and
 * the League-based account text into a resource dictionary.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public class DORTERIOTheme : BaseTheme
    {
        public override League League
        {
            get
            {
                return new League(League.Identifier.DORTERIO);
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
                // SetupXamlResources publishes this value under "ActionColor", and
                // EventPairingSortBy reads it at the moment its Sort changes.
                return Color.FromHex("#30355f");
            }
        }
        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#9d8558");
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
                return "https://apps.apple.com/us/app/dorterio-golf/id1422653495";
            }
        }
        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.dorterio";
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
