// Stand-in for the scoring web service's event endpoints: the league's and a school's event lists (with search and paging), an event's metadata, information and rules, the user's event golfer id and scorer requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// An event of data.json is sent with the keys Event.Parse reads (the others, such as rounds,
	/// golfers, info and rules, stay on the server); a scorer request is kept in its
	/// scorer_requests (emails).
	/// </summary>
	public static class Events
	{
		static readonly string[] EventKeys =
		{
			"event_id", "event_name", "event_image", "event_reltime", "event_type", "event_date", "event_use_handicap", "event_pace",
			"event_courses", "event_clubs", "event_teams", "event_level", "event_gender", "exchange_scorecard", "has_seeds", "hole_by_hole_attest",
			"secure_managers", "ticket_ticketed", "ticket_price", "ticket_disable_season_ticket", "ticket_disable_revenue_sharing", "ticket_free",
			"officials", "secure_scoring", "secure_scorers", "secure_golfers", "secure_scoring_type", "event_banners"
		};

		public static void Map(WebApplication app)
		{
			Api.Post(app, "ListEvents", c => List(c, e => true));
			Api.Post(app, "ListEventsSearch", c => List(c, e => Matches(c, e)));
			Api.Post(app, "ListSchoolEvents", c => List(c, e => HasTeam(c, e)));
			Api.Post(app, "ListSchoolEventsSearch", c => List(c, e => HasTeam(c, e) && Matches(c, e)));
			Api.Post(app, "EventMetaData", c => Event(c, c.Text("event_id")) is JsonObject e ? new JsonObject { ["event"] = EventJson(e) } : Api.Fail("No such event."));
			Api.Post(app, "GetEventGolferId", c => new JsonObject { ["event_golfer_id"] = Event(c, c.Text("eventId"))?["golfers"].AsArray().FirstOrDefault(g => c.User["golfer_id"] != null && Store.Text(g["golfer_id"]) == Store.Text(c.User["golfer_id"]))?["event_golfer_id"]?.DeepClone() });
			Api.Get(app, "GetEventInfo", c => Event(c, c.Arg("eventid")) is JsonObject e ? new JsonObject { ["EVENT"] = new JsonObject { ["EVENTID"] = e["event_id"].DeepClone(), ["TITLE"] = e["event_name"].DeepClone(), ["INFO"] = e["info"]?.DeepClone() ?? "", ["RULES"] = e["rules"]?.DeepClone() ?? "" } } : Api.Fail("No such event."));
			Api.Post(app, "ApprovalScorer", ApprovalScorer);
		}

		static JsonObject Event(Call c, string id) => id == null ? null : c.Store.Find("events", "event_id", id);

		static JsonObject EventJson(JsonObject e) => new JsonObject(e.Where(p => EventKeys.Contains(p.Key)).Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));

		static bool Matches(Call c, JsonObject e) => ((string)e["event_name"]).Contains(c.Text("search") ?? "", StringComparison.OrdinalIgnoreCase);

		static bool HasTeam(Call c, JsonObject e) => e["event_teams"].AsArray().Any(t => Store.Text(t["team_id"]) == c.Text("school_id"));

		/// <summary>
		/// Past events newest first, today's and upcoming soonest first; each of the three is paged
		/// on its own (offset, then range events, 50 when not sent), since the app asks for the
		/// next block of the list it shows from that list's count.
		/// </summary>
		static JsonNode List(Call c, Func<JsonObject, bool> filter)
		{
			int offset = int.Parse(c.Text("offset") ?? "0"), range = int.Parse(c.Text("range") ?? "50");
			var events = c.Store.List("events").Select(e => e.AsObject()).Where(filter)
				.GroupBy(e => (int)e["event_reltime"])
				.SelectMany(g => (g.Key < 0 ? g.OrderByDescending(e => (int)e["day_offset"]) : g.OrderBy(e => (int)e["day_offset"])).Skip(offset).Take(range));
			return new JsonObject { ["events"] = new JsonArray(events.Select(EventJson).ToArray()) };
		}

		static JsonNode ApprovalScorer(Call c)
		{
			var e = Event(c, c.Text("eventId"));
			if (e == null)
				return Api.Fail("No such event.");
			var requests = (e["scorer_requests"] ??= new JsonArray()).AsArray();
			if (!requests.Any(r => string.Equals((string)r, c.Text("email"), StringComparison.OrdinalIgnoreCase)))
				requests.Add(c.Text("email"));
			return new JsonObject { ["success"] = true };
		}
	}
}
