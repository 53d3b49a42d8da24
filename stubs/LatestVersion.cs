// Stand-in for Xam.Plugin.LatestVersion (CrossLatestVersion): the running version is the latest; opening the store is only printed.
using System;
using System.Threading.Tasks;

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
			public Task<bool> IsUsingLatestVersion() => Task.FromResult(true);
			public Task OpenAppInStore()
			{
				Console.WriteLine("open: app store");
				return Task.CompletedTask;
			}
		}
	}
}
