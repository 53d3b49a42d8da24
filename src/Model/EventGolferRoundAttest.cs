using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventGolferRoundAttest
	{
		public bool IsAttested { get; set; }
		public string AttestedBy { get; set; }
		/// <summary>
		/// Unix time in seconds.
		/// </summary>
		public long AttestedAt { get; set; }

		/// <summary>
		/// Reads the reply of the round attest and a golfer's ATTEST in the scoring, which share
		/// these keys. attested_by and attested_at are read only when the round is attested.
		/// </summary>
		public static EventGolferRoundAttest Parse(JsonValue json)
		{
			EventGolferRoundAttest retVal = new EventGolferRoundAttest
			{
				IsAttested = (bool)json["is_attested"]
			};
			if (retVal.IsAttested)
			{
				retVal.AttestedBy = (string)json["attested_by"];
				retVal.AttestedAt = (long)json["attested_at"];
			}
			return retVal;
		}
	}
}
