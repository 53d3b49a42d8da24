// Stand-in for the scoring web service's rankings endpoints: the filters offered (gender, season, type) and the league's rankings built from the golfers' rated rounds.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// data.json "ratings": one entry per golfer and season with the scores of the rated rounds; a
	/// golfer's rating is the average score, a team's the average of its golfers' ratings (lowest
	/// first). "ranking_cutline" puts a cutline row after its position.
	/// </summary>
	public static class Rankings
	{
		public static void Map(WebApplication app)
		{
			Api.Post(app, "LeagueRankingFiltersV2", Filters);
			Api.Post(app, "LeagueRankingsV2", LeagueRankings);
		}

		static IEnumerable<JsonObject> Ratings(Call c) => c.Store.List("ratings").Select(n => n.AsObject());

		/// <summary>Each filter's default is the value chosen before (existingFilters), else its first value.</summary>
		static JsonNode Filters(Call c)
		{
			var chosen = c.Body["existingFilters"] as JsonObject;
			JsonObject Filter(string name, string key, params (string Value, string Display)[] values) => new JsonObject
			{
				["name"] = name,
				["key"] = key,
				["values"] = new JsonArray(values.Select(v => (JsonNode)new JsonObject
				{
					["display"] = v.Display,
					["value"] = v.Value,
					["is_default"] = v.Value == (values.Any(x => x.Value == Store.Text(chosen?[key])) ? Store.Text(chosen[key]) : values[0].Value)
				}).ToArray())
			};
			var seasons = Ratings(c).Select(r => (string)r["season"]).Distinct().OrderByDescending(s => s).Select(s => (s, s)).ToArray();
			return new JsonObject
			{
				["filters"] = new JsonArray(
					Filter("Gender", "gender", ("b", "Boys"), ("g", "Girls")),
					Filter("Season", "season", seasons),
					Filter("Type", "type", ("individual", "Individual"), ("team", "Team")))
			};
		}

		static JsonNode LeagueRankings(Call c)
		{
			var rows = new List<(string Name, string Description, int Rounds, double Rating)>();
			if (c.Text("leagueId") == Store.Text(c.Store.League["league_id"]))
			{
				var golfers = from r in Ratings(c)
							  where c.Text("season") == null || (string)r["season"] == c.Text("season")
							  let g = c.Store.Find("golfers", "golfer_id", Store.Text(r["golfer_id"]))
							  where c.Text("gender") == null || (string)g["gender"] == c.Text("gender")
							  let scores = r["scores"].AsArray().Select(s => (int)s).ToList()
							  let school = c.Store.Find("schools", "school_id", Store.Text(g["school_id"]))
							  select (Golfer: g, School: school, Rounds: scores.Count, Rating: scores.Average());
				if (c.Text("type") == "team")
					rows = golfers.GroupBy(g => g.School).Select(t => ((string)t.Key["school_name"], $"{t.Key["city"]}, {t.Key["state"]}", t.Sum(g => g.Rounds), t.Average(g => g.Rating))).ToList();
				else
					rows = golfers.Select(g => ($"{g.Golfer["first_name"]} {g.Golfer["last_name"]}", $"{g.School["school_name"]} ({g.Golfer["year"]})", g.Rounds, g.Rating)).ToList();
			}

			var rankings = new JsonArray();
			foreach (var row in rows.OrderBy(r => r.Rating))
			{
				int rank = rows.Count(r => r.Rating < row.Rating) + 1;
				rankings.Add(new JsonObject
				{
					["rank"] = (rows.Count(r => r.Rating == row.Rating) > 1 ? "T" : "") + rank,
					["name"] = row.Name,
					["description"] = row.Description,
					["rounds"] = row.Rounds,
					["iwr"] = row.Rating.ToString("0.000", CultureInfo.InvariantCulture)
				});
			}
			var cutline = c.Store.Data["ranking_cutline"];
			if (cutline != null && rankings.Count > (int)cutline["position"])
				rankings.Insert((int)cutline["position"], new JsonObject { ["is_cutline"] = true, ["cutline_description"] = cutline["description"].DeepClone() });
			return new JsonObject { ["rankings"] = rankings };
		}
	}
}
