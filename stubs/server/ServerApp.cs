// Stand-in for the scoring web service and the payment service: builds and starts the app; each endpoint family maps its own file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CYDEVEX.Server
{
	public static class ServerApp
	{
		/// <summary>The bound base address, ending in "/" (CYDEVEX_API_URL and CYDEVEX_WEPAY_URL).</summary>
		public static string Url { get; private set; }

		/// <summary>The data of the running server: data.json as loaded, plus what the app posted.</summary>
		public static Store Store { get; private set; }

		/// <summary>Called with each request's path (e.g. "/api/Login") under the store's lock, before it is answered, so that tests can count requests or act at one.</summary>
		public static Action<string> Requested { get; set; }

		/// <summary>Every line printed on the console (e.g. the SMS and email codes), so that tests can read them.</summary>
		public static List<string> Printed { get; } = new List<string>();

		/// <summary>
		/// Starts the server on url (port 0: a free port) with a fresh copy of data.json (dataPath, else
		/// the one beside the assembly) and returns the started app; stop it with StopAsync.
		/// </summary>
		public static WebApplication Start(string url = "http://127.0.0.1:0", string dataPath = null)
		{
			Store = Store.Load(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json"));

			var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(url);
			var app = builder.Build();

			// One line per family (one file each).
			Account.Map(app);
			Signup.Map(app);
			Tickets.Map(app);
			Events.Map(app);
			Leaderboards.Map(app);
			Scoring.Map(app);
			Scorecards.Map(app);
			Manager.Map(app);
			Profile.Map(app);
			Rankings.Map(app);

			app.Start();
			Url = app.Urls.First().TrimEnd('/') + "/";
			return app;
		}

		/// <summary>Prints a line on the server's console, as the real service would send an SMS or email.</summary>
		public static void Print(string line)
		{
			lock (Printed) Printed.Add(line);
			Console.WriteLine(line);
		}
	}
}
