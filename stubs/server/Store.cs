// Stand-in for the scoring web service's database: data.json held in memory, with the sessions that logins open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;

namespace CYDEVEX.Server
{
	public class Store
	{
		/// <summary>Handlers run one at a time under this lock (Api takes it).</summary>
		public readonly object Lock = new object();

		public JsonObject Data { get; private set; }
		public JsonObject League => Data["league"].AsObject();

		/// <summary>A top-level list of data.json ("users", "schools", "events", ...).</summary>
		public JsonArray List(string name) => Data[name].AsArray();

		/// <summary>
		/// Dates are relative to today: a string "{today+N}" or "{today-N}" becomes that day as
		/// yyyy-MM-dd, and each "day_offset" in events and rounds becomes the date the app shows
		/// ("dddd, MMMM d, yyyy": event_date for an event, date for a round) and an event's
		/// event_reltime (-1 past, 0 today, 1 upcoming).
		/// </summary>
		public static Store Load(string path)
		{
			var store = new Store { Data = JsonNode.Parse(File.ReadAllText(path)).AsObject() };
			SetDays(store.Data);
			foreach (var evt in store.List("events").Select(e => e.AsObject()))
			{
				int offset = (int)evt["day_offset"];
				evt["event_date"] = DateText(offset);
				evt["event_reltime"] = Math.Sign(offset);
				foreach (var round in evt["rounds"].AsArray())
					round["date"] = DateText((int)round["day_offset"]);
			}
			return store;
		}

		static void SetDays(JsonNode node)
		{
			var children = node is JsonObject o ? o.Select(p => p.Value) : node is JsonArray a ? a : Enumerable.Empty<JsonNode>();
			foreach (var child in children.ToList())
			{
				if (child is JsonValue v && v.TryGetValue(out string text) && Regex.Match(text, @"^\{today([+-]\d+)\}$") is var m && m.Success)
					child.ReplaceWith(DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)).ToString("yyyy-MM-dd"));
				else if (child != null)
					SetDays(child);
			}
		}

		static string DateText(int offset) => DateTime.Today.AddDays(offset).ToString("dddd, MMMM d, yyyy", CultureInfo.InvariantCulture);

		/// <summary>The first item of a list whose key has this value (compared as text, ignoring case), else null.</summary>
		public JsonObject Find(string list, string key, object value)
		{
			var text = value?.ToString();
			return List(list).Select(n => n.AsObject()).FirstOrDefault(o => string.Equals(Text(o[key]), text, StringComparison.OrdinalIgnoreCase));
		}

		public JsonObject User(string email) => email == null ? null : Find("users", "email", email);

		/// <summary>A user whose phone has these digits (a leading country code 1 is ignored).</summary>
		public JsonObject UserByPhone(string phone) => phone == null ? null : List("users").Select(n => n.AsObject()).FirstOrDefault(u => Digits(Text(u["phone"])) == Digits(phone) && Digits(phone) != "");

		public static string Text(JsonNode node) => node == null ? null : node.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)node : node.ToJsonString();

		public static string Digits(string phone)
		{
			var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
			return digits.Length == 11 && digits.StartsWith("1") ? digits.Substring(1) : digits;
		}

		#region Sessions

		class Session
		{
			public JsonObject User;
			public bool Ended;
		}

		readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

		/// <summary>
		/// Opens a session for the user and ends the user's older ones (their next call answers
		/// duplicate_session). The token starts with the email, so a token kept by the app from an
		/// earlier run of this server still opens the user's session.
		/// </summary>
		public (string Token, string Sid) Open(JsonObject user)
		{
			foreach (var s in sessions.Values.Where(s => s.User == user))
				s.Ended = true;
			var token = Convert.ToBase64String(Encoding.UTF8.GetBytes((string)user["email"])) + "." + Guid.NewGuid().ToString("N");
			sessions[token] = new Session { User = user };
			return (token, Guid.NewGuid().ToString("N"));
		}

		/// <summary>The token's user, else null; ended tells that the token's session was ended by a later login.</summary>
		public JsonObject UserOf(string token, out bool ended)
		{
			ended = false;
			if (string.IsNullOrEmpty(token)) return null;
			if (!sessions.TryGetValue(token, out var session))
			{
				string email;
				try { email = Encoding.UTF8.GetString(Convert.FromBase64String(token.Split('.')[0])); }
				catch (FormatException) { return null; }
				var user = User(email);
				if (user == null) return null;
				session = new Session { User = user, Ended = sessions.Values.Any(s => s.User == user && !s.Ended) };
				sessions[token] = session;
			}
			ended = session.Ended;
			return ended ? null : session.User;
		}

		#endregion
	}
}
