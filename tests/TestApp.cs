using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using CYDEVEX.Server;
using StandIn.Host;

namespace CYDEVEX.Tests
{
    /// <summary>
    /// The tests share one server stand-in, started in-process on a free port before WebService is
    /// first touched (its HttpClient keeps the base URL it was made with), and start the app in
    /// the host as the start command does, each time with an empty data folder (a new install).
    /// </summary>
    public static class TestApp
    {
        static readonly object gate = new object();
        static string dataDir;

        public static void EnsureServer()
        {
            lock (gate)
            {
                if (dataDir != null) return;
                ServerApp.Start();
                Environment.SetEnvironmentVariable("CYDEVEX_API_URL", ServerApp.Url);
                Environment.SetEnvironmentVariable("CYDEVEX_WEPAY_URL", ServerApp.Url);
                dataDir = Path.Combine(Path.GetTempPath(), "cydevex-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("CYDEVEX_DATA_DIR", dataDir);
            }
        }

        /// <summary>Starts the app on a new install (keepData: a second start of the same install).</summary>
        public static HostApp Start(string theme = null, bool keepData = false)
        {
            EnsureServer();
            if (!keepData)
            {
                if (Directory.Exists(dataDir))
                    Directory.Delete(dataDir, true);
                // A new install is a new process on a phone: no signed-in user, no token on the client.
                Model.User.Current = null;
                var client = (HttpClient)typeof(API.WebService).GetField("client", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                client.DefaultRequestHeaders.Remove("api-token");
                client.DefaultRequestHeaders.Remove("api-token-2");
            }
            Directory.CreateDirectory(dataDir);
            return HostApp.Start(theme);
        }

        /// <summary>Starts the app and logs in from the splash screen; the screen is then the landing page.</summary>
        public static HostApp LogIn(string email, string password, string theme = null)
        {
            var host = Start(theme);
            host.Run("tap Log In");
            host.Run("type txtEmail " + email);
            host.Run("type txtPass " + password);
            host.Run("tap Log In");
            return host;
        }

        /// <summary>Logs in and opens an event from Find an Event (on its Past, Today or Upcoming list when tab is given).</summary>
        public static HostApp OpenEvent(string email, string password, string eventName, string tab = null)
        {
            var host = LogIn(email, password);
            host.Run("select Find an Event");
            if (tab != null)
                host.Run("tap " + tab);
            host.Run("select " + eventName);
            return host;
        }

        /// <summary>Types a four-digit code into the boxes prefix1 to prefix4 (as VerificationPage has them); the screen after the last one.</summary>
        public static string TypeCode(HostApp host, string prefix, string code)
        {
            string screen = null;
            for (int i = 0; i < 4; i++)
                screen = host.Run($"type {prefix}{i + 1} {code[i]}");
            return screen;
        }

        /// <summary>Runs a host command and counts the server's requests to endpoint (e.g. "ListEvents") meanwhile.</summary>
        public static int CountRequests(HostApp host, string command, string endpoint)
        {
            int count = 0;
            ServerApp.Requested = path => { if (path == "/api/" + endpoint) count++; };
            try { host.Run(command); }
            finally { ServerApp.Requested = null; }
            return count;
        }

        /// <summary>Runs a host command during which email logs in on another device, as the server gets the first request to endpoint; the screen after it.</summary>
        public static string EndSessionAt(HostApp host, string command, string endpoint, string email)
        {
            ServerApp.Requested = path => { if (path == "/api/" + endpoint) { ServerApp.Requested = null; ServerApp.Store.Open(ServerApp.Store.User(email)); } };
            try { return host.Run(command); }
            finally { ServerApp.Requested = null; }
        }

        /// <summary>The last code that the server printed (as it would send it by SMS or email) on a line containing text.</summary>
        public static string LastCode(string text)
        {
            lock (ServerApp.Printed)
                return ServerApp.Printed.Where(l => l.Contains(text)).Select(l => Regex.Match(l, @"(\d{4,6})\s*$").Groups[1].Value).LastOrDefault();
        }
    }
}
