using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Json;
using System.Linq;

namespace CYDEVEX.Model
{
	public class EventGolferRoundScoringHole
	{
		public string Par { get; set; }
		public string Yards { get; set; }
		/// <summary>
		/// The hole's stroke index, 1 for the hardest hole.
		/// </summary>
		public string Handicap { get; set; }

		public static EventGolferRoundScoringHole Parse(JsonValue json)
		{
			var retVal = new EventGolferRoundScoringHole
			{
				Par = (string)json["PAR"],
				Yards = (string)json["YARDS"],
				Handicap = (string)json["HANDICAP"]
			};
			return retVal;
		}
	}

	/// <summary>
	/// A pairing's scorecard: its holes, its golfers and which holes are attested.
	/// </summary>
	public class EventGolferRoundScoring
	{
		/// <summary>
		/// One row of a score list. It is a golfer on one hole, a four-ball team's leaderboard row
		/// (Leaderboard), a pace row (RoundPace) or a hole's pace (HolePace, with HolePaceTime for
		/// the time-behind row).
		/// </summary>
		public class EventGolferRoundScoringGolferHole : INotifyPropertyChanged
		{
			public EventGolferRoundScoringGolfer golfer { get; set; }
			public string EventGolferID { get; set; }
			public string EventRoundID { get; set; }
			public string FourBallTeamId { get; set; }
			public string Name { get; set; }
			/// <summary>
			/// The hole number, 1 to 18.
			/// </summary>
			public string Hole { get; set; }
			public string Par { get; set; }
			public string Yards { get; set; }
			/// <summary>
			/// False on rows that show no score, such as the other golfers of a scramble.
			/// </summary>
			public bool ShowScore { get; set; }
			/// <summary>
			/// Pace time on the scorecard, set by the page.
			/// </summary>
			public string Time { get; set; }
			public bool IsOddRow { get; set; }

			public EventLeaderboardHtmlRow Leaderboard { get; set; }
			public EventRoundHolePace RoundPace { get; set; }
			public EventGolferRoundScoringGolferHoleParPace HolePace { get; set; }
			public string HolePaceTime { get; set; }

			string score;
			public string Score
			{
				get { return score; }
				set
				{
					if (score != value)
					{
						score = value;
						golfer.Scores[Convert.ToInt32(Hole) - 1] = value;
						OnPropertyChanged("Score");
					}
				}
			}

			string putt;
			public string Putt
			{
				get { return putt; }
				set
				{
					if (putt != value)
					{
						putt = value;
						golfer.Putts[Convert.ToInt32(Hole) - 1] = value;
						OnPropertyChanged("Putt");
					}
				}
			}

			string fairway;
			public string Fairway
			{
				get { return fairway; }
				set
				{
					if (fairway != value)
					{
						fairway = value;
						golfer.Fairways[Convert.ToInt32(Hole) - 1] = value;
						OnPropertyChanged("Fairway");
					}
				}
			}

