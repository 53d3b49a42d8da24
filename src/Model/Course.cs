/*
 * Reads a course's ID and name from the "course_id" and "course_name" JSON keys.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class Course
	{
		public int CourseID { get; set; }
		public string Name { get; set; }

		public static Course Parse(JsonValue json)
		{
			return new Course
			{
				CourseID = (int)json["course_id"],
				Name = (string)json["course_name"]
			};
		}
	}
}
