/*
 * Parse turns a follow-status JSON object into a FollowingGolfer. When is_following is false, the
 * golfer and school properties keep their defaults: 0 for GolferID and SchoolID, and null for
 * GolferName, SchoolName and SchoolImage. Callers must therefore read IsFollowing before relying
 * on any other property.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class FollowingGolfer
	{
		public bool IsFollowing { get; set; }
		public int GolferID { get; set; }
		public string GolferName { get; set; }
		public int SchoolID { get; set; }
		public string SchoolName { get; set; }
		public string SchoolImage { get; set; }

		/// <summary>
		/// The golfer and school keys are read only when is_following is true.
		/// </summary>
		public static FollowingGolfer Parse(JsonValue json)
		{
			var result = new FollowingGolfer
			{
				IsFollowing = (bool)json["is_following"]
			};

			if (result.IsFollowing)
			{
				result.GolferID = (int)json["golfer_id"];
				result.GolferName = (string)json["golfer_name"];
				result.SchoolID = (int)json["school_id"];
				result.SchoolName = (string)json["school_name"];
				result.SchoolImage = (string)json["school_image"];
			}

			return result;
		}
	}
}
