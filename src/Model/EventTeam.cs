/*
 * Reads an event team from snake_case keys: its numeric event_team_id, its name, and the
 * event_golfer_ids array as ints in the order sent.
 */
using System;
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	public class EventTeam
	{
		public int EventTeamId { get; set; }
		public string Name { get; set; }
		public List<int> EventGolferIds { get; set; }

		public static EventTeam Parse(JsonValue json)
		{
			EventTeam retVal = new EventTeam
			{
				EventTeamId = (int)json["event_team_id"],
				Name = (string)json["name"],
				EventGolferIds = new List<int>()
			};
			// An empty event_golfer_ids array leaves an empty list, not null.
			foreach (JsonValue id in json["event_golfer_ids"])
			{
				retVal.EventGolferIds.Add((int)id);
			}
			return retVal;
		}
	}
}
