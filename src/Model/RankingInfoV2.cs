using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// The rows of the second rankings service, from "rankings".
	/// </summary>
	public class RankingInfoV2
	{
		public List<RankingInfoItemV2> Rankings { get; set; } = new List<RankingInfoItemV2>();

		public static RankingInfoV2 Parse(JsonValue json)
		{
			var info = new RankingInfoV2();
			var rankings = json["rankings"];

			for (int x = 0; x < rankings.Count; x++)
			{
				info.Rankings.Add(RankingInfoItemV2.Parse(rankings[x]));
			}

			return info;
		}
	}

	/// <summary>
	/// One row: a golfer or team (Name, with Description below it), or, when is_cutline is true,
	/// a cutline that has only cutline_description.
	/// </summary>
	public class RankingInfoItemV2
	{
		public bool IsCutline { get; set; }
		public string CutlineDescription { get; set; }
		public string Rank { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int Rounds { get; set; }
		public string IWR { get; set; }

		public static RankingInfoItemV2 Parse(JsonValue json)
		{
			if (json.ContainsKey("is_cutline") && (bool)json["is_cutline"])
			{
				return new RankingInfoItemV2
				{
					IsCutline = true,
					CutlineDescription = (string)json["cutline_description"]
				};
			}

			return new RankingInfoItemV2
			{
				Rank = (string)json["rank"],
				Name = (string)json["name"],
				Description = (string)json["description"],
				Rounds = (int)json["rounds"],
				IWR = (string)json["iwr"]
			};
		}
	}
}
