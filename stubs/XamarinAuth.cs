// Stand-in for Xamarin.Auth (Account, AccountStore): accounts are kept in a JSON file in the host's data folder (CYDEVEX_DATA_DIR).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Xamarin.Auth
{
	public class Account
	{
		public string Username { get; set; }
		public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
	}

	public class AccountStore
	{
		class Entry
		{
			public string Service { get; set; }
			public string Username { get; set; }
			public Dictionary<string, string> Properties { get; set; }
		}

		public static AccountStore Create() => new AccountStore();

		static string FilePath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("CYDEVEX_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CYDEVEX");
				Directory.CreateDirectory(dir);
				return Path.Combine(dir, "accounts.json");
			}
		}

		static List<Entry> Read() => File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(FilePath)) : new List<Entry>();

		/// <summary>
		/// The whole list is written back as plain JSON text, where Xamarin.Auth on Android keeps
		/// accounts in an encrypted key store.
		/// </summary>
		static void Write(List<Entry> entries) => File.WriteAllText(FilePath, JsonSerializer.Serialize(entries));

		public void Save(Account account, string serviceId)
		{
			var entries = Read();
			entries.RemoveAll(e => e.Service == serviceId && e.Username == account.Username);
			entries.Add(new Entry { Service = serviceId, Username = account.Username, Properties = new Dictionary<string, string>(account.Properties) });
			Write(entries);
		}

		public IEnumerable<Account> FindAccountsForService(string serviceId) =>
			Read().Where(e => e.Service == serviceId).Select(e => new Account { Username = e.Username, Properties = e.Properties }).ToList();

		public void Delete(Account account, string serviceId)
		{
			var entries = Read();
			entries.RemoveAll(e => e.Service == serviceId && e.Username == account.Username);
			Write(entries);
		}
	}
}
