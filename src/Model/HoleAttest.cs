using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	public class HoleAttest
	{
		public int Hole { get; set; }
		/// <summary>
		/// MarkedAt and AttestedAt are null until the hole is marked or attested.
		/// </summary>
		public string MarkedAt { get; set; }
		public string AttestedAt { get; set; }
		public string MarkerUser { get; set; }
		public string Score { get; set; }

		public static HoleAttest Parse(JsonValue json)
		{
			HoleAttest retVal = new HoleAttest
			{
				Hole = (int)json["HOLE"],
				MarkedAt = (string)json["MARKEDAT"],
				AttestedAt = (string)json["ATTESTEDAT"],
				MarkerUser = (string)json["MARKERUSER"],
				Score = (string)json["SCORE"]
			};
			return retVal;
		}

		/// <summary>
		/// An array, or a single object when there is exactly one hole; both become a list.
		/// </summary>
		public static List<HoleAttest> ParseList(JsonValue json)
		{
			var retVal = new List<HoleAttest>();
			if (json.JsonType == JsonType.Array)
			{
				foreach (JsonValue attest in json)
				{
					retVal.Add(Parse(attest));
				}
			}
			else
			{
				retVal.Add(Parse(json));
			}
			return retVal;
		}
	}
}
