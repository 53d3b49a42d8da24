/*
 * Holds one event log entry parsed from a JSON object and provides display strings and a text
 * filter for it.
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// Log item.
	/// </summary>
	public class EventLogItem
	{
		public DateTime Date { get; set; }
		public string Type { get; set; }
		public string UserName { get; set; }
		public string UserEmail { get; set; }
		public string Text { get; set; }
		public string Round { get; set; }

		public string FullName
		{
			get {
				string fullName = "";
				if (!string.IsNullOrEmpty (UserName))
					fullName += UserName + " ";
				if (!string.IsNullOrEmpty (UserEmail))
					fullName += "(" + UserEmail + ")";
				return fullName;
			}
		}

		public string FullRound
		{
			get {
				if (!string.IsNullOrEmpty (Round))
					return string.Format ("Rnd {0}", Round);
				return "";
			}
		}

		public bool Filter(string text)
		{
			// Null or empty search text matches every item. Otherwise the match is a
			// case-insensitive substring test on Type, Text, UserName and UserEmail, never on
			// Round or Date.
			if (string.IsNullOrEmpty (text))
				return true;

			text = text.ToLower ();

			if (!string.IsNullOrEmpty (Type) && Type.ToLower ().Contains (text))
				return true;
			if (!string.IsNullOrEmpty (Text) && Text.ToLower ().Contains (text))
				return true;
			if (!string.IsNullOrEmpty (UserName) && UserName.ToLower ().Contains (text))
				return true;
			if (!string.IsNullOrEmpty (UserEmail) && UserEmail.ToLower ().Contains (text))
				return true;

			return false;
		}

		public static EventLogItem Parse(JsonObject json)
		{
			// DateTime.Parse reads the date string using the current culture and throws
			// FormatException when it cannot parse it.
			EventLogItem item = new EventLogItem
			{
				Date = DateTime.Parse ((string)json ["date"]),
				Type = (string)json ["type"],
				UserName = (string)json ["user"],
				UserEmail = (string)json ["email"],
				Text = (string)json ["text"],
				Round = (string)json ["round"]
			};

			return item;
		}
	}
}
