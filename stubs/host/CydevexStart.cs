// Stand-in for MainActivity.OnCreate (src/DORVIVIO/Droid/MainActivity.cs): image settings, then the app with its league's theme.
using System;

namespace StandIn.Host
{
	public partial class HostApp
	{
		/// <summary>Starts CYDEVEX.App as MainActivity does; theme names a class of CYDEVEX.Theme (default DORVIVIOTheme).</summary>
		public static HostApp Start(string theme = null)
		{
			var themeName = string.IsNullOrEmpty(theme) ? "DORVIVIOTheme" : theme;
			var themeType = typeof(CYDEVEX.Theme.BaseTheme).Assembly.GetType("CYDEVEX.Theme." + themeName)
				?? throw new ArgumentException("no theme class CYDEVEX.Theme." + themeName);
			return Start(() =>
			{
				CYDEVEX.Images.ImageManager.Instance.SvgImageLocation = "DORVIVIO.Droid.SVG.DORVIVIO";
				CYDEVEX.Images.ImageManager.Instance.ScaleFactor = 1;
				return new CYDEVEX.App((CYDEVEX.Theme.BaseTheme)Activator.CreateInstance(themeType));
			});
		}
	}
}
