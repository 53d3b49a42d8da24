using System.Collections.Generic;
using System.Json;
using System.Linq;

namespace CYDEVEX.Model
{
	/// <summary>
	/// The signed-in account (Current) and the state that the sign-up pages gather. WebService
	/// fills it field by field from the login and user-info replies.
	/// </summary>
	public class User
	{
		public static User Current { get; set; }

		public string Email { get; set; }
		public string Password { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Phone { get; set; }
		public string Gender { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Birthdate { get; set; }
		public string Graduation { get; set; }
		public string ProfileImageUrl { get; set; }
		public string ProfileImageBase64 { get; set; }

		public string SID { get; set; }
		public string TempToken { get; set; }
		public bool RequiresTwoFactor { get; set; }
		public bool TwoFactorPassed { get; set; }
		public bool TwoFactorFailed { get; set; }
		public bool PhoneVerified { get; set; }
		public bool PhoneVerifiedChecked { get; set; }
		public bool EmailVerified { get; set; }

		public UserType UserType { get; set; }
		public League League { get; set; }
		public School School { get; set; }
		public School CurrentTeam { get; set; }
		public List<Season> Seasons { get; private set; } = new List<Season>();
		/// <summary>
		/// The golfer, coach or AD id that the user matched while signing up; 0 registers a new one.
		/// </summary>
		public int UserID { get; set; }
		public int GraduationYear { get; set; }
		public Golfer Follower { get; set; }

		public int? CurrentEventGolferId { get; set; }
		public int? CurrentEventGolferScoreForId { get; set; }
		public bool IsManagerOverride { get; set; }
		public UserHoleAttests HoleAttests { get; set; }

		/// <summary>
		/// A shallow copy: the copy shares Seasons and the referenced objects.
		/// </summary>
		public static User Clone(User user)
		{
			return (User)user.MemberwiseClone();
		}

		public void AddSeason(Season season)
		{
			Seasons.Add(season);
		}

		public void RemoveSeason(Season season)
		{
			Seasons.Remove(season);
		}

		public void ClearSeasons()
		{
			Seasons.Clear();
		}

		/// <summary>
		/// Shown once registration is done. Coaches and ADs (and golfers when season tickets are on)
		/// pass true, which adds the note that the league must approve.
		/// </summary>
		public string SuccessMessage(bool approval)
		{
			var message = $"You are now registered with the {League.LongName}.";

			if (approval)
				message += $" An email has been sent to the {League.LongName} for approval.";

			return message;
		}

		public JsonObject ToLoginJson()
		{
			var json = new JsonObject();
			json["email"] = Email;
			json["password"] = Password;
			return json;
		}

		public JsonObject ToCreateJson()
		{
			var json = new JsonObject();
			json["email"] = Email;
			json["password"] = Password;
			json["first_name"] = FirstName;
			json["last_name"] = LastName;
			json["phone"] = Phone;
			json["gender"] = Gender;
			return json;
		}

		/// <summary>
		/// League must be set. school_id and golfer_id are left out when there is no school or no
		/// followed golfer.
		/// </summary>
		public JsonObject ToRegisterJson()
		{
			var json = League.ToJson();
			json["user_type"] = UserType.UserTypeID;
			if (School != null)
				json["school_id"] = School.SchoolID;
			json["season_ids"] = new JsonArray(Seasons.Select(s => (JsonValue)s.SeasonID));
			json["user_id"] = UserID;
			json["graduation_year"] = GraduationYear;
			json["gender"] = Gender;
			if (Follower != null)
				json["golfer_id"] = Follower.GolferID;
			return json;
		}

		public JsonObject ToPasswordRequestJson()
		{
			var json = new JsonObject();
			json["email"] = Email;
			return json;
		}

		public JsonObject ToPasswordSmsRequestJson()
		{
			var json = new JsonObject();
			json["phone"] = Phone;
			return json;
		}

		public JsonObject ToPasswordResetJson()
		{
			var json = new JsonObject();
			json["email"] = Email;
			json["password"] = Password;
			return json;
		}

		public JsonObject ToUserExistsJson()
		{
			var json = new JsonObject();
			json["email"] = Email;
			return json;
		}
	}
}
