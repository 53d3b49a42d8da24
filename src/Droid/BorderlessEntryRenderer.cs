/*
 * Registers a renderer for every Entry that removes the native background drawable, and with it
 * the Android underline, on first attach only (when OldElement is null).
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using CYDEVEX.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (Entry), typeof(BorderlessEntryRenderer))]
namespace CYDEVEX.Droid
{
	public class BorderlessEntryRenderer : EntryRenderer
	{
		public BorderlessEntryRenderer (Context context) : base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged (e);

			if (e.OldElement == null) {
				Control.Background = null;
			}
		}
	}
}
