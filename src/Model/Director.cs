/*
 * Holds an ID and first and last names read from JSON. The ID comes from athletic_director_id, and
 * the name keys first and last match Coach. FullName joins the names with one space.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class Director
	{
		public int DirectorID { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string FullName
		{
			get
			{
					 return string.Format("{0} {1}", FirstName, LastName);	
			}
		}

		public static Director Parse(JsonValue json)
		{
			var director = new Director();

			director.DirectorID = (int)json["athletic_director_id"];
			director.FirstName = (string)json["first"];
			director.LastName = (string)json["last"];

			return director;
		}
	}
}
