/*
 * Hosts the Xamarin.Forms app in a portrait-locked Android activity. OnCreate sets up the native
 * layouts and plugins, starts Forms, configures the shared image manager and loads the themed App.
 * The two overrides send permission results to Xamarin.Essentials and let the App block the back
 * button.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;

namespace DORVIVIO.Droid
{
	[Activity (Label = "DRADADEX Golf", Icon = "@mipmap/ic_launcher", Theme = "@style/MyTheme", MainLauncher = false, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			// Both layout resources must be set before base.OnCreate, which inflates the tab bar
			// and toolbar from them.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;
			base.OnCreate (bundle);
			Forms.SetFlags ("RadioButton_Experimental");
			Xamarin.Essentials.Platform.Init (this, bundle);
			Rg.Plugins.Popup.Popup.Init (this);
			Refractored.XamForms.PullToRefresh.Droid.PullToRefreshLayoutRenderer.Init ();
			Forms.SetFlags ("RadioButton_Experimental");
			// Forms flags only take effect when they are set before Forms.Init.
			Forms.Init (this, bundle);

			CYDEVEX.Images.ImageManager.Instance.SvgImageLocation = "DORVIVIO.Droid.SVG.DORVIVIO";
			// Density is the ratio to a 160 dpi screen, so a 320 dpi device gives a ScaleFactor of
			// 2.0.
			CYDEVEX.Images.ImageManager.Instance.ScaleFactor = this.Resources.DisplayMetrics.Density;
			LoadApplication (new CYDEVEX.App (new CYDEVEX.Theme.DORVIVIOTheme ()));
			CYDEVEX.App.CurrentApp.AndroidTabBar = Resource.Id.tabbar_tabbar;
		}

		public override void OnRequestPermissionsResult (int requestCode, string [] permissions, [GeneratedEnum] Android.Content.PM.Permission [] grantResults)
		{
			Xamarin.Essentials.Platform.OnRequestPermissionsResult (requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult (requestCode, permissions, grantResults);
		}

		public override void OnBackPressed ()
		{
			// When the App reports it cannot handle back, the press is dropped and the activity
			// stays open.
			if (CYDEVEX.App.CurrentApp.CanHandleBack)
				base.OnBackPressed ();
		}
	}

}
