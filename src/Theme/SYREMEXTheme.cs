using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the SYREMEX league; every getter returns
    /// a constant.
    /// </summary>
    public class SYREMEXTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // A new League object is built on each read, so two reads never give the same
                // instance.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.SYREMEX);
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
                // Both colours and the image count match the WELDETEC theme exactly; they are kept
                // separately, so changing one does not change the other.
                return Color.FromHex("#154f8f");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#6e6f72");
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
                // The store id in this link is the same one the WELDETEC theme uses.
                return "https://apps.apple.com/us/app/syremex-golf/id1422653495";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.syremex";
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
