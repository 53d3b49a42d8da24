using System.Collections.ObjectModel;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// A page of the first rankings service: Ranking rows from "rankings", with an optional
	/// "cutline" row.
	/// </summary>
	public class RankingInfo
	{
		public ObservableCollection<Ranking> Rankings { get; set; }
		public int Page { get; set; }

		/// <summary>
		/// With paging the reply's "page" is kept. "cutline" is optional: {position, description}
		/// puts a cutline row after the first position rows.
		/// </summary>
		public static RankingInfo Parse(JsonValue json, bool paging)
		{
			var info = new RankingInfo
			{
				Rankings = Ranking.ParseList(json["rankings"])
			};

			if (paging)
				info.Page = (int)json["page"];

			if (json.ContainsKey("cutline"))
			{
				var cutline = json["cutline"];
				info.Rankings.Insert((int)cutline["position"], new Ranking
				{
					IsCutline = true,
					CutlineDescription = (string)cutline["description"]
				});
			}

			return info;
		}

		public JsonObject ToJson(League league, bool paging, int newPage)
		{
			var json = league.ToJson();
			if (paging)
				json["page"] = newPage;
			return json;
		}
	}
}
