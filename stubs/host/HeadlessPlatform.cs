// Stand-in for Xamarin.Forms' Android platform (Forms.Init): platform services, device info and the services that Application needs, without drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn.Host
{
	public class HeadlessPlatform : IPlatformServices
	{
		static bool initialized;

		/// <summary>The loop of the running host; platform calls go to it.</summary>
		public static MainLoop Loop { get; set; }

		/// <summary>The host's data folder: CYDEVEX_DATA_DIR, else the user's local application data.</summary>
		public static string DataDir
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("CYDEVEX_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CYDEVEX");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void Init()
		{
			if (initialized) return;
			initialized = true;
			// The phone's locale: the leagues are American (prices in dollars, dates in English).
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
			Device.PlatformServices = new HeadlessPlatform();
			Device.Info = new HeadlessDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			Device.SetFlags(new[] { "RadioButton_Experimental" });
			DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
			DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile());
		}

		public void BeginInvokeOnMainThread(Action action) => Loop.Enqueue(action);
		public bool IsInvokeRequired => !Loop.IsMainThread;
		public string RuntimePlatform => Device.Android;
		/// <summary>
		/// Always Light, where Android follows the device's dark mode setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;
		public Ticker CreateTicker() => new HeadlessTicker();
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public string GetHash(string input) => GetMD5Hash(input);
		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
		public Color GetNamedColor(string name) => Color.Default;
		public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();
		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			using (var client = new HttpClient())
				return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
		}
		/// <summary>
		/// The link is only written to the console; Android would open it with an intent.
		/// </summary>
		public void OpenUriAction(Uri uri) => Console.WriteLine("open: " + uri);
		public void QuitApplication() => Console.WriteLine("quit requested");
		/// <summary>
		/// Every view measures 100 by 20 whatever the constraints, where Android measures the
		/// native control.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Large: return 22;
				case NamedSize.Header: return 96;
				case NamedSize.Title: return 24;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Caption: return 12;
				default: return 16;
			}
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Loop.PostDelayed(interval, () => { if (callback()) StartTimer(interval, callback); });
		}

		/// <summary>Animations jump to their end: each tick reports a long time step.</summary>
		class HeadlessTicker : Ticker
		{
			bool enabled;
			protected override void EnableTimer()
			{
				enabled = true;
				Loop.PostDelayed(TimeSpan.FromMilliseconds(16), Tick);
			}
			protected override void DisableTimer() => enabled = false;
			void Tick()
			{
				if (!enabled) return;
				SendSignals(100000);
				if (enabled) Loop.PostDelayed(TimeSpan.FromMilliseconds(16), Tick);
			}
		}

		class HeadlessDeviceInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(1080, 1920);
			public override Size ScaledScreenSize => new Size(360, 640);
			public override double ScalingFactor => 3;
		}

		class SystemResources : ISystemResourcesProvider
		{
			/// <summary>
			/// Each style is an empty Label style with no setters, where Android fills these from
			/// its theme's text appearances.
			/// </summary>
			public IResourceDictionary GetSystemResources()
			{
				var dictionary = new ResourceDictionary();
				foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
					Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
					dictionary[key] = new Style(typeof(Label));
				return dictionary;
			}
		}

		/// <summary>Application.Properties, kept in a file of the data folder.</summary>
		class PropertiesFile : IDeserializer
		{
			static string FilePath => Path.Combine(DataDir, "properties.json");

			/// <summary>
			/// Values come back only as string, bool, int or double (5 gives an int, 2.5 or 2^40 a
			/// double), and other values as null, where Xamarin.Forms' own store keeps each value's
			/// type through DataContractSerializer.
			/// </summary>
			public Task<IDictionary<string, object>> DeserializePropertiesAsync()
			{
				IDictionary<string, object> result = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
						result[p.Name] = p.Value.ValueKind switch
						{
							JsonValueKind.String => p.Value.GetString(),
							JsonValueKind.True => true,
							JsonValueKind.False => false,
							JsonValueKind.Number => p.Value.TryGetInt32(out var i) ? i : (object)p.Value.GetDouble(),
							_ => null
						};
				return Task.FromResult(result);
			}

			public Task SerializePropertiesAsync(IDictionary<string, object> properties)
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(properties.ToDictionary(p => p.Key, p => p.Value)));
				return Task.CompletedTask;
			}
		}
	}

	/// <summary>The app's own storage (Xamarin.Forms' image cache keeps its files there): a folder "store" in the data folder.</summary>
	class FolderStore : IIsolatedStorageFile
	{
		static string Full(string path) => Path.Combine(HeadlessPlatform.DataDir, "store", path);
		public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(Full(path)));
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
	}
}
