/*
 * Models one tee-time group in a round. Parse reads time, hole, pace and golfer names from JSON,
 * and the other properties format them for display. Golfer1 to Golfer5, the nested golfer wrapper
 * and Matches all read the same Golfers list.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;

namespace CYDEVEX.Model
{
	public class EventRoundPairing
	{
        /// <summary>
        /// Wraps one position in a pairing's golfer list. Title reads the name from the parent on
        /// each access, so Index must stay within that list's range.
        /// </summary>
        public class EventRoundPairingGolfer
        {
            public EventRoundPairing EventRoundPairing { get; private set; }
            public int Index { get; private set; }
            public string Title => EventRoundPairing.Golfers[Index];

            public EventRoundPairingGolfer(EventRoundPairing eventRoundPairing, int index)
            {
                EventRoundPairing = eventRoundPairing;
                Index = index;
            }
        }

		public string EventRoundPairingID { get; set; }
		public string Time { get; set; }
		public string Hole { get; set; }
        public int OutOfPosition { get; set; }
		public string Thru { get; set; }
		public int AverageSeconds { get; set; }
		public IReadOnlyList<string> Golfers { get; set; }
        /// <summary>
        /// True only for a positive OutOfPosition, so zero and negative values hide it.
        /// </summary>
        public bool ShouldShowOutOfPosition
        {
            get 
            {
                if(OutOfPosition > 0)
                {
                    return true;
                }

                return false;
            }
        }

		public EventRound EventRound { get; set; }

		/// <summary>
		/// For example, Time "8:10" and Hole "10" give "8:10 on Hole 10".
		/// </summary>
		public string Title => $"{Time} on Hole {Hole}";

        /// <summary>
        /// Golfer1 to Golfer5 return the name at their position, or an empty string when Golfers is
        /// null or too short. A group of three therefore leaves Golfer4 and Golfer5 empty.
        /// </summary>
        public string Golfer1 
        {
            get
            {
                if (Golfers == null || Golfers.Count <= 0)
                    return string.Empty;

                return Golfers[0];
            }            
        }
        public string Golfer2 
        {
            get
            {
                if (Golfers == null || Golfers.Count <= 1)
                    return string.Empty;

                return Golfers[1];
            }            
        }
        public string Golfer3 
        {
            get
            {
                if (Golfers == null || Golfers.Count <= 2)
                    return string.Empty;

                return Golfers[2];
            }            
        }
        public string Golfer4 
        {
            get
            {
                if (Golfers == null || Golfers.Count <= 3)
                    return string.Empty;

                return Golfers[3];
            }            
        }
        public string Golfer5 
        {
            get
            {
                if (Golfers == null || Golfers.Count <= 4)
                    return string.Empty;

                return Golfers[4];
            }            
        }

        public string GroupPace 
        {
            get
            {
                // A missing or non-positive average gives an empty string rather than the "0:00"
                // that formatting would produce.
                if (AverageSeconds <= 0)
                    return "";

                var timespan = TimeSpan.FromSeconds(AverageSeconds);
                var resultString = timespan.ToString(@"hh\:mm\:ss");
                // For example, 75 s gives "00:01:15", which is trimmed to "1:15". 45 s gives
                // "0:45", 600 s gives "10:00", and 3700 s gives "1:01:40".
                if (resultString.Length > 4)
                {
                    // The trims run in order on one string. The first drops zero hours together
                    // with a leading zero minute. The second drops zero hours alone. The third
                    // drops a leading zero but keeps a lone "0" before the colon.
                    if (resultString.StartsWith("00:0"))
                        resultString = resultString.Substring(4);
                    if (resultString.StartsWith("00:"))
                        resultString = resultString.Substring(3);
                    if (resultString.StartsWith("0") && !resultString.StartsWith("0:"))
                        resultString = resultString.Substring(1);
                }
                return resultString;
            }
        }

		/// <summary>
		/// Case-insensitive substring match against the title, which includes time and hole, or
		/// against any golfer's name.
		/// </summary>
		public bool Matches(string search)
		{
			return Title.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1 ||
					Golfers.FirstOrDefault(g => g.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1) != null;
		}

		public static EventRoundPairing Parse(JsonValue json)
		{
			EventRoundPairing retVal = new EventRoundPairing();
			retVal.EventRoundPairingID = (string)json["PAIRINGID"];
			retVal.Time = (string)json["TIME"];
			retVal.Hole = (string)json["HOLE"];
            // OUTOFPOSITION, THRU and AVERAGESECONDS are optional, and a missing one leaves 0 or
            // null. A THRU holding "&nbsp" is cleared to an empty string.
            if (json.ContainsKey("OUTOFPOSITION"))
                retVal.OutOfPosition = (int)json["OUTOFPOSITION"];

			if (json.ContainsKey("THRU"))
				retVal.Thru = (string)json["THRU"];
			
			if (json.ContainsKey("AVERAGESECONDS"))
				retVal.AverageSeconds = (int)json["AVERAGESECONDS"];
			else {
                retVal.AverageSeconds = 0;
            }

			if (!String.IsNullOrEmpty(retVal.Thru) && retVal.Thru.Contains("&nbsp"))
				retVal.Thru = "";

			var golfers = new List<string>();

			//sometimes these are a list, sometimes only a single object
			if (json["GOLFERS"].Count > 0)
			{
				// An array of GOLFER entries adds each NAME in order, and a single object adds one
				// name. An empty GOLFERS leaves the list empty.
				if (json["GOLFERS"]["GOLFER"].JsonType == JsonType.Array)
				{
					foreach (var ge in json["GOLFERS"]["GOLFER"])
					{
						golfers.Add((string)ge["NAME"]);
					}
				}
				else
				{
					JsonObject golfer = (JsonObject)json["GOLFERS"]["GOLFER"];
					golfers.Add((string)golfer["NAME"]);
				}
			}

			retVal.Golfers = golfers;

			return retVal;
		}
	}
}
