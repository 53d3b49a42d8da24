// Stand-in for the scoring web service's scorecards: a golfer's rounds, signing a card, a four-ball team's scorecards, locking a pairing's holes and hole-contest entries.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// Uses what Scoring.cs stores (round "scores", "round_attests", pairing "attest" and "hole_seconds").
	/// A round's hole contests are its "contests": [{id, title, subtitle, hole, measurement, sort ("ASC"
	/// or "DESC"), entries: [{event_golfer_id, value, time}]}], sent in the pairing's scoring as CONTESTS.
	/// </summary>
	public static class Scorecards
	{
		public static void Map(WebApplication app)
		{
			Api.Get(app, "GetEventGolferRounds", GolferRounds);
			Api.Post(app, "EventGolferRoundAttest", Sign);
			Api.Get(app, "EventTeamScoring", TeamScoring);
			Api.Post(app, "Attest", Attest);
			Api.Post(app, "AddContestEntry", AddContestEntry);
		}

		static JsonObject Course(Store store, JsonObject round) => store.Find("courses", "course_id", Store.Text(round["course_id"]));

		static JsonObject EventOfGolfer(Store store, string egid) =>
			store.List("events").Select(e => e.AsObject()).FirstOrDefault(e => e["golfers"].AsArray().Any(g => Store.Text(g["event_golfer_id"]) == egid));

		static string Name(Store store, JsonObject evt, string egid)
		{
			var golfer = store.Find("golfers", "golfer_id", Store.Text(evt["golfers"].AsArray().First(g => Store.Text(g["event_golfer_id"]) == egid)["golfer_id"]));
			return golfer["first_name"] + " " + golfer["last_name"];
		}

		/// <summary>Each round of the golfer's event in which a pairing holds the golfer.</summary>
		static JsonNode GolferRounds(Call c)
		{
			var egid = c.Arg("eventgolferid");
			var evt = egid == null ? null : EventOfGolfer(c.Store, egid);
			if (evt == null)
				return new JsonObject { ["ROUND"] = new JsonArray() };
			var rounds = from r in evt["rounds"].AsArray().Select(r => r.AsObject())
						 let p = r["pairings"].AsArray().FirstOrDefault(p => p["event_golfer_ids"].AsArray().Any(g => Store.Text(g) == egid))
						 where p != null
						 let course = Course(c.Store, r)
						 select (JsonNode)new JsonObject
						 {
							 ["EVENTROUNDID"] = Scoring.GolferRoundId(r, egid), ["PAIRINGID"] = Store.Text(p["pairing_id"]), ["ROUNDNUMBER"] = Store.Text(r["round_number"]),
							 ["DATE"] = Store.Text(r["date"]), ["TIME"] = Store.Text(p["time"]), ["CLUB"] = Store.Text(course["club_name"]), ["COURSE"] = Store.Text(course["course_name"]),
							 ["TEEINFO"] = $"{course["tee"]} {course["rating"]}/{course["slope"]}", ["HOLE"] = Store.Text(p["hole"]), ["NUMBERHOLES"] = 18
						 };
			return new JsonObject { ["ROUND"] = new JsonArray(rounds.ToArray()) };
		}

		/// <summary>Signs the golfer's card (kept in the round's round_attests, which closes the golfer's scoring) and answers the attest.</summary>
		static JsonNode Sign(Call c)
		{
			var gr = c.Store.GolferRound(c.Text("event_golfer_round_id"));
			if (gr == null)
				return Api.Fail("No such round.");
			var attests = (gr.Round["round_attests"] ??= new JsonObject()).AsObject();
			attests[gr.EventGolferId] ??= new JsonObject { ["is_attested"] = true, ["attested_by"] = c.User["first_name"] + " " + c.User["last_name"], ["attested_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
			return attests[gr.EventGolferId].DeepClone();
		}

		/// <summary>A four-ball team's card for each round it plays: on each hole its golfers' best score (0: none yet).</summary>
		static JsonNode TeamScoring(Call c)
		{
			var found = (from e in c.Store.List("events") from t in e["fourball_teams"]?.AsArray() ?? new JsonArray()
						 where Store.Text(t["event_team_id"]) == c.Arg("team_id") select (e.AsObject(), t.AsObject())).FirstOrDefault();
			if (found.Item2 == null)
				return Api.Fail("No such team.");
			var (evt, team) = found;
			var ids = team["event_golfer_ids"].AsArray().Select(Store.Text).ToList();
			var rounds = from r in evt["rounds"].AsArray().Select(r => r.AsObject())
						 let p = r["pairings"].AsArray().FirstOrDefault(p => p["event_golfer_ids"].AsArray().Any(g => ids.Contains(Store.Text(g))))
						 where p != null
						 let course = Course(c.Store, r)
						 select (JsonNode)new JsonObject
						 {
							 ["EVENTROUNDID"] = int.Parse(Store.Text(r["event_round_id"])),
							 ["EVENT"] = new JsonObject { ["NAME"] = Store.Text(evt["event_name"]), ["CLUB"] = Store.Text(course["club_name"]), ["COURSE"] = Store.Text(course["course_name"]), ["ROUNDDATE"] = Store.Text(r["date"]), ["TEEDATE"] = Store.Text(p["time"]) },
							 ["TEAM"] = new JsonObject { ["TEAMID"] = (int)team["event_team_id"], ["NAME"] = Store.Text(team["name"]), ["ROUND"] = int.Parse(Store.Text(r["round_number"])), ["TEAMIMAGE"] = "" },
							 ["RATING"] = new JsonObject { ["FULL"] = $"{course["rating"]}/{course["slope"]}", ["FRONT"] = "", ["BACK"] = "" },
							 ["HOLES"] = new JsonObject { ["HOLE"] = new JsonArray(Enumerable.Range(1, 18).Select(h => (JsonNode)new JsonObject
							 {
								 ["HOLEID"] = h, ["PAR"] = Store.Text(course["pars"][h - 1]), ["YARDS"] = Store.Text(course["yards"][h - 1]),
								 ["SCORE"] = ids.Select(g => c.Store.Score(Scoring.GolferRoundId(r, g), h)).Where(s => s > 0).DefaultIfEmpty(0).Min().ToString()
							 }).ToArray()) }
						 };
			return new JsonObject { ["ROUND"] = new JsonArray(rounds.ToArray()) };
		}

		/// <summary>Locks ("attest") or unlocks ("none") a hole for the pairing.</summary>
		static JsonNode Attest(Call c)
		{
			var pairing = (from e in c.Store.List("events") from r in e["rounds"].AsArray() from p in r["pairings"].AsArray()
						   where Store.Text(p["pairing_id"]) == c.Text("pairing_id") select p.AsObject()).FirstOrDefault();
			if (pairing == null || !int.TryParse(c.Text("hole"), out int hole) || hole < 1 || hole > 18)
				return Api.Fail("No such hole.");
			var attest = (pairing["attest"] ??= new JsonArray(Enumerable.Repeat(0, 18).Select(_ => (JsonNode)"0").ToArray())).AsArray();
			attest[hole - 1] = c.Text("value") == "attest" ? "1" : "0";
			return new JsonObject { ["success"] = true };
		}

		/// <summary>Adds the golfer's entry to the contest, or replaces it; an empty value is refused.</summary>
		static JsonNode AddContestEntry(Call c)
		{
			var found = (from e in c.Store.List("events") from r in e["rounds"].AsArray() from k in r["contests"]?.AsArray() ?? new JsonArray()
						 where Store.Text(k["id"]) == c.Text("contestId") select (e.AsObject(), k.AsObject())).FirstOrDefault();
			var egid = c.Text("eventGolferId");
			if (found.Item2 == null || !found.Item1["golfers"].AsArray().Any(g => Store.Text(g["event_golfer_id"]) == egid))
				return Api.Fail("No such contest or golfer.");
			if (string.IsNullOrWhiteSpace(c.Text("value")))
				return Api.Fail("Please enter a measurement.");
			var entries = (found.Item2["entries"] ??= new JsonArray()).AsArray();
			entries.Where(x => Store.Text(x["event_golfer_id"]) == egid).ToList().ForEach(x => entries.Remove(x));
			entries.Add(new JsonObject { ["event_golfer_id"] = int.Parse(egid), ["value"] = c.Text("value"), ["time"] = DateTime.Now.ToString("h:mm tt") });
			return new JsonObject { ["success"] = true, ["message"] = "" };
		}

		/// <summary>The round's contests as the pairing's scoring sends them (CONTESTS).</summary>
		public static JsonObject Contests(Store store, JsonObject evt, JsonObject round)
		{
			var contests = round["contests"]?.AsArray();
			if (contests == null || contests.Count == 0)
				return new JsonObject();
			return new JsonObject { ["CONTEST"] = new JsonArray(contests.Select(k => (JsonNode)new JsonObject
			{
				["ID"] = (int)k["id"], ["TITLE"] = Store.Text(k["title"]) ?? "none", ["SUBTITLE"] = Store.Text(k["subtitle"]) ?? "none",
				["ROUNDID"] = int.Parse(Store.Text(round["event_round_id"])), ["COURSEID"] = (int)round["course_id"], ["HOLEID"] = (int)k["hole"],
				["MEASUREMENT"] = Store.Text(k["measurement"]), ["SORTASCENDING"] = Store.Text(k["sort"]),
				["ENTRIES"] = k["entries"]?.AsArray().Count > 0 ? new JsonObject { ["ENTRY"] = new JsonArray(k["entries"].AsArray().Select(x => (JsonNode)new JsonObject
				{
					["EVENTGOLFERID"] = (int)x["event_golfer_id"], ["NAME"] = Name(store, evt, Store.Text(x["event_golfer_id"])),
					["TEAM"] = Store.Text(evt["event_teams"].AsArray().FirstOrDefault(t => Store.Text(t["team_id"]) == Store.Text(evt["golfers"].AsArray().First(g => Store.Text(g["event_golfer_id"]) == Store.Text(x["event_golfer_id"]))["team_id"]))?["team_name"]) ?? "none",
					["TIME"] = Store.Text(x["time"]), ["VALUE"] = Store.Text(x["value"]), ["IMAGE"] = "none"
				}).ToArray()) } : new JsonObject()
			}).ToArray()) };
		}

		/// <summary>A golfer's INDEX and COURSEHANDICAP in the pairing's scoring, from the event golfer's "index" and "course_handicap" when it has them.</summary>
		public static void Handicap(JsonObject evt, string egid, JsonObject golfer)
		{
			var entry = evt["golfers"].AsArray().First(g => Store.Text(g["event_golfer_id"]) == egid);
			if (entry["course_handicap"] == null)
				return;
			golfer["INDEX"] = Store.Text(entry["index"]);
			golfer["COURSEHANDICAP"] = Store.Text(entry["course_handicap"]);
		}

		/// <summary>
		/// A golfer's PACE in the pairing's scoring: TIME 0 (the round's start) and, at each timed hole, the
		/// seconds from the start to its end (the pairing's hole_seconds summed in play order; 0 when not timed).
		/// </summary>
		public static JsonObject Pace(JsonObject pairing)
		{
			int.TryParse(new string((Store.Text(pairing["hole"]) ?? "").Where(char.IsDigit).ToArray()), out int start);
			var seconds = pairing["hole_seconds"]?.AsArray();
			var paces = new int[18];
			int clock = 0;
			foreach (var h in Enumerable.Range(0, 18).Select(i => (Math.Max(start, 1) - 1 + i) % 18))
			{
				int s = seconds == null ? 0 : (int)seconds[h];
				clock += s;
				paces[h] = s > 0 ? clock : 0;
			}
			return new JsonObject { ["TIME"] = 0, ["PACES"] = new JsonArray(paces.Select(p => (JsonNode)p).ToArray()) };
		}
	}
}
