using System;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventGolferRoundHole
	{
		public EventGolferRound EventGolferRound { get; set; }

		/// <summary>
		/// Nothing of the hole is read: only its round is kept, which the caller sets.
		/// </summary>
		public static EventGolferRoundHole Parse(JsonValue json)
		{
			return new EventGolferRoundHole();
		}
	}
}
