// Stand-in for SkiaSharp.Extended.Svg (SKSvg): loading is handed on to Svg.Skia.
using System.IO;
using SkiaSharp;

namespace SkiaSharp.Extended.Svg
{
	public class SKSvg
	{
		readonly global::Svg.Skia.SKSvg svg = new global::Svg.Skia.SKSvg();

		public SKPicture Picture => svg.Picture;

		public SKPicture Load(Stream stream) => svg.Load(stream);
	}
}
