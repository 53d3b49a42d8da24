/*
 * Builds a leaderboard from JSON. Scalar fields are read by key and the nested CONTEST goes
 * through Contest.Parse. TeamID and RoundIndex are not read and start as "0", and Event is left
 * unset.
 */
using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventLeaderboard
	{
		public string Index { get; set; }
		public string LeaderboardID { get; set; }
		public string Type { get; set; }
		public string FlightID { get; set; }
		public Contest Contest { get; set; }
		public string Name { get; set; }

		public Event Event { get; set; }
		public string TeamName { get; set; }
		public string TeamID { get; set; }

		public string RoundIndex { get; set; }

		public IReadOnlyList<EventLeaderboardRound> Rounds { get; set; }

		public static EventLeaderboard Parse(JsonValue json)
		{
			EventLeaderboard retVal = new EventLeaderboard
			{
				Index = (string)json["INDEX"],
				LeaderboardID = (string)json["TID"],
				Type = (string)json["TYPE"],
				FlightID = (string)json["FLIGHTID"],
				Contest = Contest.Parse(json["CONTEST"]),
				Name = (string)json["NAME"],
				TeamID = "0",
				RoundIndex = "0"
			};

			var rounds = new List<EventLeaderboardRound>();

			// Under ROUNDS, ROUND may be an array or a single object, and both become a list. One
			// round gives a one-element list, and a missing ROUNDS or ROUND key gives an empty
			// list.
			if (json.ContainsKey("ROUNDS"))
			{
				if (json["ROUNDS"].ContainsKey("ROUND"))
				{
					if (json["ROUNDS"]["ROUND"].JsonType == JsonType.Array)
					{
						foreach (var round in json["ROUNDS"]["ROUND"])
						{
							rounds.Add(EventLeaderboardRound.Parse(round));
						}
					}
					else
					{
						rounds.Add(EventLeaderboardRound.Parse(json["ROUNDS"]["ROUND"]));
					}
				}
			}

			retVal.Rounds = rounds;

			return retVal;
		}
	}
}
