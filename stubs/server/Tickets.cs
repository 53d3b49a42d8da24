// Stand-in for the scoring web service's ticket endpoints and for the payment service's card tokenization (WePay's v2/credit_card/create); the payment itself is declined unless a test sets Pays.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CYDEVEX.Server
{
	/// <summary>
	/// data.json "packages": package_type 10 are the server-defined packages (TicketPackageList),
	/// the others the league's fixed ones (TicketList). A TicketRequest is kept in the store's
	/// "ticket_requests", a tokenized card in "cards"; a paid purchase adds the ticket to the user's
	/// "tickets" (which ListUserTickets answers) and makes its golfer the one the user follows.
	/// </summary>
	public static class Tickets
	{
		/// <summary>Whether the payment stand-in pays. Only a test sets it (and sets it back); otherwise every purchase is declined.</summary>
		public static bool Pays { get; set; }

		public static void Map(WebApplication app)
		{
			Api.Post(app, "TicketList", c => new JsonObject { ["packages"] = Packages(c, false) });
			Api.Post(app, "TicketPackageList", c => new JsonObject { ["packages"] = Packages(c, true) });
			Api.Post(app, "SeasonYearsList", c => new JsonObject { ["seasons"] = new JsonArray(c.Store.List("season_years").Where(s => Store.Text(s["league_type_id"]) == c.Text("leagueTypeId")).Select(s => s.DeepClone()).ToArray()) }, token: false);
			Api.Post(app, "FollowingGolfer", FollowingGolfer);
			Api.Post(app, "ListAllSchoolsForEvent2", c => new JsonObject { ["schools"] = new JsonArray(c.Store.List("schools").Where(s => c.Store.Find("events", "event_id", c.Text("event_id"))?["event_teams"].AsArray().Any(t => Store.Text(t["team_id"]) == Store.Text(s["school_id"])) == true).Select(s => s.DeepClone()).ToArray()) });
			Api.Post(app, "ListAllGolfersForSchool2", ListAllGolfersForSchool2);
			Api.Post(app, "TicketRequest", TicketRequest);
			Api.Post(app, "TicketPurchase", TicketPurchase);
			app.MapPost("/v2/credit_card/create", CreateCard);
		}

		/// <summary>For an event, the single event ticket (package 1) costs the event's ticket_price.</summary>
		static JsonArray Packages(Call c, bool extended)
		{
			var evt = c.Text("event_id") == null ? null : c.Store.Find("events", "event_id", c.Text("event_id"));
			var packages = c.Store.List("packages").Where(p => ((int)p["package_type"] == 10) == extended).Select(p => p.DeepClone()).ToList();
			foreach (var p in packages.Where(p => (int)p["package_id"] == 1 && evt?["ticket_price"] != null))
				p["package_price"] = evt["ticket_price"].DeepClone();
			return new JsonArray(packages.ToArray());
		}

		static JsonNode FollowingGolfer(Call c)
		{
			var golfer = c.Store.Find("golfers", "golfer_id", Store.Text(c.User["following_golfer_id"]));
			var school = golfer == null ? null : c.Store.Find("schools", "school_id", Store.Text(golfer["school_id"]));
			if (school == null)
				return new JsonObject { ["is_following"] = false };
			return new JsonObject { ["is_following"] = true, ["golfer_id"] = golfer["golfer_id"].DeepClone(), ["golfer_name"] = $"{golfer["first_name"]} {golfer["last_name"]}", ["school_id"] = school["school_id"].DeepClone(), ["school_name"] = school["school_name"].DeepClone(), ["school_image"] = school["icon_url"].DeepClone() };
		}

		/// <summary>season_id is a season year, or an event id (then only the school's golfers in that event).</summary>
		static JsonNode ListAllGolfersForSchool2(Call c)
		{
			var evt = c.Store.Find("events", "event_id", c.Text("season_id"));
			var golfers = c.Store.List("golfers").Where(g => Store.Text(g["school_id"]) == c.Text("school_id")
				&& (evt == null || evt["golfers"].AsArray().Any(eg => Store.Text(eg["golfer_id"]) == Store.Text(g["golfer_id"]))));
			return new JsonObject { ["golfers"] = new JsonArray(golfers.Select(g => Api.Pick(g.AsObject(), "golfer_id", "first_name", "last_name")).ToArray()) };
		}

		static JsonArray Kept(Call c, string name) => (c.Store.Data[name] ??= new JsonArray()).AsArray();

		/// <summary>Package 10 is told apart by its taxonomy_id (package_tid).</summary>
		static JsonNode TicketRequest(Call c)
		{
			var package = c.Store.List("packages").Select(p => p.AsObject()).FirstOrDefault(p => Store.Text(p["package_id"]) == c.Text("package_id") && (c.Text("taxonomy_id") == null || Store.Text(p["package_tid"]) == c.Text("taxonomy_id")));
			if (package == null)
				return Api.Fail("No such ticket package.");
			var evt = c.Text("event_id") == null ? null : c.Store.Find("events", "event_id", c.Text("event_id"));
			var amount = (int)package["package_id"] == 1 && evt?["ticket_price"] != null ? evt["ticket_price"] : package["package_price"];

			var requests = Kept(c, "ticket_requests");
			var ticketId = 9001 + requests.Count;
			requests.Add(new JsonObject { ["ticket_id"] = ticketId, ["email"] = c.User["email"].DeepClone(), ["package"] = package.DeepClone(), ["event"] = evt?.DeepClone(), ["request"] = c.Body.DeepClone() });
			return new JsonObject { ["ticket_amount"] = amount.DeepClone(), ["ticket_id"] = ticketId, ["wepay_client_id"] = c.Store.League["wepay_client_id"].DeepClone(), ["merchant_id"] = c.Store.League["merchant_id"].DeepClone() };
		}

		/// <summary>
		/// Declined unless Pays. A paid event ticket is of the event's type for the event; a
		/// package of its package_type for the league, with the package's dates when it has them.
		/// </summary>
		static JsonNode TicketPurchase(Call c)
		{
			var request = Kept(c, "ticket_requests").Select(r => r.AsObject()).FirstOrDefault(r => Store.Text(r["ticket_id"]) == c.Text("ticket_id") && (string)r["email"] == (string)c.User["email"]);
			if (request == null || (bool?)request["paid"] == true)
				return Api.Fail("No such ticket request.");
			if (!Kept(c, "cards").Any(card => Store.Text(card["credit_card_id"]) == c.Text("token")))
				return Api.Fail("The card was not found.");
			if (!Pays)
				return Api.Fail("Your card was declined. No payment was made.");

			var package = request["package"].AsObject();
			var evt = request["event"] as JsonObject;
			var ticket = new JsonObject { ["ticket_id"] = request["ticket_id"].DeepClone() };
			if ((int)package["package_id"] == 1 && evt != null)
			{
				ticket["ticket_type"] = evt["event_type"].DeepClone();
				ticket["ticket_for"] = int.Parse((string)evt["event_id"]);
			}
			else
			{
				ticket["ticket_type"] = package["package_type"].DeepClone();
				ticket["ticket_for"] = c.Store.League["league_id"].DeepClone();
				if (package["package_start"] != null)
				{
					ticket["ticket_package_id"] = package["package_tid"].DeepClone();
					ticket["ticket_start"] = package["package_start"].DeepClone();
					ticket["ticket_end"] = package["package_end"].DeepClone();
				}
			}
			ticket["members"] = request["request"]["members"]?.DeepClone();
			(c.User["tickets"] ??= new JsonArray()).AsArray().Add(ticket);
			request["paid"] = true;
			if (request["request"]["golfer_id"] is JsonNode golferId && (int)golferId > 0)
				c.User["following_golfer_id"] = golferId.DeepClone();
			return new JsonObject { ["success"] = true };
		}

		/// <summary>The payment service's card tokenization: keeps the card and answers its id.</summary>
		static JsonObject CreateCard(JsonObject body)
		{
			lock (ServerApp.Store.Lock)
			{
				var cards = (ServerApp.Store.Data["cards"] ??= new JsonArray()).AsArray();
				var id = 7000000001L + cards.Count;
				cards.Add(new JsonObject { ["credit_card_id"] = id, ["client_id"] = body["client_id"]?.DeepClone(), ["user_name"] = body["user_name"]?.DeepClone(), ["email"] = body["email"]?.DeepClone() });
				return new JsonObject { ["credit_card_id"] = id, ["state"] = "new" };
			}
		}
	}
}
