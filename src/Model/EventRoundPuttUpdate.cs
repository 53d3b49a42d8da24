/*
 * Reads the reply to a putt update into strings. The putt count comes from the plural PUTTS key,
 * while the round and hole use EVENTROUNDID and HOLE.
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventRoundPuttUpdate
	{
		public string EventRoundID { get; set; }
		public string Hole { get; set; }
		public string Putt { get; set; }

		public static EventRoundPuttUpdate Parse(JsonValue json)
		{
			EventRoundPuttUpdate retVal = new EventRoundPuttUpdate
			{
				EventRoundID = (string)json["EVENTROUNDID"],
				Hole = (string)json["HOLE"],
				Putt = (string)json["PUTTS"]
			};
			return retVal;
		}
	}
}
