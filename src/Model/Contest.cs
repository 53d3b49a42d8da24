/*
 * Builds a Contest from JSON. It falls back to a blank contest, with ID 0 and empty strings, when
 * the value is not an object or has no CONTESTID key.
 */
using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class Contest
	{
		public int ContestId { get; set; }
		public string ContestTitle { get; set; }
		public string ContestSubtitle { get; set; }
		public string ContestMeasurement { get; set; }

		public static Contest Parse(JsonValue json)
		{
            var retVal = new Contest();
            retVal.ContestId = 0;
            retVal.ContestTitle = "";
            retVal.ContestSubtitle = "";
            retVal.ContestMeasurement = "";

            if (json.JsonType == JsonType.Object)
            {
                // Any exception from a key lookup or cast is caught and ignored, and fields
                // assigned before it keep their values. For example, a bad CONTESTSUBTITLE leaves
                // the ID and title set and the other two fields empty.
                try
                {
                    if (json.ContainsKey("CONTESTID"))
                    {
                        retVal.ContestId = (int)json["CONTESTID"];
                        retVal.ContestTitle = (string)json["CONTESTTITLE"];
                        retVal.ContestSubtitle = (string)json["CONTESTSUBTITLE"];
                        retVal.ContestMeasurement = (string)json["CONTESTMEASUREMENT"];
                    }
                }
                catch(Exception e) 
                {
                    
                }
            }

            // The literal "none" becomes empty only in the title and subtitle.
            if (retVal.ContestTitle == "none") retVal.ContestTitle = "";
            if (retVal.ContestSubtitle == "none") retVal.ContestSubtitle = "";
            return retVal;
		}

	}
}
