/*
 * Holds a coach's ID and names read from the JSON keys coach_id, first and last. FullName joins
 * the names with one space, and a null name counts as empty.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class Coach
	{
		public int CoachID { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string FullName
		{
			get
			{
				 return string.Format("{0} {1}", FirstName, LastName);	
			}
		}

		public static Coach Parse(JsonValue json)
		{
			var coach = new Coach();

			coach.CoachID = (int)json["coach_id"];
			coach.FirstName = (string)json["first"];
			coach.LastName = (string)json["last"];

			return coach;
		}
	}
}
