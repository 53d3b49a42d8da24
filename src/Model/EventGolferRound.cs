using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventGolferRound
	{
		public string EventRoundID { get; set; }
		public string EventRoundPairingID { get; set; }
		public string RoundNumber { get; set; }
		public string Date { get; set; }
		public string Time { get; set; }
		public string Club { get; set; }
		public string Course { get; set; }
		public string TeeInfo { get; set; }
		/// <summary>
		/// The starting hole as sent, a string or a number; pages keep only its digits.
		/// </summary>
		public JsonValue Hole { get; set; }
		public int NumberHoles { get; set; }

		public EventGolfer EventGolfer { get; set; }

		/// <summary>
		/// EventGolfer is not in this JSON; the caller sets it.
		/// </summary>
		public static EventGolferRound Parse(JsonValue json)
		{
			EventGolferRound retVal = new EventGolferRound
			{
				EventRoundID = (string)json["EVENTROUNDID"],
				EventRoundPairingID = (string)json["PAIRINGID"],
				RoundNumber = (string)json["ROUNDNUMBER"],
				Date = (string)json["DATE"],
				Time = (string)json["TIME"],
				Club = (string)json["CLUB"],
				Course = (string)json["COURSE"],
				TeeInfo = (string)json["TEEINFO"],
				Hole = json["HOLE"],
				NumberHoles = (int)json["NUMBERHOLES"]
			};
			return retVal;
		}
	}
}
