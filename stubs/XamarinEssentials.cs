// Stand-in for Xamarin.Essentials (Preferences, Permissions, PermissionStatus): preferences live for the run, the photo permission is granted.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

	public static class Permissions
	{
		public abstract class BasePermission { }
		public class Photos : BasePermission { }

		/// <summary>
		/// Always Granted, for any permission and without a prompt.
		/// </summary>
		public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
			Task.FromResult(PermissionStatus.Granted);
	}

	public static class Preferences
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int Get(string key, int defaultValue) => values.TryGetValue(key, out var v) ? (int)v : defaultValue;
		public static void Set(string key, int value) => values[key] = value;
	}
}
