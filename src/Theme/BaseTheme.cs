/*
 * Defines what each league theme must supply: colors, feature flags, store links, background image
 * count and league type. Two members build on those abstract values. AccountsValidOnText turns
 * League.AppName into a fixed sentence, and SetupXamlResources copies four values into a
 * ResourceDictionary under fixed keys so that XAML can look them up.
 */
using CYDEVEX.Model;
using Xamarin.Forms;

namespace CYDEVEX.Theme
{
    public abstract class BaseTheme
    {
        public abstract League League { get; }
        public abstract Color BackgroundColor { get; }
        public abstract Color ActionColor { get; }
        public abstract Color ActionColorAlt { get; }
        public abstract bool UseExtendedRegistration { get; }
        public abstract bool UseTicketing { get; }
        public abstract string AppItunesLink { get; }
        public abstract string AppGoogleLink { get; }
        public abstract int BackgroundImageCount { get; }
        public abstract LeagueType LeagueType { get; }

        public string AccountsValidOnText
        {
            get
            {
                // League is read twice and may be a new object each time; a null League gives an
                // empty string, so AppName is never touched.
                if (League != null)
                    return string.Format("quaraVex accounts are valid on {0}", League.AppName);
                else
                    return string.Empty;
            }
        }

        public void SetupXamlResources(ResourceDictionary resources)
        {
            // XAML lookups must use these exact key strings; the values are copied once, so a
            // later theme change needs another call.
            resources["BackgroundColor"] = BackgroundColor;
            resources["ActionColor"] = ActionColor;
            resources["ActionColorAlt"] = ActionColorAlt;
            resources["AccountsValidOnText"] = AccountsValidOnText;
        }
    }
}
