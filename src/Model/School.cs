using System.Json;

namespace CYDEVEX.Model
{
	public class School
	{
		public int SchoolID { get; set; }
		public string Name { get; set; }
		public string IconUrl { get; set; }
		public string Address1 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public int? DefaultRosterId { get; set; }

		/// <summary>
		/// default_roster_id is optional; DefaultRosterId stays null without it.
		/// </summary>
		public static School Parse(JsonValue json)
		{
			var school = new School
			{
				SchoolID = (int)json["school_id"],
				Name = (string)json["school_name"],
				IconUrl = (string)json["icon_url"],
				Address1 = (string)json["address1"],
				City = (string)json["city"],
				State = (string)json["state"],
				Zip = (string)json["zip"]
			};

			if (json.ContainsKey("default_roster_id"))
				school.DefaultRosterId = (int)json["default_roster_id"];

			return school;
		}

		/// <summary>
		/// Only the id is sent; callers add season_id to the returned object.
		/// </summary>
		public JsonObject ToJson()
		{
			var json = new JsonObject();
			json["school_id"] = SchoolID;
			return json;
		}
	}
}
