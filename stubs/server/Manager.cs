// Stand-in for the scoring web service's event-manager endpoints: opening or closing a round, the seed and eligibility overrides of a round's paired golfers, and the event log of managers' changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// A round keeps "open" (ToggleRound), "seeds" and "eligibility" (objects keyed by event golfer
	/// id; the app sends a golfer round id, Scoring.GolferRoundId); an event keeps "log" (its log
	/// items, newest first). A golfer may carry "iwr" in the event's golfers.
	/// </summary>
	public static class Manager
	{
		public static void Map(WebApplication app)
		{
			Api.Post(app, "ToggleRound", ToggleRound);
			Api.Post(app, "EventRoundOverrideSeed", c => Golfers(c, (r, id) => new JsonObject { ["seed"] = Store.Text(r["seeds"]?[id]) ?? "", ["iwr"] = Store.Text(Golfer(c, id)["iwr"]) ?? "" }));
			Api.Post(app, "EventRoundOverrideEligibility", c => Golfers(c, (r, id) => new JsonObject { ["elg"] = Store.Text(r["eligibility"]?[id]) ?? "" }));
			Api.Post(app, "EventRoundOverrideSeedUpdate", c => Update(c, "seeds", "seed", "Seed"));
			Api.Post(app, "EventRoundOverrideEligibilityUpdate", EligibilityUpdate);
			Api.Post(app, "EventLog", c => new JsonObject { ["log_items"] = Event(c, c.Text("event_id"))?["log"]?.DeepClone() ?? new JsonArray() });
		}

		static JsonObject Event(Call c, string id) => id == null ? null : c.Store.Find("events", "event_id", id);

		/// <summary>The event and round of an event round id, else nulls.</summary>
		public static (JsonObject Event, JsonObject Round) Round(Store store, string roundId) =>
			store.List("events").Select(e => e.AsObject()).SelectMany(e => e["rounds"].AsArray().Select(r => (e, r.AsObject())))
				.FirstOrDefault(p => Store.Text(p.Item2["event_round_id"]) == roundId);

		static JsonObject Golfer(Call c, string eventGolferId) =>
			Round(c.Store, c.Text("event_round_id")).Event["golfers"].AsArray().First(g => Store.Text(g["event_golfer_id"]) == eventGolferId).AsObject();

		static string Name(Call c, string eventGolferId)
		{
			var golfer = c.Store.Find("golfers", "golfer_id", Store.Text(Golfer(c, eventGolferId)["golfer_id"]));
			return $"{golfer["first_name"]} {golfer["last_name"]}";
		}

		/// <summary>Adds an item to the event's log, in the user's name.</summary>
		public static void Log(Call c, JsonObject evt, JsonObject round, string type, string text)
		{
			var log = (evt["log"] ??= new JsonArray()).AsArray();
			log.Insert(0, new JsonObject
			{
				["date"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture),
				["type"] = type,
				["user"] = $"{c.User["first_name"]} {c.User["last_name"]}",
				["email"] = c.User["email"].DeepClone(),
				["text"] = text,
				["round"] = Store.Text(round?["round_number"])
			});
		}

		static JsonNode ToggleRound(Call c)
		{
			var (evt, round) = Round(c.Store, c.Text("round_id"));
			if (round == null)
				return Api.Fail("No such round.");
			round["open"] = c.Flag("state");
			Log(c, evt, round, "Round", c.Flag("state") ? "Round opened for scoring" : "Round closed for scoring");
			return new JsonObject { ["success"] = true };
		}

		/// <summary>The round's paired golfers with their names and team, plus the keys that more adds.</summary>
		static JsonNode Golfers(Call c, Func<JsonObject, string, JsonObject> more)
		{
			var (evt, round) = Round(c.Store, c.Text("event_round_id"));
			if (round == null)
				return Api.Fail("No such round.");
			var golfers = new JsonArray();
			foreach (var id in round["pairings"].AsArray().SelectMany(p => p["event_golfer_ids"].AsArray()).Select(Store.Text))
			{
				var team = evt["event_teams"].AsArray().FirstOrDefault(t => Store.Text(t["team_id"]) == Store.Text(Golfer(c, id)["team_id"]));
				var golfer = c.Store.Find("golfers", "golfer_id", Store.Text(Golfer(c, id)["golfer_id"]));
				var json = more(round, id);
				json["golferRoundId"] = Scoring.GolferRoundId(round, id);
				json["firstName"] = Store.Text(golfer["first_name"]);
				json["lastName"] = Store.Text(golfer["last_name"]);
				json["teamId"] = Store.Text(team?["team_id"]) ?? "";
				json["teamName"] = Store.Text(team?["team_name"]) ?? "";
				golfers.Add(json);
			}
			return new JsonObject { ["golfers"] = golfers };
		}

		/// <summary>
		/// Stores the posted values (list key, value key) of the round's golfers in the round's map of
		/// that name (none: a golfer's value when unset) and logs each change; returns the changes
		/// (old and new value), or null for no such round.
		/// </summary>
		static List<(string Old, string New)> Save(Call c, string list, string key, string map, string type, string none)
		{
			var (evt, round) = Round(c.Store, c.Text("event_round_id"));
			if (round == null)
				return null;
			var values = (round[map] ??= new JsonObject()).AsObject();
			var changes = new List<(string Old, string New)>();
			foreach (var item in c.Body[list]?.AsArray() ?? new JsonArray())
			{
				var gr = c.Store.GolferRound(Store.Text(item["round_id"]));
				if (gr?.Round != round)
					continue;
				string id = gr.EventGolferId, value = Store.Text(item[key]) ?? "", old = Store.Text(values[id]) ?? none;
				if (value == old)
					continue;
				values[id] = value;
				Log(c, evt, round, type, $"{Name(c, id)}: {type.ToLowerInvariant()} {(old == "" ? "none" : old)} to {value}");
				changes.Add((old, value));
			}
			return changes;
		}

		static JsonNode Update(Call c, string list, string key, string type) =>
			Save(c, list, key, list, type, "") == null ? Api.Fail("No such round.") : new JsonObject { ["success"] = true };

		/// <summary>A bare true when markers were reassigned: a golfer's change to or from ELG changes who plays.</summary>
		static JsonNode EligibilityUpdate(Call c) =>
			Save(c, "eligibilities", "elg", "eligibility", "Eligibility", "ELG")?.Any(ch => (ch.Old == "ELG") != (ch.New == "ELG")) ?? false;
	}
}
