/*
 * Turns a leaderboard's HTML-table JSON into rows, each paired with an ID. The first entry of
 * "leaderboard_html" is a header and is skipped. Rows whose Pos starts with "cutline" are skipped
 * in both passes, so the Nth kept row pairs with the Nth ID.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Net.Http;

namespace CYDEVEX.Model
{
	public class EventLeaderboardHtml
	{
		public string LeaderboardGoto { get; set; }
		public IReadOnlyList<EventLeaderboardHtmlRow> LeaderboardRows { get; set; }
		public IReadOnlyList<string> IDs { get; set; }

		public EventLeaderboard EventLeaderboard { get; set; }

		public static EventLeaderboardHtml Parse(JsonValue json, EventLeaderboard leaderboard)
		{
			var retVal = new EventLeaderboardHtml();
			retVal.LeaderboardGoto = (string)json["lbgoto"];
			var ids = new List<string>();

			// IDs come from "ids" when it is non-null, and non-string entries are stored as empty.
			// Otherwise one empty ID is made for each kept row. For example, a header plus three
			// rows, one of them a cutline, gives two empty IDs.
			if (json["ids"] != null)
			{			
				foreach (var j in json["ids"])
				{
					if(j.JsonType == JsonType.String)
						ids.Add((string)j);
					else
						ids.Add(string.Empty);
				}
			}
			else if (json["leaderboard_html"].Count > 1)
			{
				var isFirst = true;
				//skip the first header row
				foreach (var j in json["leaderboard_html"])
				{
					if (isFirst)
						isFirst = false;
					else
					{
						if (j.ContainsKey("Pos") && j["Pos"].JsonType == JsonType.String)
						{
							var pos = (string)j["Pos"];
							if (pos != null && pos.StartsWith("cutline", StringComparison.OrdinalIgnoreCase))
								continue;
						}
						
						ids.Add(string.Empty);
					}
				}
			}
			retVal.IDs = ids;


			var leaderboardRows = new List<EventLeaderboardHtmlRow>();
			// With no IDs nothing is parsed, so a table holding only its header gives no rows. If
			// "ids" is shorter than the kept rows, IDs[rowCount] throws inside the try, and that
			// row is logged and dropped like a parse failure.
			if (retVal.IDs.Count > 0)
			{
				var isFirst = true;
				int rowCount = 0; 
				foreach (var j in json["leaderboard_html"])
				{
					if (isFirst)
						isFirst = false;
					else
					{
						if (j.ContainsKey("Pos") && j["Pos"].JsonType == JsonType.String)
						{
							var pos = (string)j["Pos"];
							if (pos != null && pos.StartsWith("cutline", StringComparison.OrdinalIgnoreCase))
								continue;
						}

						// A row that fails to parse is logged and dropped. The ID index advances
						// for it too, so later rows keep their own IDs.
						try
						{ 
							var lbRow = EventLeaderboardHtmlRow.Parse(j, leaderboard);
							lbRow.ID = retVal.IDs[rowCount];
							leaderboardRows.Add(lbRow);
						}
						catch (System.Exception ex)
						{
							System.Console.WriteLine(ex.Message);
						}
						rowCount++;
					}
				}
			}
			retVal.LeaderboardRows = leaderboardRows;


			return retVal;
		}
	}
}
