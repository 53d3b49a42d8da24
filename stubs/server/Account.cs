// Stand-in for the scoring web service's account endpoints: login, user type and info, the user's team and tickets, phone verification (SMS codes printed on the console) and password reset.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace CYDEVEX.Server
{
	/// <summary>
	/// Besides its data.json keys, a user object holds what these calls keep: sms_code and sms_phone
	/// (the last SMS code sent and where), reset_code and reset_time (the emailed reset code),
	/// reset_verified (a password-reset SMS code matched) and failed_logins.
	/// </summary>
	public static class Account
	{
		public static void Map(WebApplication app)
		{
			Api.Post(app, "Login", Login, token: false);
			Api.Post(app, "GetUserType", c => new JsonObject { ["success"] = true, ["user_type"] = (int?)c.User["user_type"] ?? 0, ["is_admin"] = (bool?)c.User["is_admin"] ?? false });
			Api.Post(app, "GetUserInfo", c => Api.Pick(c.User, "first_name", "last_name", "city", "state", "birthdate", "graduation", "profileImage", "phone", "gender", "email"));
			Api.Post(app, "ListUserTickets", c => new JsonObject { ["tickets"] = c.User["tickets"]?.DeepClone() ?? new JsonArray() });
			Api.Post(app, "UserTeam", UserTeam);
			Api.Post(app, "TicketEnabled", c => new JsonObject { ["enabled"] = c.Store.League["ticket_enabled"].DeepClone() });
			Api.Post(app, "SeasonTicketEnabled", c => new JsonObject { ["enabled"] = c.Store.League["season_ticket_enabled"].DeepClone() });
			Api.Post(app, "PhoneVerify", PhoneVerify, token: false);
			Api.Post(app, "PasswordRequest", PasswordRequest, token: false);
			Api.Post(app, "PasswordSmsRequest", PasswordSmsRequest, token: false);
			Api.Post(app, "PasswordResetCode", c => ResetCodeReply(c.Store.User(c.Text("email")), c.Text("nonce")), token: false);
			Api.Post(app, "PasswordResetCodePassword", PasswordResetCodePassword, token: false);
		}

		/// <summary>
		/// A failure carries only "success" and "message", with no token or user fields. user_type
		/// 0 (no type yet) sends the app to the user-type choice. The third wrong password in a row
		/// adds "forgot", which offers the reset email.
		/// </summary>
		static JsonNode Login(Call c)
		{
			var user = c.Store.User(c.Text("email"));
			var reply = new JsonObject();

			if (user == null)
			{
				reply["success"] = false;
				reply["message"] = "No account was found for that email address.";
				return reply;
			}
			if ((string)user["password"] != c.Text("password"))
			{
				int failed = ((int?)user["failed_logins"] ?? 0) + 1;
				user["failed_logins"] = failed;
				reply["success"] = false;
				reply["message"] = "The email address or password is incorrect.";
				if (failed >= 3)
					reply["forgot"] = true;
				return reply;
			}

			user["failed_logins"] = 0;
			var session = c.Store.Open(user);
			reply = Api.Pick(user, "first_name", "last_name", "phone", "profileImage", "user_type");
			reply["success"] = true;
			reply["token"] = session.Token;
			reply["sid"] = session.Sid;
			reply["use_two_factor"] = (bool?)user["two_factor"] ?? false;
			reply["user_type"] = (int?)user["user_type"] ?? 0;
			return reply;
		}

		static JsonNode UserTeam(Call c)
		{
			var school = c.Store.Find("schools", "school_id", Store.Text(c.User["school_id"]));
			if (school == null)
				return Api.Fail("You are not on a team.");
			return new JsonObject { ["success"] = true, ["school"] = school.DeepClone() };
		}

		/// <summary>
		/// One endpoint, three requests: check_verified (the token user's status), force_send (an
		/// SMS code to phone: the token user's new phone, or the phone of the user logging in or
		/// resetting) and a code check. A matching code also does what the request asks:
		/// set_as_verified makes phone the user's verified phone, enable_two_factor "enable" turns
		/// two-factor on, verify_by_phone (the password reset) lets the password be set.
		/// </summary>
		static JsonNode PhoneVerify(Call c)
		{
			var phone = Store.Digits(c.Text("phone"));

			if (c.Flag("check_verified"))
			{
				return new JsonObject { ["phone_verified"] = (bool?)c.User?["phone_verified"] ?? false, ["email"] = c.User?["email"]?.DeepClone() };
			}
			if (c.Flag("force_send"))
			{
				return new JsonObject { ["sms_sent"] = SendSms(c.User ?? c.Store.UserByPhone(phone), phone) };
			}

			var user = c.User ?? c.Store.List("users").Select(n => n.AsObject()).FirstOrDefault(u => (string)u["sms_phone"] == phone);
			bool matches = user != null && phone != "" && (string)user["sms_phone"] == phone && (string)user["sms_code"] == c.Text("code");

			if (matches)
			{
				user.Remove("sms_code");
				if (c.Flag("set_as_verified"))
					user["phone"] = phone;
				if (Store.Digits((string)user["phone"]) == phone)
					user["phone_verified"] = true;
				if (c.Text("enable_two_factor") == "enable")
					user["two_factor"] = true;
				if (c.Flag("verify_by_phone"))
					user["reset_verified"] = true;
			}
			return new JsonObject { ["phone_verification_matches"] = matches, ["phone_verified"] = matches, ["email"] = matches ? user["email"].DeepClone() : null };
		}

		/// <summary>Prints a new 4-digit code for the phone (ten digits) and keeps it on the user.</summary>
		static bool SendSms(JsonObject user, string phone)
		{
			if (user == null || phone.Length != 10)
				return false;
			var code = Random.Shared.Next(1000, 10000).ToString();
			user["sms_code"] = code;
			user["sms_phone"] = phone;
			ServerApp.Print($"SMS code for +1{phone}: {code}");
			return true;
		}

		static JsonNode PasswordRequest(Call c)
		{
			var user = c.Store.User(c.Text("email"));
			if (user == null)
				return Api.Fail("No account was found for that email address.");

			var code = Random.Shared.Next(100000, 1000000).ToString();
			user["reset_code"] = code;
			user["reset_time"] = DateTime.UtcNow.ToString("o");
			ServerApp.Print($"Email to {user["email"]}: password reset code {code}");
			return new JsonObject { ["success"] = true };
		}

		static JsonNode PasswordSmsRequest(Call c)
		{
			var phone = Store.Digits(c.Text("phone"));
			if (!SendSms(c.Store.UserByPhone(phone), phone))
				return Api.Fail("No account was found for that mobile phone number.");
			return new JsonObject { ["success"] = true };
		}

		/// <summary>
		/// The emailed code is good for 30 minutes; failure_reason 1 is a wrong code, 2 an expired
		/// (or never requested) one.
		/// </summary>
		static JsonObject ResetCodeReply(JsonObject user, string nonce)
		{
			if (user?["reset_code"] == null || DateTime.UtcNow - DateTime.Parse((string)user["reset_time"]).ToUniversalTime() > TimeSpan.FromMinutes(30))
				return new JsonObject { ["success"] = false, ["failure_reason"] = 2 };
			if ((string)user["reset_code"] != nonce)
				return new JsonObject { ["success"] = false, ["failure_reason"] = 1 };
			return new JsonObject { ["success"] = true };
		}

		/// <summary>already_verified: the reset SMS code matched (PhoneVerify); else the emailed code is checked again.</summary>
		static JsonNode PasswordResetCodePassword(Call c)
		{
			var user = c.Store.User(c.Text("email"));
			var reply = !c.Flag("already_verified") ? ResetCodeReply(user, c.Text("nonce"))
				: (bool?)user?["reset_verified"] == true ? new JsonObject { ["success"] = true }
				: new JsonObject { ["success"] = false, ["failure_reason"] = 1 };

			if ((bool)reply["success"])
			{
				user["password"] = c.Text("password");
				user.Remove("reset_code");
				user.Remove("reset_verified");
			}
			return reply;
		}
	}
}
