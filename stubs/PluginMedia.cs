// Stand-in for Xam.Plugin.Media (CrossMedia, PickMediaOptions, MediaFile): picks the file named by CYDEVEX_PICK_PHOTO, else reports that the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
	public enum MediaPickerModalPresentationStyle { FullScreen, OverFullScreen }

	public class PickMediaOptions
	{
		public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
		public int CompressionQuality { get; set; } = 100;
	}

	public class MediaFile : IDisposable
	{
		readonly string path;
		public MediaFile(string path) { this.path = path; }
		public Stream GetStream() => File.OpenRead(path);
		public void Dispose() { }
	}

	public interface IMedia
	{
		Task<bool> Initialize();
		bool IsPickPhotoSupported { get; }
		Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
	}
}

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static IMedia Current { get; } = new Media();

		class Media : IMedia
		{
			public Task<bool> Initialize() => Task.FromResult(true);
			public bool IsPickPhotoSupported => true;
			/// <summary>
			/// The options are ignored here, so the file comes back as stored, unlike the plugin,
			/// which applies CompressionQuality to the picked photo.
			/// </summary>
			public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
			{
				var path = Environment.GetEnvironmentVariable("CYDEVEX_PICK_PHOTO");
				return Task.FromResult(string.IsNullOrEmpty(path) ? null : new MediaFile(path));
			}
		}
	}
}
