/*
 * Turns one round-hole score update from JSON into flat properties: round id, hole and score are
 * read as given, and the two alert flags and the time behind are filled only when sent.
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventRoundScoreUpdate
	{
		public string EventRoundID { get; set; }
		public string Hole { get; set; }
		public string Score { get; set; }
		public bool OutOfPosition { get; set; }
		public bool ShouldAlert { get; set; }
		public string TimeBehind { get; set; }

		/// <summary>
		/// OUTOFPOSITION and SHOULDALERT are numbers, as on a pairing: above 0 means true. They and
		/// TIMEBEHIND are optional.
		/// </summary>
		public static EventRoundScoreUpdate Parse(JsonValue json)
		{
			EventRoundScoreUpdate retVal = new EventRoundScoreUpdate
			{
				EventRoundID = (string)json["EVENTROUNDID"],
				Hole = (string)json["HOLE"],
				Score = (string)json["SCORE"]
			};
			if (json.ContainsKey("OUTOFPOSITION"))
				retVal.OutOfPosition = (int)json["OUTOFPOSITION"] > 0;
			if (json.ContainsKey("SHOULDALERT"))
				retVal.ShouldAlert = (int)json["SHOULDALERT"] > 0;
			if (json.ContainsKey("TIMEBEHIND"))
				retVal.TimeBehind = (string)json["TIMEBEHIND"];
			// An update without the optional keys comes back with both flags false and TimeBehind
			// null.
			return retVal;
		}
	}
}
