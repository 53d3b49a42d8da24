using System;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// A dated season of a league type, used to filter ticket packages (Package.SeasonId). Not a
	/// school roster Season.
	/// </summary>
	public class SeasonYear
	{
		public int SeasonId { get; set; }
		public string Name { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }

		public static SeasonYear Parse(JsonValue json)
		{
			return new SeasonYear
			{
				SeasonId = (int)json["season_id"],
				Name = (string)json["name"],
				StartDate = Convert.ToDateTime((string)json["start_date"]),
				EndDate = Convert.ToDateTime((string)json["end_date"])
			};
		}
	}
}
