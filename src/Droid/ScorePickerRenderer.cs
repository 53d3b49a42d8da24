/*
 * Renders ScorePicker as centered 18 sp bold text, applied on each element change when the native
 * control exists.
 */
using CYDEVEX.Page;
using CYDEVEX.View;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CYDEVEX.Droid;

[assembly: ExportRenderer (typeof (ScorePicker), typeof (ScorePickerRenderer))]
namespace CYDEVEX.Droid
{
	public class ScorePickerRenderer : PickerRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
		{
			base.OnElementChanged (e);
			if (Control != null)
			{
				Control.Gravity = GravityFlags.CenterHorizontal;
				Control.TextSize = 18;
				// A null typeface with Bold style makes Android use its default font in bold.
				Control.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
			}
		}
	}
}
