/*
 * Parses starting-position override seeds from a JSON array and groups them by team. Each
 * EventRoundOverrideSeed provides display strings and raises PropertyChanged only when Seed
 * changes. CreateCollection parses every item, then builds one EventRoundOverrideSeedGroup per
 * distinct TeamId that carries the team's name and members.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYDEVEX.Model
{
	/// <summary>
	/// Starting position override seed
	/// </summary>
	[Serializable]
	public class EventRoundOverrideSeed : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public string GolferRoundId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string TeamId { get; set; }
		public string TeamName { get; set; }
		public string IWR { get; set; }
		private string seed = null;

		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public string IWRLabel
		{
			// A null or empty IWR gives "iWR: ", since string.Format writes null as nothing.
			get { return string.Format ("iWR: {0}", IWR?.Trim ()); }
		}

		public string FullName
		{
			get { return string.Format ("{0} {1}", FirstName?.Trim (), LastName?.Trim ()); }
		}

		/// <summary>
		/// HasIWR and HasNoIWR are always exact opposites.
		/// </summary>
		public bool HasIWR
		{
			get { return !string.IsNullOrEmpty (IWR); }
		}
		public bool HasNoIWR
		{
			get { return string.IsNullOrEmpty (IWR); }
		}

		public string Seed
		{
			get { return seed; }
			set
			{
				if (value != seed)
				{
					seed = value;
					NotifyPropertyChanged ();
				}
			}
		}

		public static EventRoundOverrideSeed Parse(JsonValue json)
		{
			return new EventRoundOverrideSeed {
				GolferRoundId = (string)json ["golferRoundId"],
				Seed = (string)json ["seed"],
				FirstName = (string)json ["firstName"],
				LastName = (string)json ["lastName"],
				TeamId = (string)json ["teamId"],
				TeamName = (string)json ["teamName"],
				IWR = (string)json ["iwr"],
			};
		}

		public static List<EventRoundOverrideSeedGroup> CreateCollection(JsonValue values)
		{
			List<EventRoundOverrideSeed> source = new List<EventRoundOverrideSeed>();
			List<EventRoundOverrideSeedGroup> grouped = new List<EventRoundOverrideSeedGroup> ();
			foreach (JsonValue value in values) {
				EventRoundOverrideSeed seed = EventRoundOverrideSeed.Parse (value);
				source.Add (seed);
			}
			// Items with a null or empty TeamId are left out of every group, so they are dropped
			// from the result. Groups follow the order in which each TeamId first appears.
			var teamGroups = (from t in source
			                 where !string.IsNullOrEmpty(t.TeamId)
			                 group t by t.TeamId into g
			                 select g.FirstOrDefault ()?.TeamId);
			foreach (var teamId in teamGroups) {
				// Members keep their source order, and the group takes its TeamName from its first
				// member. For TeamIds A, B, A the result is group A with two seeds, then group B
				// with one.
				var group = source.Where (p => p.TeamId == teamId).ToList ();
				if (group.Count > 0) {
					EventRoundOverrideSeedGroup items = new EventRoundOverrideSeedGroup {
						TeamId = teamId,
						TeamName = group.First ().TeamName
					};
					foreach (var item in group) {
						items.Add (item);
					}
					grouped.Add (items);
				}
			}

			return grouped;
		}
	}

	/// <summary>
	/// Starting position override seed group
	/// </summary>
	[Serializable]
	public class EventRoundOverrideSeedGroup : List<EventRoundOverrideSeed>
	{
		/// <summary>
		/// A list of seeds that also carries the team's id and name.
		/// </summary>
		public string TeamId { get; set; }
		public string TeamName { get; set; }
	}
}
