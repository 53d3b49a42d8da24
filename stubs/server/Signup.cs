// Stand-in for the scoring web service's sign-up endpoints: email check and verification (codes printed on the console), account creation, registration as golfer, coach, athletic director or spectator, and the school, roster, golfer, coach and AD lists that registration picks from.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// Emailed sign-up codes are kept in data "email_codes" (email: code, then "verified" once
	/// matched); a user object gains email_verified. A season without school_id is a junior
	/// roster of the league named by its league_id.
	/// </summary>
	public static class Signup
	{
		public static void Map(WebApplication app)
		{
			Api.Post(app, "UserExists", c => new JsonObject { ["exists"] = c.Store.User(c.Text("email")) != null }, token: false);
			Api.Post(app, "EmailVerifyAccountCreationSend", c => new JsonObject { ["success"] = SendEmailCode(c, c.Text("email")) }, token: false);
			Api.Post(app, "EmailVerifyAccountCreation", EmailVerifyAccountCreation, token: false);
			Api.Post(app, "EmailVerify", EmailVerify);
			Api.Post(app, "CreateUser", CreateUser, token: false);
			Api.Post(app, "RegisterUser", RegisterUser);
			Api.Post(app, "ListSchools", c => new JsonObject { ["schools"] = new JsonArray(c.Store.List("schools").Select(s => s.DeepClone()).ToArray()) });
			Api.Post(app, "ListSeasons", c => Seasons(c, s => Store.Text(s["school_id"]) == c.Text("school_id")));
			Api.Post(app, "ListJuniorSeasons", c => Seasons(c, s => s["school_id"] == null && Store.Text(s["league_id"]) == c.Text("league_id")));
			Api.Post(app, "ListGolfers", c => Golfers(c, g => Store.Text(g["school_id"]) == c.Text("school_id") && (c.Body["season_id"] == null || InSeason(g, c.Text("season_id")))));
			Api.Post(app, "ListJuniorGolfers", c => Golfers(c, g => InSeason(g, c.Text("season_id"))));
			Api.Post(app, "ListCoaches", c => People(c, "coaches", "coach_id"));
			Api.Post(app, "ListDirectors", c => People(c, "athletic_directors", "athletic_director_id"));
		}

		static JsonObject EmailCodes(Call c) => (c.Store.Data["email_codes"] ??= new JsonObject()).AsObject();

		/// <summary>Prints a new 4-digit code (the app's code boxes take four) for the email.</summary>
		static bool SendEmailCode(Call c, string email)
		{
			if (string.IsNullOrEmpty(email))
				return false;
			var code = Random.Shared.Next(1000, 10000).ToString();
			EmailCodes(c)[email.ToLowerInvariant()] = code;
			ServerApp.Print($"Email to {email}: verification code {code}");
			return true;
		}

		static JsonNode EmailVerifyAccountCreation(Call c)
		{
			var email = c.Text("email")?.ToLowerInvariant() ?? "";
			var codes = EmailCodes(c);
			bool matches = codes[email] != null && (string)codes[email] == c.Text("code");
			if (matches)
				codes[email] = "verified";
			return new JsonObject { ["email_verification_matches"] = matches, ["email"] = c.Text("email") };
		}

		/// <summary>The token user's email: check_verified (status), force_send (a new code) or a code check.</summary>
		static JsonNode EmailVerify(Call c)
		{
			var email = (string)c.User["email"];
			var reply = new JsonObject { ["email_verification_matches"] = false, ["email"] = email, ["email_verified"] = (bool?)c.User["email_verified"] ?? false };
			if (c.Flag("force_send"))
				reply["email_sent"] = SendEmailCode(c, email);
			else if (!c.Flag("check_verified") && (string)EmailCodes(c)[email.ToLowerInvariant()] == c.Text("code"))
			{
				c.User["email_verified"] = true;
				reply["email_verification_matches"] = reply["email_verified"] = true;
			}
			return reply;
		}

		/// <summary>The email must be unused and verified with its emailed code; the new account has no user type yet.</summary>
		static JsonNode CreateUser(Call c)
		{
			var email = c.Text("email") ?? "";
			var fail = new JsonObject { ["success"] = false };
			if (c.Store.User(email) != null)
				fail["message"] = "An account already exists for that email address.";
			else if ((string)EmailCodes(c)[email.ToLowerInvariant()] != "verified")
				fail["message"] = "Please verify your email address first.";
			else
			{
				var user = new JsonObject
				{
					["email"] = email, ["password"] = c.Text("password"), ["first_name"] = c.Text("first_name"), ["last_name"] = c.Text("last_name"),
					["user_type"] = 0, ["is_admin"] = false, ["phone"] = Store.Digits(c.Text("phone")), ["phone_verified"] = false, ["two_factor"] = false,
					["school_id"] = null, ["city"] = null, ["state"] = null, ["birthdate"] = null, ["graduation"] = null, ["gender"] = c.Text("gender"),
					["profileImage"] = "", ["tickets"] = new JsonArray(), ["email_verified"] = true
				};
				c.Store.List("users").Add(user);
				var session = c.Store.Open(user);
				return new JsonObject { ["success"] = true, ["token"] = session.Token, ["sid"] = session.Sid };
			}
			return fail;
		}

		/// <summary>
		/// Sets the token user's type, school, rosters and gender. user_id is the golfer, coach or AD
		/// the user matched; 0 adds a new one (on the chosen school and rosters) for the user. A
		/// spectator's golfer_id is the golfer followed.
		/// </summary>
		static JsonNode RegisterUser(Call c)
		{
			var user = c.User;
			int type = int.Parse(c.Text("user_type") ?? "0");
			var (list, key) = type == 1 ? ("golfers", "golfer_id") : type == 2 ? ("coaches", "coach_id") : type == 3 ? ("athletic_directors", "athletic_director_id") : (null, null);
			int id = int.Parse(c.Text("user_id") ?? "0");

			if (list != null && id != 0 && c.Store.Find(list, key, id) == null)
				return Api.Fail("That roster entry was not found.");
			if (list != null && id == 0)
			{
				id = c.Store.List(list).Max(n => (int)n[key]) + 1;
				var entry = new JsonObject { [key] = id, ["school_id"] = c.Body["school_id"]?.DeepClone() };
				if (type == 1)
				{
					entry["first_name"] = user["first_name"]?.DeepClone();
					entry["last_name"] = user["last_name"]?.DeepClone();
					entry["gender"] = c.Text("gender") == "F" ? "g" : "b";
					entry["year"] = c.Text("graduation_year");
					entry["season_ids"] = c.Body["season_ids"]?.DeepClone();
					entry["icon_url"] = "";
				}
				else
				{
					entry["first"] = user["first_name"]?.DeepClone();
					entry["last"] = user["last_name"]?.DeepClone();
				}
				c.Store.List(list).Add(entry);
			}

			user["user_type"] = type;
			user["school_id"] = c.Body["school_id"]?.DeepClone();
			user["season_ids"] = c.Body["season_ids"]?.DeepClone();
			if (c.Text("gender") != null)
				user["gender"] = c.Text("gender");
			if (c.Text("graduation_year") is string year && year != "0")
				user["graduation"] = year;
			if (key != null)
				user[key] = id;
			if (c.Body["golfer_id"] != null)
				user["following_golfer_id"] = c.Body["golfer_id"].DeepClone();
			return new JsonObject { ["success"] = true };
		}

		static JsonNode Seasons(Call c, Func<JsonObject, bool> match) =>
			new JsonObject { ["seasons"] = new JsonArray(c.Store.List("seasons").Select(n => n.AsObject()).Where(match).Select(s => (JsonNode)Api.Pick(s, "season_id", "gender", "description")).ToArray()) };

		static bool InSeason(JsonObject golfer, string seasonId) => golfer["season_ids"]?.AsArray().Any(s => Store.Text(s) == seasonId) == true;

		static JsonNode Golfers(Call c, Func<JsonObject, bool> match) =>
			new JsonObject { ["golfers"] = new JsonArray(c.Store.List("golfers").Select(n => n.AsObject()).Where(match).Select(g => (JsonNode)Api.Pick(g, "golfer_id", "first_name", "last_name", "school_id")).ToArray()) };

		static JsonNode People(Call c, string list, string key) =>
			new JsonObject { [list] = new JsonArray(c.Store.List(list).Select(n => n.AsObject()).Where(p => Store.Text(p["school_id"]) == c.Text("school_id")).Select(p => (JsonNode)Api.Pick(p, key, "first", "last")).ToArray()) };
	}
}
