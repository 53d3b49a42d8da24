/*
 * Parses a hole contest and its entries from JSON with upper-case keys, turning the "none"
 * placeholder into defaults. It also gives each entry a display image and a timestamp label.
 */
using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// Contest entry.
	/// </summary>
	public class HoleContestEntry
	{
		public int EventGolferId { get; set; }
		public string Name { get; set; }
		public string Team { get; set; }
		public string Time { get; set; }
		public string Value { get; set; }
		public string Image { get; set; }

		public string TimeLabel
		{
			get { return "Timestamp " + Time; }
		}

		public Xamarin.Forms.ImageSource ImageSource
		{
			get {
				Xamarin.Forms.ImageSource imageSource;

				// A non-empty Image string converts implicitly to an ImageSource: an absolute
				// non-file URI becomes a URI source, and anything else becomes a file source. An
				// empty Image uses the bundled user_gray.png.
				if (!string.IsNullOrEmpty (Image))
					imageSource = Image;
				else
					imageSource = Xamarin.Forms.ImageSource.FromFile ("user_gray.png");

				return imageSource;
			}
		}

		public static HoleContestEntry Parse(JsonValue json)
		{
			HoleContestEntry entry = new HoleContestEntry ();
			entry.EventGolferId = (int)json ["EVENTGOLFERID"];
			entry.Name = (string)json ["NAME"];
			entry.Team = (string)json ["TEAM"];
			entry.Time = (string)json ["TIME"];
			entry.Value = (string)json ["VALUE"];
			entry.Image = (string)json ["IMAGE"];

			// "none" becomes an empty string, so an entry whose IMAGE is "none" shows the default
			// picture through ImageSource.
			if (entry.Team == "none")
				entry.Team = "";
			if (entry.Image == "none")
				entry.Image = "";
			
			return entry;
		}
	}

	/// <summary>
	/// Hole contest.
	/// </summary>
	public class HoleContest
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public string SubTitle { get; set; }
		public int RoundId { get; set; }
		public int CourseId { get; set; }
		public int HoleId { get; set; }
		public string Measurement { get; set; }
		public bool SortAscending { get; set; }
		public List<HoleContestEntry> Entries { get; set; }

		public static HoleContest Parse(JsonValue json)
		{
			HoleContest contest = new HoleContest ();
			contest.Id =  (int)json ["ID"];
			contest.Title = (string)json ["TITLE"];
			contest.SubTitle = (string)json ["SUBTITLE"];
			contest.RoundId = (int)json ["ROUNDID"];
			contest.CourseId = (int)json ["COURSEID"];
			contest.HoleId = (int)json ["HOLEID"];
			contest.Measurement = (string)json ["MEASUREMENT"];

			if (contest.Title == "none")
				contest.Title = "Contest";
			if (contest.SubTitle == "none")
				contest.SubTitle = "";
			// Only the exact string ASC sorts ascending, and any other value, including lower-case
			// asc, gives false.
			if ((string)json ["SORTASCENDING"] == "ASC")
				contest.SortAscending = true;
			else
				contest.SortAscending = false;

			contest.Entries = new List<HoleContestEntry> ();
			var entries = json ["ENTRIES"];
			// ENTRY may hold an array of entries or a single entry object, and both shapes end up
			// in Entries. An empty ENTRIES leaves the list empty but not null.
			if (entries.Count > 0) {
				entries = entries ["ENTRY"];
				if (entries.JsonType == JsonType.Array) {
					foreach (JsonValue entry in entries) {
						var contest_entry = HoleContestEntry.Parse (entry);
						contest.Entries.Add (contest_entry);
					}
				} else {
					var contest_entry = HoleContestEntry.Parse (entries);
					contest.Entries.Add (contest_entry);
				}
			}

			return contest;
		}
	}
}
