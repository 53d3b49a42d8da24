/*
 * Holds a golfer's ID and names read from the JSON keys golfer_id, first_name and last_name.
 * FullName joins the names with one space.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class Golfer
	{
		public int GolferID { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string FullName
		{
			get
			{
				 return string.Format("{0} {1}", FirstName, LastName);	
			}
		}

		public static Golfer Parse(JsonValue json)
		{
			var golfer = new Golfer();

			golfer.GolferID = (int)json["golfer_id"];
			golfer.FirstName = (string)json["first_name"];
			golfer.LastName = (string)json["last_name"];

			return golfer;
		}
	}
}
