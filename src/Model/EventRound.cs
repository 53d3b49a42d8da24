/*
 * Reads one round of an event from JSON. Title and Subtitle are derived for display, so
 * RoundNumber "2" gives "Round 2".
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventRound
	{
		public string EventRoundID { get; set; }
		public string RoundNumber { get; set; }
		public string Date { get; set; }
		public bool IsOpen { get; set; }
		public string QR { get; set; }
		public string Format { get; set; }
		public string MaxScore { get; set; }

		public Event Event { get; set; }

		public string Title => $"Round {RoundNumber}";
		public string Subtitle => Date;

		public static EventRound Parse(JsonValue json)
		{
			// IsOpen is true only when ISOPEN is exactly the string "1".
			EventRound retVal = new EventRound
			{
				EventRoundID = (string)json["EVENTROUNDID"],
				RoundNumber = (string)json["ROUNDNUMBER"],
				Date = (string)json["DATE"],
				IsOpen = ((string)json["ISOPEN"] == "1")
			};
			// QR, RFORMAT and MAXSCORE are optional. Each is read only when present and non-null,
			// and a failed string cast is ignored, which leaves the property null.
			if (json.ContainsKey("QR") && json["QR"] != null)
			{
				try
				{
					retVal.QR = (string)json["QR"];
				}
				catch (Exception ex)
				{

				}
			}
			if (json.ContainsKey("RFORMAT") && json["RFORMAT"] != null)
			{
				try
				{
					retVal.Format = (string)json["RFORMAT"];
				}
				catch (Exception ex)
				{

				}
			}
			if (json.ContainsKey("MAXSCORE") && json["MAXSCORE"] != null)
			{
				try
				{
					retVal.MaxScore = (string)json["MAXSCORE"];
				}
				catch (Exception ex)
				{

				}
			}
			return retVal;
		}
	}
}
