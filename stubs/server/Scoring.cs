// Stand-in for the scoring web service's live scoring: rounds, pairings and pace, a pairing's scoring, score/putt/fairway updates, official rulings and hole-by-hole attests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// What is stored, in data.json's objects (all per round, by event golfer id as text; hole h at index h - 1):
	/// - round "scores": {egid: [18 ints]}, 0 = no score (Store.Score reads it); "putts": {egid: [18]}, -1 = none;
	///   "fairways": {egid: [18]}, 1 = hit; "hole_attests": {egid: [{hole, score, marker_user, marked_at,
	///   attested_at}]} (a score that another golfer of the event enters on a hole-by-hole-attest event marks
	///   the hole; the golfer attests it or, rejecting it, removes the mark); "rulings": [{hole, email}];
	///   "round_attests": {egid: {is_attested, attested_by, attested_at}} (a signed card: sent as the golfer's
	///   ATTEST, and closes the golfer's scoring); "scored_by": {egid: [18]}, who entered the hole's score (users
	///   index + 1, sent as SCOREDBY's SCORERID), 0 = none.
	/// - pairing "attest": [18 × "1"/"0"], a hole locked for the pairing (refuses scores without manager
	///   override); "hole_seconds": [18 ints], time taken on each hole (0 = not timed), set on a hole's first
	///   score from the time since the pairing's previous score post ("last_post", unix seconds).
	/// An event golfer round (the app's EventRoundID of a golfer) is the round's event_round_id followed by
	/// the event golfer id, e.g. "8102" + "61001" = "810261001" (Store.GolferRound finds it).
	/// </summary>
	public static class Scoring
	{
		public static void Map(WebApplication app)
		{
			Api.Get(app, "GetEventRounds", c => new JsonObject { ["EVENTROUND"] = new JsonArray((Event(c.Store, c.Arg("eventid"))?["rounds"].AsArray() ?? new JsonArray()).Select(r => (JsonNode)RoundJson(r.AsObject())).ToArray()) });
			Api.Get(app, "GetEventRoundPairings", Pairings);
			Api.Get(app, "EventPairingPaceScorecard", PaceScorecard);
			Api.Post(app, "EventTeams", c => Event(c.Store, c.Text("event_id"))?["fourball_teams"]?.DeepClone() ?? new JsonArray());
			Api.Get(app, "GetEventGolferRoundScoring", GolferRoundScoring);
			Api.Get(app, "UpdateEventRoundScore", UpdateScore);
			Api.Get(app, "UpdateEventRoundPutt", c => Update(c, "putts", "PUTTS", -1));
			Api.Get(app, "UpdateEventRoundFairway", c => Update(c, "fairway", "FAIRWAY", 0));
			Api.Post(app, "OfficialRuling", OfficialRuling);
			Api.Get(app, "HoleAttestQuickCheck", c => new JsonObject { ["HOLEATTEST"] = HoleAttests(c.Store.GolferRound(c.Arg("round_id"))) });
			Api.Post(app, "HoleAttest", HoleAttest);
		}

		#region Store

		public class GolferRoundRef
		{
			public JsonObject Event, Round, Pairing;
			public string EventGolferId;
		}

		public static string GolferRoundId(JsonObject round, string eventGolferId) => Store.Text(round["event_round_id"]) + eventGolferId;

		/// <summary>The event golfer round with this id (see above), else null.</summary>
		public static GolferRoundRef GolferRound(this Store store, string id) =>
			(from e in store.List("events") from r in e["rounds"].AsArray() from p in r["pairings"].AsArray() from g in p["event_golfer_ids"].AsArray()
			 where GolferRoundId(r.AsObject(), Store.Text(g)) == id
			 select new GolferRoundRef { Event = e.AsObject(), Round = r.AsObject(), Pairing = p.AsObject(), EventGolferId = Store.Text(g) }).FirstOrDefault();

		/// <summary>The stored score of an event golfer round on a hole (1 to 18), 0 when none.</summary>
		public static int Score(this Store store, string eventGolferRoundId, int hole)
		{
			var gr = store.GolferRound(eventGolferRoundId);
			return gr == null ? 0 : (int)Card(gr.Round, "scores", gr.EventGolferId, 0)[hole - 1];
		}

		/// <summary>A golfer's 18 values of round[key], made (filled with empty) when missing.</summary>
		static JsonArray Card(JsonObject round, string key, string egid, int empty)
		{
			var cards = (round[key] ??= new JsonObject()).AsObject();
			return (cards[egid] ??= new JsonArray(Enumerable.Repeat(0, 18).Select(_ => (JsonNode)empty).ToArray())).AsArray();
		}

		static JsonArray Values(JsonObject round, string key, string egid, int empty) => new JsonArray(Card(round, key, egid, empty).Select(v => (JsonNode)Store.Text(v)).ToArray());

		static JsonObject Event(Store store, string id) => id == null ? null : store.Find("events", "event_id", id);

		static (JsonObject Event, JsonObject Round, JsonObject Pairing) Pairing(Store store, string id) =>
			(from e in store.List("events") from r in e["rounds"].AsArray() from p in r["pairings"].AsArray()
			 where Store.Text(p["pairing_id"]) == id select (e.AsObject(), r.AsObject(), p.AsObject())).FirstOrDefault();

		static JsonObject Course(Store store, JsonObject round) => store.Find("courses", "course_id", Store.Text(round["course_id"]));

		static string[] GolferIds(JsonObject pairing) => pairing["event_golfer_ids"].AsArray().Select(Store.Text).ToArray();

		static string Name(Store store, JsonObject evt, string egid)
		{
			var golfer = store.Find("golfers", "golfer_id", Store.Text(evt["golfers"].AsArray().First(g => Store.Text(g["event_golfer_id"]) == egid)["golfer_id"]));
			return golfer["first_name"] + " " + golfer["last_name"];
		}

		static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

		#endregion

		#region Rounds, pairings and pace

		static JsonObject RoundJson(JsonObject r) => new JsonObject
		{
			["EVENTROUNDID"] = Store.Text(r["event_round_id"]), ["ROUNDNUMBER"] = Store.Text(r["round_number"]), ["DATE"] = Store.Text(r["date"]),
			["ISOPEN"] = (bool)r["open"] ? "1" : "0", ["QR"] = Store.Text(r["qr"]) ?? "", ["RFORMAT"] = Store.Text(r["rformat"]), ["MAXSCORE"] = Store.Text(r["max_score"]) ?? ""
		};

		static JsonNode Pairings(Call c)
		{
			var found = (from e in c.Store.List("events") from r in e["rounds"].AsArray() where Store.Text(r["event_round_id"]) == c.Arg("eventroundid") select (e.AsObject(), r.AsObject())).FirstOrDefault();
			var pairings = found.Item2?["pairings"].AsArray().Select(p => p.AsObject()) ?? Enumerable.Empty<JsonObject>();
			return new JsonObject
			{
				["PAIRING"] = new JsonArray(pairings.Select(p => (JsonNode)new JsonObject
				{
					["PAIRINGID"] = Store.Text(p["pairing_id"]), ["TIME"] = Store.Text(p["time"]), ["HOLE"] = Store.Text(p["hole"]),
					["OUTOFPOSITION"] = Behind(c.Store, found.Item2, p) > 0 ? 1 : 0, ["THRU"] = Thru(found.Item2, p), ["AVERAGESECONDS"] = Average(p),
					["GOLFERS"] = new JsonObject { ["GOLFER"] = new JsonArray(GolferIds(p).Select(g => (JsonNode)new JsonObject { ["NAME"] = Name(c.Store, found.Item1, g) }).ToArray()) }
				}).ToArray())
			};
		}

		/// <summary>Holes in play order: from the pairing's starting hole round to the one before it.</summary>
		static IEnumerable<int> PlayOrder(JsonObject pairing)
		{
			int.TryParse(new string(Store.Text(pairing["hole"]).Where(char.IsDigit).ToArray()), out int start);
			return Enumerable.Range(0, 18).Select(i => (Math.Max(start, 1) - 1 + i) % 18 + 1);
		}

		/// <summary>Holes played in order by every golfer of the pairing: "" none, "F" all 18.</summary>
		static string Thru(JsonObject round, JsonObject pairing)
		{
			int n = PlayOrder(pairing).TakeWhile(h => GolferIds(pairing).All(g => (int)Card(round, "scores", g, 0)[h - 1] > 0)).Count();
			return n == 0 ? "" : n == 18 ? "F" : n.ToString();
		}

		static JsonArray HoleSeconds(JsonObject pairing) => (pairing["hole_seconds"] ??= new JsonArray(Enumerable.Repeat(0, 18).Select(_ => (JsonNode)0).ToArray())).AsArray();

		static int Average(JsonObject pairing)
		{
			var timed = HoleSeconds(pairing).Select(s => (int)s).Where(s => s > 0).ToList();
			return timed.Count == 0 ? 0 : (int)timed.Average();
		}

		/// <summary>Seconds behind par pace (210 s a stroke of par) over the timed holes, up to hole upTo in play order.</summary>
		static int Behind(Store store, JsonObject round, JsonObject pairing, int upTo = 0)
		{
			var pars = Course(store, round)["pars"].AsArray();
			var seconds = HoleSeconds(pairing);
			var holes = upTo == 0 ? PlayOrder(pairing) : PlayOrder(pairing).TakeWhile(h => h != upTo).Append(upTo);
			return holes.Where(h => (int)seconds[h - 1] > 0).Sum(h => (int)seconds[h - 1] - 210 * (int)pars[h - 1]);
		}

		static string Clock(int seconds) => TimeSpan.FromSeconds(Math.Max(0, seconds)).ToString(seconds >= 3600 ? @"h\:mm\:ss" : @"mm\:ss");

		static JsonNode PaceScorecard(Call c)
		{
			var (evt, round, pairing) = Pairing(c.Store, c.Arg("pairing_id"));
			if (pairing == null)
				return Api.Fail("No such pairing.");
			var course = Course(c.Store, round);
			var seconds = HoleSeconds(pairing);
			return new JsonObject
			{
				["EVENT"] = new JsonObject { ["NAME"] = Store.Text(evt["event_name"]), ["DATE"] = Store.Text(round["date"]), ["CLUB"] = Store.Text(course["club_name"]), ["COURSE"] = Store.Text(course["course_name"]) },
				["PAIRING"] = new JsonObject { ["PAIRINGID"] = int.Parse(Store.Text(pairing["pairing_id"])) },
				["PAIRINGTITLE"] = $"{pairing["time"]} on Hole {pairing["hole"]}",
				["PAIRINGGOLFERS"] = string.Join(", ", GolferIds(pairing).Select(g => Name(c.Store, evt, g))),
				["ROUNDINFO"] = "Round " + Store.Text(round["round_number"]),
				["TEEINFO"] = Store.Text(course["tee"]) + " tees",
				["TEE"] = new JsonObject { ["HOLES"] = new JsonObject { ["HOLE"] = new JsonArray(Enumerable.Range(1, 18).Select(h => (JsonNode)new JsonObject
				{
					["HOLE"] = h, ["PAR"] = Store.Text(course["pars"][h - 1]), ["YARDS"] = Store.Text(course["yards"][h - 1]), ["TIME"] = (int)seconds[h - 1] > 0 ? Clock((int)seconds[h - 1]) : ""
				}).ToArray()) } }
			};
		}

		#endregion

		#region Scoring

		static JsonNode GolferRoundScoring(Call c)
		{
			var (evt, round, pairing) = Pairing(c.Store, c.Arg("pairingid"));
			if (pairing == null)
				return Api.Fail("No such pairing.");
			var course = Course(c.Store, round);
			var ids = GolferIds(pairing);
			var teams = evt["fourball_teams"]?.AsArray() ?? new JsonArray();
			var golfers = ids.Select(g =>
			{
				var gr = new GolferRoundRef { Event = evt, Round = round, Pairing = pairing, EventGolferId = g };
				var scores = Card(round, "scores", g, 0);
				var putts = Card(round, "putts", g, -1);
				var signed = round["round_attests"]?[g];
				var golfer = new JsonObject
				{
					["EVENTGOLFERID"] = g, ["EVENTROUNDID"] = GolferRoundId(round, g), ["NAME"] = Name(c.Store, evt, g),
					["ISOPEN"] = (bool)round["open"] && !((bool?)signed?["is_attested"] ?? false) ? "1" : "0",
					["SCORES"] = Values(round, "scores", g, 0), ["PUTTS"] = Values(round, "putts", g, -1), ["FAIRWAYS"] = Values(round, "fairways", g, 0),
					["GIRS"] = new JsonArray(Enumerable.Range(0, 18).Select(i => (JsonNode)((int)scores[i] > 0 && (int)putts[i] >= 0 && (int)scores[i] - (int)putts[i] <= (int)course["pars"][i] - 2 ? "1" : "0")).ToArray()),
					["SCOREDBY"] = new JsonArray(Card(round, "scored_by", g, 0).Select(s => (JsonNode)new JsonObject { ["SCORERID"] = (int)s, ["NAME"] = c.Store.List("users").ElementAtOrDefault((int)s - 1) is JsonNode u ? u["first_name"] + " " + u["last_name"] : "" }).ToArray())
				};
				var team = teams.FirstOrDefault(t => t["event_golfer_ids"].AsArray().Any(id => Store.Text(id) == g));
				if (team != null)
					golfer["FOURBALLTEAMID"] = Store.Text(team["event_team_id"]);
				Scorecards.Handicap(evt, g, golfer);
				if (signed != null)
					golfer["ATTEST"] = signed.DeepClone();
				if ((bool?)evt["hole_by_hole_attest"] ?? false)
					golfer["HOLEATTEST"] = HoleAttests(gr);
				if ((bool?)evt["event_pace"] ?? false)
				{
					var seconds = HoleSeconds(pairing);
					golfer["PACE"] = Scorecards.Pace(pairing);
					if (seconds.Any(s => (int)s > 0))
						golfer["ROUNDPACE"] = new JsonObject { ["HOLEPARPACE"] = new JsonArray(PlayOrder(pairing).Where(h => (int)seconds[h - 1] > 0)
							.Select(h => (JsonNode)new JsonObject { ["HOLE"] = h, ["TIMEBEHIND"] = Clock(Behind(c.Store, round, pairing, h)) }).ToArray()) };
				}
				return (JsonNode)golfer;
			}).ToArray();
			var attest = pairing["attest"]?.AsArray();
			return new JsonObject
			{
				["FORMAT"] = Store.Text(round["format"]), ["RFORMAT"] = Store.Text(round["rformat"]),
				["CURRENTHOLE"] = PlayOrder(pairing).First().ToString(),
				["HOLES"] = new JsonObject { ["HOLE"] = new JsonArray(Enumerable.Range(0, 18).Select(i => (JsonNode)new JsonObject
				{
					["PAR"] = Store.Text(course["pars"][i]), ["YARDS"] = Store.Text(course["yards"][i]), ["HANDICAP"] = Store.Text(course["handicaps"][i])
				}).ToArray()) },
				["GOLFERS"] = new JsonObject { ["GOLFER"] = new JsonArray(golfers) },
				["ATTEST"] = new JsonArray(Enumerable.Range(0, 18).Select(i => (JsonNode)(attest != null && Store.Text(attest[i]) == "1" ? "1" : "0")).ToArray()),
				["CONTESTS"] = Scorecards.Contests(c.Store, evt, round)
			};
		}

		static JsonArray AttestList(GolferRoundRef gr) => ((gr.Round["hole_attests"] ??= new JsonObject()).AsObject()[gr.EventGolferId] ??= new JsonArray()).AsArray();

		static JsonArray HoleAttests(GolferRoundRef gr) => gr == null ? new JsonArray() : new JsonArray(Enumerable.Range(1, 18).Select(h => (h, a: AttestList(gr).FirstOrDefault(m => (int)m["hole"] == h))).Select(x => (JsonNode)new JsonObject
		{
			["HOLE"] = x.h, ["MARKEDAT"] = Store.Text(x.a?["marked_at"]), ["ATTESTEDAT"] = Store.Text(x.a?["attested_at"]), ["MARKERUSER"] = Store.Text(x.a?["marker_user"]), ["SCORE"] = Store.Text(x.a?["score"])
		}).ToArray());

		/// <summary>
		/// Why a change to this golfer's hole is refused (null: allowed): a closed round or signed card,
		/// and, without the manager override, a hole locked for the pairing or attested by the golfer.
		/// </summary>
		static string Refusal(Call c, GolferRoundRef gr, int hole)
		{
			if (!(bool)gr.Round["open"] || ((bool?)gr.Round["round_attests"]?[gr.EventGolferId]?["is_attested"] ?? false))
				return "Scoring has been closed for this user.";
			if (c.Arg("isManagerOverride") == "true")
				return null;
			if (Store.Text(gr.Pairing["attest"]?[hole - 1]) == "1")
				return "Scores Attested";
			if (AttestList(gr).Any(a => (int)a["hole"] == hole && a["attested_at"] != null))
				return "Hole Attested";
			return null;
		}

		/// <summary>
		/// Stores the score (-1 clears it; above the round's max score or 20 is refused) and answers the
		/// stored one with the pairing's pace: out of position when behind par pace, alerting on events
		/// with pace of play.
		/// </summary>
		static JsonNode UpdateScore(Call c)
		{
			var gr = c.Store.GolferRound(c.Arg("roundid"));
			if (gr == null || !int.TryParse(c.Arg("hole"), out int hole) || hole < 1 || hole > 18 || !int.TryParse(c.Arg("score"), out int score))
				return Api.Fail("No such hole.");
			var scores = Card(gr.Round, "scores", gr.EventGolferId, 0);
			int max = int.TryParse(Store.Text(gr.Round["max_score"]), out int m) && m > 0 ? m : 20;
			if (Refusal(c, gr, hole) == null && score >= -1 && score != 0 && score <= max)
			{
				var ids = GolferIds(gr.Pairing);
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				if (score > 0 && ids.All(g => (int)Card(gr.Round, "scores", g, 0)[hole - 1] == 0) && gr.Pairing["last_post"] != null)
					HoleSeconds(gr.Pairing)[hole - 1] = (int)Math.Max(1, now - (long)gr.Pairing["last_post"]);
				gr.Pairing["last_post"] = now;
				if (c.Arg("isManagerOverride") == "true") Manager.Log(c, gr.Event, gr.Round, "Score", $"{Name(c.Store, gr.Event, gr.EventGolferId)}: hole {hole} score {scores[hole - 1]} to {Math.Max(score, 0)}");
				scores[hole - 1] = Math.Max(score, 0);
				Card(gr.Round, "scored_by", gr.EventGolferId, 0)[hole - 1] = score > 0 ? c.Store.List("users").IndexOf(c.User) + 1 : 0;

				var marker = c.Arg("eventGolferId");
				if (((bool?)gr.Event["hole_by_hole_attest"] ?? false) && marker != null && marker != gr.EventGolferId)
				{
					var attests = AttestList(gr);
					attests.Where(a => (int)a["hole"] == hole).ToList().ForEach(a => attests.Remove(a));
					if (score > 0)
						attests.Add(new JsonObject { ["hole"] = hole, ["score"] = score, ["marker_user"] = c.User["first_name"] + " " + c.User["last_name"], ["marked_at"] = Now, ["attested_at"] = null });
				}
			}
			int behind = Behind(c.Store, gr.Round, gr.Pairing);
			return new JsonObject
			{
				["ROUND"] = new JsonObject
				{
					["EVENTROUNDID"] = c.Arg("roundid"), ["HOLE"] = hole.ToString(), ["SCORE"] = Store.Text(scores[hole - 1]),
					["OUTOFPOSITION"] = behind > 0 ? 1 : 0, ["SHOULDALERT"] = behind > 0 && ((bool?)gr.Event["event_pace"] ?? false) ? 1 : 0, ["TIMEBEHIND"] = Clock(behind)
				}
			};
		}

		/// <summary>Putts (query "putts", -1 clears) or a fairway (query "fairway", 1 hit / 0): stored unless refused, and the stored value answered.</summary>
		static JsonNode Update(Call c, string arg, string key, int empty)
		{
			var gr = c.Store.GolferRound(c.Arg("roundid"));
			if (gr == null || !int.TryParse(c.Arg("hole"), out int hole) || hole < 1 || hole > 18 || !int.TryParse(c.Arg(arg), out int value))
				return Api.Fail("No such hole.");
			var card = Card(gr.Round, arg == "putts" ? "putts" : "fairways", gr.EventGolferId, empty);
			if (Refusal(c, gr, hole) == null && value >= empty && value <= (arg == "putts" ? 20 : 1))
				card[hole - 1] = value;
			return new JsonObject { ["ROUND"] = new JsonObject { ["EVENTROUNDID"] = c.Arg("roundid"), ["HOLE"] = hole.ToString(), [key] = Store.Text(card[hole - 1]) } };
		}

		#endregion

		#region Rulings and hole attests

		/// <summary>Kept in the round's "rulings"; the message to the event's officials and managers is printed.</summary>
		static JsonNode OfficialRuling(Call c)
		{
			var evt = Event(c.Store, c.Text("event_id"));
			var round = evt?["rounds"].AsArray().FirstOrDefault(r => Store.Text(r["event_round_id"]) == c.Text("event_round_id"))?.AsObject();
			if (round == null || !int.TryParse(c.Text("hole"), out int hole))
				return Api.Fail("No such round.");
			((round["rulings"] ??= new JsonArray()).AsArray()).Add(new JsonObject { ["hole"] = hole, ["email"] = Store.Text(c.User["email"]) });
			var to = (evt["officials"]?.AsArray().Select(Store.Text) ?? Enumerable.Empty<string>()).Concat(evt["secure_managers"]?.AsObject().Select(p => Store.Text(p.Value)) ?? Enumerable.Empty<string>()).Distinct();
			ServerApp.Print($"Official ruling requested by {c.User["first_name"]} {c.User["last_name"]} on hole {hole} of {evt["event_name"]}, round {round["round_number"]}: sent to {string.Join(", ", to)}");
			return new JsonObject { ["success"] = true };
		}

		/// <summary>The golfer attests the marked hole (attest true), or rejects it (false), which removes the mark.</summary>
		static JsonNode HoleAttest(Call c)
		{
			var gr = c.Store.GolferRound(c.Text("roundId"));
			if (gr == null || !int.TryParse(c.Text("hole"), out int hole))
				return Api.Fail("No such round.");
			var attests = AttestList(gr);
			var mark = attests.FirstOrDefault(a => (int)a["hole"] == hole);
			if (mark != null && c.Flag("attest"))
				mark["attested_at"] = Now;
			else if (mark != null)
				attests.Remove(mark);
			return new JsonObject { ["success"] = true };
		}

		#endregion
	}
}
