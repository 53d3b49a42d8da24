using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// The user's role in the league. UserTypeID is the server's user_type: 1 golfer, 2 coach,
	/// 3 athletic director, 4 parent or spectator.
	/// </summary>
	public class UserType
	{
		/// <summary>
		/// Values are user_type ids, and the pages compare them with UserTypeID, so several names
		/// share an id.
		/// </summary>
		public enum Identifier
		{
			HighSchool = 1,
			HighSchoolGolfer = 1,
			Golfer = 1,
			HighSchoolCoach = 2,
			Coach = 2,
			AthleticDirector = 3,
			ParentOrSpectator = 4,
			GolferParent = 4,
			GolferCoach = 5
		}

		public enum Type
		{
			Golfer = 1
		}

		public int UserTypeID { get; set; }
		public bool IsAdmin { get; set; }

		/// <summary>
		/// The text of the role in the sign-up list.
		/// </summary>
		public string Name
		{
			get
			{
				switch (UserTypeID)
				{
					case (int)Identifier.Golfer: return "Golfer";
					case (int)Identifier.Coach: return "Coach";
					case (int)Identifier.AthleticDirector: return "Athletic Director";
					case (int)Identifier.ParentOrSpectator: return "Parent or Spectator";
				}
				return string.Empty;
			}
		}

		UserType()
		{
		}

		public UserType(Identifier identifier)
		{
			UserTypeID = (int)identifier;
		}

		public static UserType Parse(JsonValue json)
		{
			return new UserType
			{
				UserTypeID = (int)json["user_type"],
				IsAdmin = (bool)json["is_admin"]
			};
		}
	}
}
