/*
 * Reads a club's name from the reply's club_name key.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class Club
	{
		public string Name { get; set; }

		public static Club Parse(JsonValue json)
		{
			return new Club
			{
				Name = (string)json["club_name"]
			};
		}
	}
}
