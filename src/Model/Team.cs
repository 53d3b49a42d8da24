/*
 * Reads a team from JSON, or returns an empty Team with ID 0 when either field is null.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class Team
	{
		public int TeamID { get; set; }

		public string Name { get; set; }

		public static Team Parse(JsonValue json)
		{
			if (json["team_id"] == null || json["team_name"] == null)
				return new Team{};
			
			return new Team
			{
				TeamID = (int)json["team_id"],
				Name = (string)json["team_name"]
			};
		}
	}
}
