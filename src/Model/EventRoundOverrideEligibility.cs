/*
 * Models one golfer's eligibility override for a round, built from JSON. Only Eligibility raises
 * PropertyChanged, so it is the one value a bound view sees change. CreateCollection turns a JSON
 * array into a list in the same order.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYDEVEX.Model
{
	/// <summary>
	/// Score eligibility override setting
	/// </summary>
	public class EventRoundOverrideEligibility : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public string GolferRoundId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string TeamId { get; set; }
		public string TeamName { get; set; }
		private string eligibility;

		/// <summary>
		/// CallerMemberName fills in the calling property's name, so the call in the Eligibility
		/// setter reports "Eligibility".
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public string FullName
		{
			get { return string.Format ("{0} {1}", FirstName?.Trim (), LastName?.Trim ()); }
		}

		public string Eligibility
		{
			get { return eligibility; }
			set
			{
				// Assigning the current value again raises no event, and the string comparison
				// here is by content.
				if (value != eligibility)
				{
					eligibility = value;
					NotifyPropertyChanged ();
				}
			}
		}

		public static EventRoundOverrideEligibility Parse(JsonValue json)
		{
			EventRoundOverrideEligibility eligibility = new EventRoundOverrideEligibility ();
			eligibility.GolferRoundId = (string)json ["golferRoundId"];
			eligibility.Eligibility = (string)json ["elg"];
			eligibility.FirstName = (string)json ["firstName"];
			eligibility.LastName = (string)json ["lastName"];
			eligibility.TeamId = (string)json ["teamId"];
			eligibility.TeamName = (string)json ["teamName"];
			// A missing or empty elg value defaults to "ELG". Events raised while parsing reach no
			// one, since nothing has subscribed yet.
			if (string.IsNullOrEmpty (eligibility.Eligibility))
				eligibility.Eligibility = "ELG";
			return eligibility;
		}

		public static List<EventRoundOverrideEligibility> CreateCollection(JsonValue values)
		{
			List<EventRoundOverrideEligibility> source = new List<EventRoundOverrideEligibility>();
			foreach (JsonValue value in values) {
				EventRoundOverrideEligibility eligibility = EventRoundOverrideEligibility.Parse (value);
				source.Add (eligibility);
			}
			return source;
		}
	}
}
