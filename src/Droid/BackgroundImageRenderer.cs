using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using CYDEVEX.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace CYDEVEX.Droid
{
	/// <summary>
	/// Scales its drawable from the top-left corner so the image covers the whole frame; overflow
	/// is clipped at the right and bottom.
	/// </summary>
	public class BackgroundImageView : ImageView
	{
		public BackgroundImageView (Context context) : this (context, null, 0)
		{
		}

		public BackgroundImageView (Context context, Android.Util.IAttributeSet attributeSet) : this (context, attributeSet, 0)
		{
		}

		public BackgroundImageView (Context context, Android.Util.IAttributeSet attributeSet, int style) : base (context, attributeSet, style)
		{
			SetScaleType (Android.Widget.ImageView.ScaleType.Matrix);
		}

		protected override bool SetFrame (int frameLeft, int frameTop, int frameRight, int frameBottom)
		{
			if (Drawable == null) {
				// If no Drawable is into the view, we don't need to do anything
				// If you don't test this, it still works, but does a few useless calculations
				return base.SetFrame (frameLeft, frameTop, frameRight, frameBottom);
			}
			float viewWidth = frameRight - frameLeft; //get the width of the view
			float viewHeight = frameBottom - frameTop; //and the height
			float drawableWidth = Drawable.IntrinsicWidth;//get the width of the image
			float drawableHeight = Drawable.IntrinsicHeight;//get the height of the image
			float scale = 1.0f;

			// Example: a 400×300 view with a 200×200 image gives scales 2 and 1.5; the larger, 2,
			// covers both sides. An image at least as large as the view on both sides stays at
			// scale 1.
			if (viewWidth > drawableWidth || viewHeight > drawableHeight) {
				// If the view is larger than the image, scale it up
			
				float scaleWidth = viewWidth / drawableWidth;
				float scaleHeight = viewHeight / drawableHeight;
				scale = Math.Max (scaleWidth, scaleHeight);
			}
			var imageMatrix = this.ImageMatrix;
			imageMatrix.SetScale (scale, scale, 0, 0);
			// Assigned back so the view applies the new scale.
			this.ImageMatrix = imageMatrix;
			return base.SetFrame (frameLeft, frameTop, frameRight, frameBottom);
		}
	}

	public class BackgroundImageRenderer : ImageRenderer
	{
		public BackgroundImageRenderer (Context context) : base (context) { }

		protected override void OnElementChanged (ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged (e);

			// Replaces the default native view with a BackgroundImageView, which scales the image to
			// cover the frame, on every element change, then loads the source into it.
			var imageView = new BackgroundImageView (Context, null);
			SetNativeControl (imageView);

			SetImage ();
		}

		/// <summary>
		/// async void, so a load failure is raised on the UI context instead of reaching
		/// OnElementChanged. A detached renderer or an image with no source shows nothing.
		/// </summary>
		private async void SetImage()
		{
			if (Element?.Source == null)
				return;
			Bitmap bitmap = await GetImageFromImageSource (Element.Source);
			Control.SetImageBitmap (bitmap);
		}

		private async Task<Bitmap> GetImageFromImageSource (ImageSource imageSource)
		{
			IImageSourceHandler handler;

			if (imageSource is FileImageSource) {
				handler = new FileImageSourceHandler ();
			} else if (imageSource is StreamImageSource) {
				handler = new StreamImagesourceHandler ();
			} else if (imageSource is UriImageSource) {
				handler = new ImageLoaderSourceHandler ();
			} else {
				throw new NotSupportedException ();
			}
			return await handler.LoadImageAsync (imageSource, Context);
		}
	}
}
