// Stand-in for Xam.Plugin.LatestVersion (CrossLatestVersion): the store's version is the one that CYDEVEX_STORE_VERSION names (unset: the
// running version is the latest), the running version the app's assembly version; opening the store opens its address as Device.OpenUri does.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.LatestVersion
{
	public interface ILatestVersion
	{
		Task<bool> IsUsingLatestVersion();
		Task OpenAppInStore();
	}

	public static class CrossLatestVersion
	{
		public static ILatestVersion Current { get; } = new LatestVersion();

		class LatestVersion : ILatestVersion
		{
			public Task<bool> IsUsingLatestVersion()
			{
				var store = Environment.GetEnvironmentVariable("CYDEVEX_STORE_VERSION");
				return Task.FromResult(store == null || new Version(store) <= Application.Current.GetType().Assembly.GetName().Version);
			}

			public Task OpenAppInStore()
			{
				Device.OpenUri(new Uri("market://details?id=" + Application.Current.GetType().Namespace));
				return Task.CompletedTask;
			}
		}
	}
}
