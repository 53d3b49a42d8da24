using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// A golfer's pace: the clock time reached at each hole (index hole - 1, 0 when not
	/// reached) and the round's start Time, all in seconds.
	/// </summary>
	public class EventGolferRoundScoringGolferPace
	{
		public List<int> Paces { get; set; }
		public int Time { get; set; }

		public static EventGolferRoundScoringGolferPace Parse(JsonValue json)
		{
			var retVal = new EventGolferRoundScoringGolferPace
			{
				Paces = new List<int>(),
				Time = (int)json["TIME"]
			};
			foreach (JsonValue pace in json["PACES"])
			{
				retVal.Paces.Add((int)pace);
			}
			return retVal;
		}
	}

	/// <summary>
	/// How far behind par pace the golfer was at one hole.
	/// </summary>
	public class EventGolferRoundScoringGolferHoleParPace
	{
		public int Hole { get; set; }
		public string TimeBehind { get; set; }

		public static EventGolferRoundScoringGolferHoleParPace Parse(JsonValue json)
		{
			var retVal = new EventGolferRoundScoringGolferHoleParPace
			{
				Hole = (int)json["HOLE"],
				TimeBehind = (string)json["TIMEBEHIND"]
			};
			return retVal;
		}
	}

	public class EventGolferRoundScoringGolferRoundPace
	{
		public List<EventGolferRoundScoringGolferHoleParPace> HoleParPaces { get; set; }

		/// <summary>
		/// HOLEPARPACE is an array, or a single object when there is only one hole.
		/// </summary>
		public static EventGolferRoundScoringGolferRoundPace Parse(JsonValue json)
		{
			var retVal = new EventGolferRoundScoringGolferRoundPace
			{
				HoleParPaces = new List<EventGolferRoundScoringGolferHoleParPace>()
			};
			if (json["HOLEPARPACE"].JsonType == JsonType.Array)
			{
				foreach (JsonValue holeParPace in json["HOLEPARPACE"])
				{
					retVal.HoleParPaces.Add(EventGolferRoundScoringGolferHoleParPace.Parse(holeParPace));
				}
			}
			else
			{
				retVal.HoleParPaces.Add(EventGolferRoundScoringGolferHoleParPace.Parse(json["HOLEPARPACE"]));
			}
			return retVal;
		}
	}

	public class EventGolferRoundScoringGolfer
	{
		public string EventGolferID { get; set; }
		public string EventRoundID { get; set; }
		public string Name { get; set; }
		public string Index { get; set; }
		public string CourseHandicap { get; set; }
		public string FourBallTeamId { get; set; }
		public string GolferImage { get; set; }
		/// <summary>
		/// Another golfer's EventGolferID when this golfer scores for that one; else null.
		/// </summary>
		public string EventGolferScoreForId { get; set; }
		public bool IsOpen { get; set; }

		/// <summary>
		/// One entry per hole, at index hole - 1. A score of "0" means no score yet; a putt below
		/// 0 means no putts entered; fairways and GIRs are "1" when hit, else "0".
		/// </summary>
		public List<string> Scores { get; set; }
		public List<string> Putts { get; set; }
		public List<string> Fairways { get; set; }
		public List<string> GIRs { get; set; }

		public EventGolferRoundAttest Attest { get; set; }
		public List<EventGolferRoundScoredBy> ScoredBy { get; set; }
		public List<HoleAttest> HoleAttests { get; set; }
		public EventGolferRoundScoringGolferPace Pace { get; set; }
		public EventGolferRoundScoringGolferRoundPace RoundPace { get; set; }

		/// <summary>
		/// Set by the pages when a row stands for a team; not in the JSON.
		/// </summary>
		public bool isTeam { get; set; }
		public bool isFoursome { get; set; }

		/// <summary>
		/// ISOPEN is open only when it is the string "1", as on a round. The keys read with
		/// ContainsKey are optional: a missing ATTEST gives an unattested round, a missing SCOREDBY
		/// an empty list, and missing paces or hole attests leave null.
		/// </summary>
		public static EventGolferRoundScoringGolfer Parse(JsonValue json)
		{
			var retVal = new EventGolferRoundScoringGolfer
			{
				EventGolferID = (string)json["EVENTGOLFERID"],
				EventRoundID = (string)json["EVENTROUNDID"],
				Name = (string)json["NAME"],
				IsOpen = ((string)json["ISOPEN"] == "1"),
				Scores = ParseValues(json["SCORES"]),
				Putts = ParseValues(json["PUTTS"]),
				Fairways = ParseValues(json["FAIRWAYS"]),
				GIRs = ParseValues(json["GIRS"]),
				Attest = new EventGolferRoundAttest(),
				ScoredBy = new List<EventGolferRoundScoredBy>()
			};

			if (json.ContainsKey("INDEX"))
				retVal.Index = (string)json["INDEX"];
			if (json.ContainsKey("COURSEHANDICAP"))
				retVal.CourseHandicap = (string)json["COURSEHANDICAP"];
			if (json.ContainsKey("FOURBALLTEAMID"))
				retVal.FourBallTeamId = (string)json["FOURBALLTEAMID"];
			if (json.ContainsKey("GOLFERIMAGE"))
				retVal.GolferImage = (string)json["GOLFERIMAGE"];
			if (json.ContainsKey("EVENTGOLFERSCOREFORID"))
				retVal.EventGolferScoreForId = (string)json["EVENTGOLFERSCOREFORID"];

			if (json.ContainsKey("ATTEST"))
				retVal.Attest = EventGolferRoundAttest.Parse(json["ATTEST"]);
			if (json.ContainsKey("SCOREDBY"))
			{
				foreach (JsonValue scoredBy in json["SCOREDBY"])
				{
					retVal.ScoredBy.Add(EventGolferRoundScoredBy.Parse(scoredBy));
				}
			}
			if (json.ContainsKey("HOLEATTEST"))
				retVal.HoleAttests = HoleAttest.ParseList(json["HOLEATTEST"]);
			if (json.ContainsKey("PACE"))
				retVal.Pace = EventGolferRoundScoringGolferPace.Parse(json["PACE"]);
			if (json.ContainsKey("ROUNDPACE"))
				retVal.RoundPace = EventGolferRoundScoringGolferRoundPace.Parse(json["ROUNDPACE"]);

			return retVal;
		}

		static List<string> ParseValues(JsonValue json)
		{
			var values = new List<string>();
			foreach (JsonValue value in json)
			{
				values.Add((string)value);
			}
			return values;
		}
	}
}
