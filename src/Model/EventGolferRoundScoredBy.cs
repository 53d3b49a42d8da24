/*
 * Reads one entry of a scorecard golfer's SCOREDBY array: the scorer's SCORERID and NAME.
 * EventGolferRoundScoringGolfer.Parse adds one entry per array element, in order.
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventGolferRoundScoredBy
	{
		/// <summary>
		/// 0 when the hole has no scorer.
		/// </summary>
		public int ScorerId { get; set; }
		public string Name { get; set; }

		public static EventGolferRoundScoredBy Parse(JsonValue json)
		{
			EventGolferRoundScoredBy retVal = new EventGolferRoundScoredBy
			{
				ScorerId = (int)json["SCORERID"],
				Name = (string)json["NAME"]
			};
			return retVal;
		}
	}
}
