/*
 * Overrides ten BaseTheme properties with literal results and stores nothing between calls.
 */
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    /// <summary>
    /// Holds the fixed branding and feature settings for the CYVIDEX league, an amateur league.
    /// </summary>
    public class CYVIDEXTheme : BaseTheme
    {
        public override CYDEVEX.Model.League League
        {
            get
            {
                // Returns a newly built League on each read, keyed by the CYVIDEX identifier.
                return new CYDEVEX.Model.League(CYDEVEX.Model.League.Identifier.CYVIDEX);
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
                // Both action colours are parsed from hex on every access.
                return Color.FromHex("#052b47");
            }
        }

        public override Color ActionColorAlt
        {
            get
            {
                return Color.FromHex("#6ec4e8");
            }
        }

        public override bool UseExtendedRegistration
        {
            get
            {
                // Extended registration stays on while ticketing below is off, a split no other
                // theme here makes.
                return true;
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
                // Four background images, matching EVSADEX, MELLAFEN and several others.
                return 4;
            }
        }

        public override string AppItunesLink
        {
            get
            {
                // Each store link belongs to this theme alone.
                return "https://apps.apple.com/us/app/cyvidex/id1512515518";
            }
        }

        public override string AppGoogleLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=com.quaravex.cyvidex";
            }
        }

        public override LeagueType LeagueType
        {
            get
            {
                // Amateur is returned by no other theme here; LANLETEC uses AmateurJunior.
                return LeagueType.Amateur;
            }
        }
    }
}
