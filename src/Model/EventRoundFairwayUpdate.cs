/*
 * Reads the reply to a fairway update into three strings: the round id from EVENTROUNDID, the hole
 * from HOLE and the fairway flag from FAIRWAY.
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventRoundFairwayUpdate
	{
		public string EventRoundID { get; set; }
		public string Hole { get; set; }
		/// <summary>
		/// "1" when the fairway was hit, else "0".
		/// </summary>
		public string Fairway { get; set; }

		public static EventRoundFairwayUpdate Parse(JsonValue json)
		{
			EventRoundFairwayUpdate retVal = new EventRoundFairwayUpdate
			{
				EventRoundID = (string)json["EVENTROUNDID"],
				Hole = (string)json["HOLE"],
				Fairway = (string)json["FAIRWAY"]
			};
			return retVal;
		}
	}
}
