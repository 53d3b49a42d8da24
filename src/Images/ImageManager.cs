/*
 * Lazily created singleton that turns image names into Xamarin.Forms ImageSources. Names ending in
 * ".png" load as files. Other names are read as embedded SVG resources under SvgImageLocation,
 * drawn by SkiaSharp onto a bitmap sized by ScaleFactor, and encoded into a stream-backed source.
 * SvgImageLocation and ScaleFactor must be set before the first SVG request, because one forms the
 * resource name and the other the bitmap size.
 */
using System;
using System.Reflection;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Xamarin.Forms;
namespace CYDEVEX.Images
{
    public class ImageManager
    {
        private static readonly Lazy<ImageManager> lazy =
        new Lazy<ImageManager>(() => new ImageManager());

        public static ImageManager Instance { get { return lazy.Value; } }

        string svgImageLocation;
        private float scaleFactor;

        private ImageManager()
        {
        }

        public ImageSource CreateImageSource(string name, int width = 100, int height = 100, bool keepOpen = false)
        {
            if (name.EndsWith(".png"))
            {
                return ImageSource.FromFile(name);
            }
            else
            {
                Assembly assembly = typeof(ImageManager).GetTypeInfo().Assembly;
                // Builds the resource name: location "A.B" and name "checkmark" give
                // "A.B.checkmark.svg"; an unknown name makes GetManifestResourceStream return
                // null.
                name = $"{svgImageLocation}.{name}.svg";
                using (var stream = assembly.GetManifestResourceStream(name))
                {
                    var svg = new SKSvg();
                    svg.Load(stream);

                    // create the scale matrix
                    var bounds = svg.Picture.CullRect;
                    var maxBounds = Math.Max(bounds.Width, bounds.Height);
                    // Fits the picture's larger side into the bitmap's smaller side. Example:
                    // width 100, height 50, ScaleFactor 2 and a 25×20 picture give min(200, 100) /
                    // 25 = 4, so the 100×80 drawing fits inside a 200×100 bitmap.
                    var scale = Math.Min((int)(width * scaleFactor), (int)(height * scaleFactor)) / maxBounds;
                    var nMatrix = SKMatrix.MakeScale(scale, scale);

                    using (var bitmap = new SKBitmap((int)(width * scaleFactor), (int)(height * scaleFactor)))
                    {
                        using (var canvas = new SKCanvas(bitmap))
                        {
                            using (var paint = new SKPaint())
                            {
                                canvas.Clear(SKColors.Transparent);
                                canvas.DrawPicture(svg.Picture, ref nMatrix, paint);
                                using var image = SKImage.FromBitmap(bitmap);
                                // The encoded data is not in a using block, so it outlives the
                                // bitmap, canvas, paint and image disposed around it.
                                var data = image.Encode();
                                // With keepOpen false, one stream is made now and the factory
                                // hands back that same stream on each call; with keepOpen true,
                                // each factory call opens a new stream over the data.
                                if (keepOpen == false)
                                {
                                    var imageStream = data.AsStream();
                                    return ImageSource.FromStream(() => imageStream);
                                }
                                else
                                {
                                    return ImageSource.FromStream(() => data.AsStream());
                                }
                            }
                        }
                    }
                }
            }
        }

        public string SvgImageLocation
        {
            get
            {
                return svgImageLocation;
            }
            set
            {
                svgImageLocation = value;
            }
        }

        public float ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }
    }
}