			bool notAttesting;
			/// <summary>
			/// True when the hole is open for scoring, i.e. not attested.
			/// </summary>
			public bool NotAttesting
			{
				get { return notAttesting; }
				set
				{
					if (notAttesting != value)
					{
						notAttesting = value;
						OnPropertyChanged("NotAttesting");
					}
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;
			protected virtual void OnPropertyChanged(string propertyName)
			{
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			/// <summary>
			/// The golfer's values at holeIndex (hole number - 1). With isHandicap the score is
			/// net: a played hole loses one stroke for each time the course handicap reaches its
			/// stroke index (a handicap of 20 gives two strokes on index 1 and 2, one elsewhere).
			/// </summary>
			public EventGolferRoundScoringGolferHole(Event event_, EventGolferRoundScoringGolfer golfer, EventGolferRoundScoringHole hole, int holeIndex, bool isHandicap, bool showScore)
			{
				this.golfer = golfer;
				EventGolferID = golfer.EventGolferID;
				EventRoundID = golfer.EventRoundID;
				FourBallTeamId = golfer.FourBallTeamId;
				Name = golfer.Name;
				Hole = Convert.ToString(holeIndex + 1);
				Par = hole.Par;
				Yards = hole.Yards;
				ShowScore = showScore;
				score = golfer.Scores.ElementAtOrDefault(holeIndex);
				putt = golfer.Putts.ElementAtOrDefault(holeIndex);
				fairway = golfer.Fairways.ElementAtOrDefault(holeIndex);

				int gross, courseHandicap, strokeIndex;
				if (isHandicap && Int32.TryParse(score, out gross) && gross != 0
					&& Int32.TryParse(golfer.CourseHandicap, out courseHandicap) && Int32.TryParse(hole.Handicap, out strokeIndex))
				{
					int strokes = courseHandicap / 18 + (strokeIndex <= courseHandicap % 18 ? 1 : 0);
					score = Convert.ToString(gross - strokes);
				}
			}

			public EventGolferRoundScoringGolferHole(EventLeaderboardHtmlRow leaderboard)
			{
				Leaderboard = leaderboard;
			}

			public EventGolferRoundScoringGolferHole(EventRoundHolePace roundPace)
			{
				RoundPace = roundPace;
			}

			public EventGolferRoundScoringGolferHole(EventGolferRoundScoringGolferHoleParPace holePace)
			{
				HolePace = holePace;
				Hole = Convert.ToString(holePace.Hole);
			}

			public EventGolferRoundScoringGolferHole(EventGolferRoundScoringGolferHoleParPace holePace, string holePaceTime)
				: this(holePace)
			{
				HolePaceTime = holePaceTime;
			}
		}

		public string Format { get; set; }
		public string RFormat { get; set; }
		public string CurrentHole { get; set; }
		public List<EventGolferRoundScoringHole> Holes { get; set; }
		public List<EventGolferRoundScoringGolfer> Golfers { get; set; }
		/// <summary>
		/// Whether each hole, by hole number 1 to 18, is attested for the pairing.
		/// </summary>
		public Dictionary<int, bool> Attest { get; set; }
		public List<HoleContest> HoleContests { get; set; }

		public EventGolferRound EventGolferRound { get; set; }
		public EventRoundPairing EventRoundPairing { get; set; }

		/// <summary>
		/// HOLE, GOLFER and CONTEST may each be an array, or a single object when there is only
		/// one, and both become a list; an empty HOLES, GOLFERS or CONTESTS ({}) gives an empty
		/// list. ATTEST holds "1" at index hole - 1 for an attested hole; holes it leaves out are
		/// not attested. RFORMAT, CURRENTHOLE, ATTEST and CONTESTS are optional.
		/// </summary>
		public static EventGolferRoundScoring Parse(JsonValue json)
		{
			var retVal = new EventGolferRoundScoring
			{
				Format = (string)json["FORMAT"],
				Holes = new List<EventGolferRoundScoringHole>(),
				Golfers = new List<EventGolferRoundScoringGolfer>(),
				Attest = new Dictionary<int, bool>(),
				HoleContests = new List<HoleContest>()
			};
			if (json.ContainsKey("RFORMAT"))
				retVal.RFormat = (string)json["RFORMAT"];
			if (json.ContainsKey("CURRENTHOLE"))
				retVal.CurrentHole = (string)json["CURRENTHOLE"];

			foreach (var hole in ParseItems(json["HOLES"], "HOLE"))
			{
				retVal.Holes.Add(EventGolferRoundScoringHole.Parse(hole));
			}
			foreach (var golfer in ParseItems(json["GOLFERS"], "GOLFER"))
			{
				retVal.Golfers.Add(EventGolferRoundScoringGolfer.Parse(golfer));
			}
			if (json.ContainsKey("CONTESTS"))
			{
				foreach (var contest in ParseItems(json["CONTESTS"], "CONTEST"))
				{
					retVal.HoleContests.Add(HoleContest.Parse(contest));
				}
			}

			for (int hole = 1; hole <= 18; hole++)
			{
				retVal.Attest[hole] = false;
			}
			if (json.ContainsKey("ATTEST"))
			{
				int hole = 1;
				foreach (JsonValue attested in json["ATTEST"])
				{
					retVal.Attest[hole++] = ((string)attested == "1");
				}
			}

			return retVal;
		}

		static List<JsonValue> ParseItems(JsonValue wrapper, string key)
		{
			var items = new List<JsonValue>();
			if (wrapper.Count > 0)
			{
				if (wrapper[key].JsonType == JsonType.Array)
				{
					foreach (JsonValue item in wrapper[key])
					{
						items.Add(item);
					}
				}
				else
				{
					items.Add(wrapper[key]);
				}
			}
			return items;
		}
	}
}
