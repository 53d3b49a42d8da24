/*
 * Reads a leaderboard round's ROUNDINDEX and keeps it as a string rather than a number.
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventLeaderboardRound
	{
		public string RoundIndex { get; set; }

		public static EventLeaderboardRound Parse(JsonValue json)
		{
			EventLeaderboardRound retVal = new EventLeaderboardRound
			{
				RoundIndex = (string)json["ROUNDINDEX"]
			};
			return retVal;
		}
	}
}
