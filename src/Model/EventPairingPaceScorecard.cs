using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// A pairing's pace of play, hole by hole.
	/// </summary>
	public class EventPairingPaceScorecard
	{
		public class PacePairing
		{
			public int PairingId { get; set; }
		}

		public class PaceHole
		{
			public int Hole { get; set; }
			public string Par { get; set; }
			public string Yards { get; set; }
			/// <summary>
			/// Time taken on the hole, "mm:ss" or "hh:mm:ss"; empty when not played.
			/// </summary>
			public string Time { get; set; }
		}

		public class PaceTee
		{
			public List<PaceHole> Holes { get; set; }
		}

		public EventTeamRoundEvent Event { get; set; }
		public PacePairing Pairing { get; set; }
		public string PairingTitle { get; set; }
		public string PairingGolfers { get; set; }
		public string RoundInfo { get; set; }
		public string TeeInfo { get; set; }
		public PaceTee Tee { get; set; }

		/// <summary>
		/// HOLE may be an array, or a single object when there is only one hole, and both become
		/// a list.
		/// </summary>
		public static EventPairingPaceScorecard Parse(JsonValue json)
		{
			var retVal = new EventPairingPaceScorecard
			{
				Event = EventTeamRoundEvent.Parse(json["EVENT"]),
				Pairing = new PacePairing { PairingId = (int)json["PAIRING"]["PAIRINGID"] },
				PairingTitle = (string)json["PAIRINGTITLE"],
				PairingGolfers = (string)json["PAIRINGGOLFERS"],
				RoundInfo = (string)json["ROUNDINFO"],
				TeeInfo = (string)json["TEEINFO"],
				Tee = new PaceTee { Holes = new List<PaceHole>() }
			};

			var holes = json["TEE"]["HOLES"]["HOLE"];
			if (holes.JsonType == JsonType.Array)
			{
				foreach (JsonValue hole in holes)
				{
					retVal.Tee.Holes.Add(ParseHole(hole));
				}
			}
			else
			{
				retVal.Tee.Holes.Add(ParseHole(holes));
			}

			return retVal;
		}

		static PaceHole ParseHole(JsonValue json)
		{
			var retVal = new PaceHole
			{
				Hole = (int)json["HOLE"],
				Par = (string)json["PAR"],
				Yards = (string)json["YARDS"],
				Time = (string)json["TIME"]
			};
			return retVal;
		}
	}
}
