/*
 * Styles BorderlessPicker on Android once, on first attach. A visible BorderColor tints the native
 * underline, and any other color removes the background. In both cases the margins and padding of
 * the native control and of its renderer are set to zero, so the picker sits flush.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using CYDEVEX.Droid;
using CYDEVEX.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using AView = Android.Views.View;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer (typeof (BorderlessPicker), typeof (BorderlessPickerRenderer))]
namespace CYDEVEX.Droid
{
	public class BorderlessPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
	{
		public BorderlessPickerRenderer (Context context) : base (context) { }

		protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.Picker> e)
		{
			base.OnElementChanged (e);

			if (e.OldElement == null) {
				var element = (BorderlessPicker)Element;
				Color? borderColor = element.BorderColor;
				// A null color, or one with alpha 0 such as a fully transparent color, takes the
				// borderless branch below.
				if (borderColor != null && borderColor.Value.A > 0) {
					// Lollipop and newer tint the background through BackgroundTintList. Older
					// versions recolour the existing background drawable with an SrcAtop color
					// filter instead.
					if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) {
						Control.BackgroundTintList = ColorStateList.ValueOf (element.BorderColor.Value.ToAndroid ());
					} else {
						var editTextDrawable = Control.Background;
						editTextDrawable.SetColorFilter (new global::Android.Graphics.Color ((int)element.BorderColor.Value.ToAndroid ()), PorterDuff.Mode.SrcAtop);
					}
					var marginLayoutParams = new ViewGroup.MarginLayoutParams (Control.LayoutParameters);
					marginLayoutParams.SetMargins (0, 0, 0, 0);
					// The same MarginLayoutParams instance is applied to both the renderer and the
					// native control.
					LayoutParameters = marginLayoutParams;
					Control.LayoutParameters = marginLayoutParams;
					Control.SetPadding (0, 0, 0, 0);
					SetPadding (0, 0, 0, 0);
				} else {
					Control.Background = null;
					var marginLayoutParams = new ViewGroup.MarginLayoutParams (Control.LayoutParameters);
					marginLayoutParams.SetMargins (0, 0, 0, 0);
					LayoutParameters = marginLayoutParams;
					Control.LayoutParameters = marginLayoutParams;
					Control.SetPadding (0, 0, 0, 0);
					SetPadding (0, 0, 0, 0);
				}
			}
		}
	}
}
