/*
 * Overrides ten BaseTheme properties with literal values and holds no state, so the results never
 * vary between calls.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the TELTEVIK league; every getter returns
    /// a constant.
    /// </summary>
    public class TELTEVIKTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Builds a new League from the TELTEVIK identifier on every read.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.TELTEVIK);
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
                return Color.FromHex("#003569");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                // Both action colours are parsed from hex literals each time they are read.
                return Color.FromHex("#EF2B2F");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Both feature flags are on; only BRASANIA and CYVIDEX turn either off.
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
                // Four images, the count used most often here.
                return 4;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // Neither store link is shared with another theme.
                return "https://apps.apple.com/us/app/ia-boys-golf/id1500148417";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.teltevik";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // HighSchool, like SELMELIN and most other themes here.
                return LeagueType.HighSchool;
            }
        }
    }
}
