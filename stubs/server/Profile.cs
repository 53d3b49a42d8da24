// Stand-in for the scoring web service's profile endpoints: the profile edit (with its photo), the password check and change, and turning two-factor on or off.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CYDEVEX.Server
{
	/// <summary>The edits go into the user's data.json keys, which GetUserInfo (Account.cs) reads back.</summary>
	public static class Profile
	{
		/// <summary>The uploaded photos, served at images/profile/{name}.</summary>
		static readonly Dictionary<string, byte[]> photos = new Dictionary<string, byte[]>();

		public static void Map(WebApplication app)
		{
			Api.Post(app, "UpdateProfile", UpdateProfile);
			Api.Post(app, "ValidatePassword", c => new JsonObject { ["success"] = (string)c.User["password"] == c.Text("password") });
			Api.Post(app, "ChangePassword", ChangePassword);
			Api.Post(app, "ToggleTwoFactor", ToggleTwoFactor);
			app.MapGet("/images/profile/{name}", (string name) => { lock (photos) return photos.TryGetValue(name, out var bytes) ? Results.Bytes(bytes, "image/jpeg") : Results.NotFound(); });
		}

		/// <summary>
		/// Every field is sent; profile_image (base64) is sent only when a new photo was picked. A
		/// new phone must be verified again.
		/// </summary>
		static JsonNode UpdateProfile(Call c)
		{
			var email = c.Text("email")?.Trim();
			if (string.IsNullOrEmpty(email) || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
				return Api.Fail("Please enter a valid email address.");
			var other = c.Store.User(email);
			if (other != null && other != c.User)
				return Api.Fail("That email address is already used by another account.");

			var phone = Store.Digits(c.Text("phone"));
			if (phone != Store.Digits((string)c.User["phone"]))
				c.User["phone_verified"] = false;
			c.User["phone"] = phone == "" ? null : phone;
			c.User["email"] = email;
			foreach (var key in new[] { "first_name", "last_name", "birthdate", "graduation", "gender", "city", "state" })
				c.User[key] = c.Text(key);

			var image = c.Text("profile_image");
			if (!string.IsNullOrEmpty(image))
			{
				var name = Guid.NewGuid().ToString("N") + ".jpg";
				lock (photos) photos[name] = Convert.FromBase64String(image);
				c.User["profileImage"] = ServerApp.Url + "images/profile/" + name;
			}
			return new JsonObject { ["success"] = true, ["message"] = "" };
		}

		static JsonNode ChangePassword(Call c)
		{
			var password = c.Text("password") ?? "";
			if (password.Length < 6)
				return Api.Fail("The password must have at least 6 characters.");
			c.User["password"] = password;
			return new JsonObject { ["success"] = true };
		}

		/// <summary>Two-factor sends its codes to the user's phone, so it needs a verified one.</summary>
		static JsonNode ToggleTwoFactor(Call c)
		{
			bool enable = c.Flag("enable");
			if (enable && (bool?)c.User["phone_verified"] != true)
				return Api.Fail("Please verify your mobile phone before turning on two-factor authentication.");
			c.User["two_factor"] = enable;
			return new JsonObject { ["success"] = true, ["message"] = "" };
		}
	}
}
