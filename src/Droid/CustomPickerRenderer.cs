/*
 * Renders CustomPicker with a 13 sp native text size, reapplied on every element change whenever
 * the native control exists.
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

[assembly: ExportRenderer (typeof (CustomPicker), typeof (CustomPickerRenderer))]
namespace CYDEVEX.Droid
{
	public class CustomPickerRenderer : PickerRenderer
	{
		public CustomPickerRenderer (Context context) : base (context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
		{
			base.OnElementChanged (e);
			if (Control != null)
			{
				// TextSize set this way is in scaled pixels, so it grows with the user's font-size
				// setting.
				Control.TextSize = 13;
			}
		}
	}
}
