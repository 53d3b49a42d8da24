using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventGolfer
	{
		public string EventGolferID { get; set; }
		public string Name { get; set; }

		public Event Event { get; set; }

		/// <summary>
		/// Event is not in this JSON; the caller sets it.
		/// </summary>
		public static EventGolfer Parse(JsonValue json)
		{
			EventGolfer retVal = new EventGolfer
			{
				EventGolferID = (string)json["EVENTGOLFERID"],
				Name = (string)json["NAME"]
			};
			return retVal;
		}
	}
}
