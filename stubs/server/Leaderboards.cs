// Stand-in for the scoring web service's leaderboards: an event's boards, and each board's rows built from the scores stored in its rounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// data.json "leaderboards" defines the boards (id, type, flight_id, name; cut: a cutline after that
	/// many rows; contest_id for a contest board) and an event's "leaderboard_ids" lists its own. Board
	/// 27 is the four-ball team standings that the four-ball score pages ask for. A type is gross (golfers'
	/// stroke play), team (schools), stableford, bestball or scramble (four-ball teams), match_status,
	/// match_points, skins or contest.
	/// </summary>
	public static class Leaderboards
	{
		public static void Map(WebApplication app)
		{
			Api.Get(app, "GetEventLeaderboards", List);
			Api.Get(app, "GetEventLeaderboardHtml", Html);
		}

		static JsonNode List(Call c)
		{
			var evt = c.Store.Find("events", "event_id", c.Arg("eventid"));
			var boards = new JsonArray();
			foreach (var id in evt?["leaderboard_ids"]?.AsArray() ?? new JsonArray())
			{
				var lb = c.Store.Find("leaderboards", "id", Store.Text(id));
				var contest = Contest(evt, Store.Text(lb["contest_id"]));
				boards.Add(new JsonObject
				{
					["INDEX"] = boards.Count.ToString(),
					["TID"] = Store.Text(lb["id"]),
					["TYPE"] = Store.Text(lb["type"]),
					["FLIGHTID"] = Store.Text(lb["flight_id"]),
					["NAME"] = Store.Text(lb["name"]),
					["CONTEST"] = contest == null ? "" : new JsonObject { ["CONTESTID"] = (int)contest["id"], ["CONTESTTITLE"] = Store.Text(contest["title"]), ["CONTESTSUBTITLE"] = Store.Text(contest["subtitle"]) ?? "none", ["CONTESTMEASUREMENT"] = Store.Text(contest["measurement"]) },
					["ROUNDS"] = new JsonObject { ["ROUND"] = new JsonArray(evt["rounds"].AsArray().Select(r => (JsonNode)new JsonObject { ["ROUNDINDEX"] = Store.Text(r["round_number"]) }).ToArray()) }
				});
			}
			return new JsonObject { ["LEADERBOARD"] = boards };
		}

		/// <summary>A hole contest of the event's rounds (round "contests", as Scorecards.cs keeps them).</summary>
		static JsonObject Contest(JsonObject evt, string id) =>
			id == null ? null : evt["rounds"].AsArray().SelectMany(r => r["contests"]?.AsArray() ?? new JsonArray()).Select(n => n.AsObject()).FirstOrDefault(k => Store.Text(k["id"]) == id);

		/// <summary>A golfer or a team, with its hole scores per round.</summary>
		class Side
		{
			public string Id, Name, TeamId;
			public string[] Golfers;
			public List<(int?[] Scores, int[] Pars)> Rounds = new List<(int?[], int[])>();

			public int Played => Rounds.Sum(r => r.Scores.Count(s => s != null));
			public int ToPar => Rounds.Sum(r => r.Scores.Select((s, i) => s == null ? 0 : s.Value - r.Pars[i]).Sum());
			public int Points => Rounds.Sum(r => r.Scores.Select((s, i) => s == null ? 0 : Math.Max(0, 2 + r.Pars[i] - s.Value)).Sum());
			public string Thru
			{
				get
				{
					var last = Rounds.LastOrDefault(r => r.Scores.Any(s => s != null)).Scores;
					var n = last?.Count(s => s != null) ?? 0;
					return n == 0 ? "-" : n == last.Length ? "F" : n.ToString();
				}
			}
		}

		static JsonNode Html(Call c)
		{
			var evt = c.Store.Find("events", "event_id", c.Arg("eventID"));
			var lbId = c.Arg("leaderboardID");
			var lb = lbId == "27" ? new JsonObject { ["type"] = "bestball" } : c.Store.Find("leaderboards", "id", lbId);
			if (evt == null || lb == null)
				return new JsonObject { ["success"] = false, ["message"] = "No such leaderboard." };
			var roundNumber = c.Arg("roundID");
			var rounds = evt["rounds"].AsArray().Select(r => r.AsObject()).Where(r => string.IsNullOrEmpty(roundNumber) || roundNumber == "0" || Store.Text(r["round_number"]) == roundNumber).ToList();
			var teamId = c.Arg("teamID");
			var type = (string)lb["type"];

			// The golfers and teams of the event, each with its scores in the chosen rounds; a four-ball
			// team's is its golfers' best on each hole.
			var golfers = evt["golfers"].AsArray().Select(g => MakeSide(c.Store, evt, rounds, Store.Text(g["event_golfer_id"]), null, new[] { Store.Text(g["event_golfer_id"]) })).ToList();
			// A school's score is its golfers' scores added up: one card per golfer.
			var teams = (evt["event_teams"]?.AsArray() ?? new JsonArray()).Select(t => new Side { Id = Store.Text(t["team_id"]), Name = (string)t["team_name"], Golfers = golfers.Where(g => g.TeamId == Store.Text(t["team_id"])).Select(g => g.Id).ToArray(), Rounds = golfers.Where(g => g.TeamId == Store.Text(t["team_id"])).SelectMany(g => g.Rounds).ToList() }).ToList();
			var fourballs = (evt["fourball_teams"]?.AsArray() ?? new JsonArray()).Select(t => MakeSide(c.Store, evt, rounds, Store.Text(t["event_team_id"]), (string)t["name"], t["event_golfer_ids"].AsArray().Select(Store.Text).ToArray())).ToList();

			var rows = new List<JsonObject>();
			var ids = new List<string>();
			string go = "scorecard";
			var open = teamId != null && teamId != "0" ? teams.Concat(fourballs).FirstOrDefault(t => t.Id == teamId) : null;
			if (open != null)
				golfers = golfers.Where(g => open.Golfers.Contains(g.Id)).ToList();

			switch (type)
			{
				case "match_status":
					go = "";
					foreach (var m in Matches(c.Store, evt, rounds))
					{
						int up = Up(m.Item1, m.Item2);
						rows.Add(new JsonObject
						{
							["Team1"] = Team(evt, m.Item1), ["Team2"] = Team(evt, m.Item2),
							["MatchGolfer1"] = string.Join(",", m.Item1.Golfers.Select(g => Name(c.Store, evt, g))),
							["MatchGolfer2"] = string.Join(",", m.Item2.Golfers.Select(g => Name(c.Store, evt, g))),
							["EventGolfer1Ids"] = new JsonArray(m.Item1.Golfers.Select(g => (JsonNode)long.Parse(g)).ToArray()),
							["EventGolfer2Ids"] = new JsonArray(m.Item2.Golfers.Select(g => (JsonNode)long.Parse(g)).ToArray()),
							["Score"] = m.Item1.Played == 0 ? "-" : up == 0 ? "AS" : up > 0 ? up + " UP" : -up + " DN"
						});
						ids.Add("");
					}
					break;
				case "match_points":
					go = "";
					var points = teams.ToDictionary(t => t.Id, t => 0.0);
					foreach (var m in Matches(c.Store, evt, rounds).Where(m => m.Item1.Played > 0 && m.Item1.TeamId != m.Item2.TeamId))
					{
						int up = Up(m.Item1, m.Item2);
						points[m.Item1.TeamId] += up > 0 ? 1 : up == 0 ? 0.5 : 0;
						points[m.Item2.TeamId] += up < 0 ? 1 : up == 0 ? 0.5 : 0;
					}
					Ranked(teams, t => -points[t.Id], t => true, rows, ids, (t, row) => { row["Name"] = t.Name; row["Score"] = points[t.Id].ToString(CultureInfo.InvariantCulture); row["RowType"] = "Team"; });
					break;
				case "skins":
					var skins = golfers.ToDictionary(g => g.Id, g => 0);
					for (int r = 0; r < rounds.Count; r++)
						for (int h = 0; h < 18; h++)
						{
							var scored = golfers.Where(g => g.Rounds[r].Scores[h] != null).ToList();
							var best = scored.Select(g => g.Rounds[r].Scores[h]).DefaultIfEmpty().Min();
							if (scored.Count(g => g.Rounds[r].Scores[h] == best) == 1)
								skins[scored.First(g => g.Rounds[r].Scores[h] == best).Id]++;
						}
					Ranked(golfers, g => -skins[g.Id], g => g.Played > 0, rows, ids, (g, row) => { row["Name"] = g.Name; row["Score"] = skins[g.Id].ToString(); });
					break;
				case "contest":
					go = "";
					var contest = Contest(evt, c.Arg("contestID")) ?? Contest(evt, Store.Text(lb["contest_id"]));
					var entries = (contest?["entries"]?.AsArray() ?? new JsonArray()).Select(e => e.AsObject()).ToList();
					var ascending = Store.Text(contest?["sort"]) != "DESC";
					Ranked(entries, e => (ascending ? 1 : -1) * Number(Store.Text(e["value"])), e => true, rows, ids, (e, row) => { row["Name"] = Name(c.Store, evt, Store.Text(e["event_golfer_id"])); row["Score"] = Store.Text(e["value"]); });
					break;
				case "stableford":
					Ranked(golfers, g => -g.Points, g => g.Played > 0, rows, ids, (g, row) => { row["Name"] = g.Name; row["Thru"] = g.Thru; row["Score"] = g.Points.ToString(); row["ScoringType"] = "stableford"; });
					break;
				default:
					// A gross board lists golfers, a team board schools, bestball and scramble ones four-ball teams; an opened team lists its golfers.
					var scoring = type == "bestball" || type == "scramble" ? type : "strokeplay";
					var sides = open != null || type == "gross" ? golfers : type == "team" ? teams : fourballs;
					go = lbId == "27" ? "" : sides == golfers ? "scorecard" : "team";
					Ranked(sides, s => s.ToPar, s => s.Played > 0, rows, ids, (s, row) =>
					{
						row["Name"] = s.Name; row["Thru"] = s.Thru; row["GrossDiff"] = s.Played > 0 ? ToPar(s.ToPar) : "-"; row["NetTotal"] = row["GrossDiff"].ToString(); row["ScoringType"] = scoring;
						if (sides != golfers) row["RowType"] = "Team";
					});
					var cut = (int?)lb["cut"];
					if (cut != null && open == null && rows.Count > cut)
						rows.Insert(cut.Value, new JsonObject { ["Pos"] = "cutline", ["Name"] = "Projected Cut" });
					break;
			}

			var table = new JsonArray(new JsonObject { ["Pos"] = "Pos", ["Name"] = "Name", ["Thru"] = "Thru", ["Score"] = "Score", ["GrossDiff"] = "To Par" });
			foreach (var row in rows)
				table.Add(row);
			return new JsonObject { ["lbgoto"] = go, ["ids"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray()), ["leaderboard_html"] = table };
		}

		/// <summary>A golfer (name null: the golfer's own name and team) or a team of these golfers.</summary>
		static Side MakeSide(Store store, JsonObject evt, List<JsonObject> rounds, string id, string name, string[] golferIds)
		{
			var side = new Side { Id = id, Name = name ?? Name(store, evt, id), Golfers = golferIds };
			if (name == null)
				side.TeamId = Store.Text(evt["golfers"].AsArray().First(g => Store.Text(g["event_golfer_id"]) == id)["team_id"]);
			foreach (var round in rounds)
			{
				var pars = store.Find("courses", "course_id", Store.Text(round["course_id"]))["pars"].AsArray().Select(p => (int)p).ToArray();
				var scores = new int?[pars.Length];
				foreach (var g in golferIds)
				{
					var card = round["scores"]?[g]?.AsArray();
					for (int h = 0; h < scores.Length && card != null && h < card.Count; h++)
					{
						var s = (int?)card[h];
						if (s > 0 && (scores[h] == null || s < scores[h]))
							scores[h] = s;
					}
				}
				side.Rounds.Add((scores, pars));
			}
			return side;
		}

		/// <summary>Each round's pairings as matches: the first half of a pairing's golfers against the second half.</summary>
		static IEnumerable<Tuple<Side, Side>> Matches(Store store, JsonObject evt, List<JsonObject> rounds)
		{
			foreach (var round in rounds)
				foreach (var p in round["pairings"].AsArray())
				{
					var g = p["event_golfer_ids"].AsArray().Select(Store.Text).ToArray();
					if (g.Length < 2) continue;
					Side Half(string[] ids) => MakeSide(store, evt, new List<JsonObject> { round }, ids[0], null, ids);
					yield return Tuple.Create(Half(g.Take(g.Length / 2).ToArray()), Half(g.Skip(g.Length / 2).ToArray()));
				}
		}

		/// <summary>Holes won by the first side less holes won by the second, over the holes both have played.</summary>
		static int Up(Side a, Side b) =>
			a.Rounds[0].Scores.Select((s, h) => s == null || b.Rounds[0].Scores[h] == null ? 0 : Math.Sign(b.Rounds[0].Scores[h].Value - s.Value)).Sum();

		static string Team(JsonObject evt, Side side) =>
			(string)evt["event_teams"]?.AsArray().FirstOrDefault(t => Store.Text(t["team_id"]) == side.TeamId)?["team_name"] ?? "";

		static string Name(Store store, JsonObject evt, string eventGolferId)
		{
			var golferId = Store.Text(evt["golfers"].AsArray().FirstOrDefault(g => Store.Text(g["event_golfer_id"]) == eventGolferId)?["golfer_id"]);
			var golfer = store.Find("golfers", "golfer_id", golferId);
			return golfer == null ? "" : (string)golfer["first_name"] + " " + (string)golfer["last_name"];
		}

		static string ToPar(int n) => n == 0 ? "E" : n > 0 ? "+" + n : n.ToString();

		static double Number(string value) =>
			double.TryParse(new string((value ?? "").TakeWhile(ch => char.IsDigit(ch) || ch == '.').ToArray()), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : double.MaxValue;

		/// <summary>
		/// Rows in order of key (ties share a position, "T2"); items not started (started false) go last
		/// with no position.
		/// </summary>
		static void Ranked<T>(IEnumerable<T> items, Func<T, double> key, Func<T, bool> started, List<JsonObject> rows, List<string> ids, Action<T, JsonObject> fill)
		{
			var list = items.OrderBy(i => started(i) ? 0 : 1).ThenBy(i => started(i) ? key(i) : 0).ToList();
			for (int i = 0; i < list.Count; i++)
			{
				var item = list[i];
				var row = new JsonObject();
				if (started(item))
				{
					int pos = list.FindIndex(x => started(x) && key(x) == key(item)) + 1;
					row["Pos"] = (list.Count(x => started(x) && key(x) == key(item)) > 1 ? "T" : "") + pos;
				}
				else
					row["Pos"] = "";
				fill(item, row);
				rows.Add(row);
				ids.Add((item as Side)?.Id ?? "");
			}
		}
	}
}
