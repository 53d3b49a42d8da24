/*
 * Reads an event's ID, title, info and rules from upper-case JSON keys. Parse leaves the Event
 * reference unset for the caller to attach.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class EventInfo
	{
		public string EventID { get; set; }
		public string Title { get; set; }
		public string Info { get; set; }
		public string Rules { get; set; }

		public Event Event { get; set; }

		public static EventInfo Parse(JsonValue json)
		{
			return new EventInfo
			{
				EventID = (string)json["EVENTID"],
				Title = (string)json["TITLE"],
				Info = (string)json["INFO"],
				Rules = (string)json["RULES"]
			};
		}
	}
}
