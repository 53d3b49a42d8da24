using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// The event lines of a scorecard header. The team scorecard sends ROUNDDATE and TEEDATE,
	/// the pace scorecard DATE; each of the three is optional.
	/// </summary>
	public class EventTeamRoundEvent
	{
		public string Name { get; set; }
		public string Date { get; set; }
		public string Club { get; set; }
		public string Course { get; set; }
		public string RoundDate { get; set; }
		public string TeeDate { get; set; }

		public static EventTeamRoundEvent Parse(JsonValue json)
		{
			var retVal = new EventTeamRoundEvent
			{
				Name = (string)json["NAME"],
				Club = (string)json["CLUB"],
				Course = (string)json["COURSE"]
			};
			if (json.ContainsKey("DATE"))
				retVal.Date = (string)json["DATE"];
			if (json.ContainsKey("ROUNDDATE"))
				retVal.RoundDate = (string)json["ROUNDDATE"];
			if (json.ContainsKey("TEEDATE"))
				retVal.TeeDate = (string)json["TEEDATE"];
			return retVal;
		}
	}

	public class EventTeamRoundTeam
	{
		public int TeamId { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// The round number.
		/// </summary>
		public int Round { get; set; }
		public string TeamImage { get; set; }

		public static EventTeamRoundTeam Parse(JsonValue json)
		{
			var retVal = new EventTeamRoundTeam
			{
				TeamId = (int)json["TEAMID"],
				Name = (string)json["NAME"],
				Round = (int)json["ROUND"],
				TeamImage = (string)json["TEAMIMAGE"]
			};
			return retVal;
		}
	}

	/// <summary>
	/// The course rating of the full round, the front nine and the back nine; empty when none.
	/// </summary>
	public class EventTeamRoundRating
	{
		public string Full { get; set; }
		public string Front { get; set; }
		public string Back { get; set; }

		public static EventTeamRoundRating Parse(JsonValue json)
		{
			var retVal = new EventTeamRoundRating
			{
				Full = (string)json["FULL"],
				Front = (string)json["FRONT"],
				Back = (string)json["BACK"]
			};
			return retVal;
		}
	}

	public class EventTeamRoundScoringHole
	{
		public int HoleId { get; set; }
		public string Par { get; set; }
		public string Yards { get; set; }
		public string Score { get; set; }
		public bool IsOddRow { get; set; }

		public static EventTeamRoundScoringHole Parse(JsonValue json)
		{
			var retVal = new EventTeamRoundScoringHole
			{
				HoleId = (int)json["HOLEID"],
				Par = (string)json["PAR"],
				Yards = (string)json["YARDS"],
				Score = (string)json["SCORE"]
			};
			return retVal;
		}
	}

	/// <summary>
	/// A four-ball team's scorecard for one round.
	/// </summary>
	public class EventTeamRoundScoring
	{
		public int EventRoundId { get; set; }
		public EventTeamRoundEvent Event { get; set; }
		public EventTeamRoundTeam Team { get; set; }
		public EventTeamRoundRating Rating { get; set; }
		public List<EventTeamRoundScoringHole> Holes { get; set; }

		/// <summary>
		/// One scorecard per round. ROUND and HOLE may each be an array, or a single object when
		/// there is only one, and both become a list.
		/// </summary>
		public static List<EventTeamRoundScoring> Parse(JsonValue json)
		{
			var retVal = new List<EventTeamRoundScoring>();
			if (json["ROUND"].JsonType == JsonType.Array)
			{
				foreach (JsonValue round in json["ROUND"])
				{
					retVal.Add(ParseRound(round));
				}
			}
			else
			{
				retVal.Add(ParseRound(json["ROUND"]));
			}
			return retVal;
		}

		static EventTeamRoundScoring ParseRound(JsonValue json)
		{
			var retVal = new EventTeamRoundScoring
			{
				EventRoundId = (int)json["EVENTROUNDID"],
				Event = EventTeamRoundEvent.Parse(json["EVENT"]),
				Team = EventTeamRoundTeam.Parse(json["TEAM"]),
				Rating = EventTeamRoundRating.Parse(json["RATING"]),
				Holes = new List<EventTeamRoundScoringHole>()
			};
			if (json["HOLES"]["HOLE"].JsonType == JsonType.Array)
			{
				foreach (JsonValue hole in json["HOLES"]["HOLE"])
				{
					retVal.Holes.Add(EventTeamRoundScoringHole.Parse(hole));
				}
			}
			else
			{
				retVal.Holes.Add(EventTeamRoundScoringHole.Parse(json["HOLES"]["HOLE"]));
			}
			return retVal;
		}
	}
}
