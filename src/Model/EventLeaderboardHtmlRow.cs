using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Json;

namespace CYDEVEX.Model
{
	/// <summary>
	/// One data row of leaderboard_html. Its keys are the table's columns, and each board sends
	/// only the columns it has, so every key is optional.
	/// </summary>
	public class EventLeaderboardHtmlRow : INotifyPropertyChanged
	{
		/// <summary>
		/// Set by EventLeaderboardHtml from its ids: a golfer, team or four-ball team id.
		/// </summary>
		public string ID { get; set; }
		public string Pos { get; set; }
		public string Name { get; set; }
		public string Thru { get; set; }
		/// <summary>
		/// The board's own measure: stableford or match points, a match's status, skins won or a
		/// contest's measured value.
		/// </summary>
		public string Score { get; set; }
		/// <summary>
		/// strokeplay, bestball, stableford or scramble.
		/// </summary>
		public string ScoringType { get; set; }
		/// <summary>
		/// "Team" for a team's row.
		/// </summary>
		public string RowType { get; set; }

		/// <summary>
		/// Match rows: each side's team, its golfers' names separated by commas, and their
		/// EventGolferIDs in the same order.
		/// </summary>
		public string Team1 { get; set; }
		public string Team2 { get; set; }
		public string MatchGolfer1 { get; set; }
		public string MatchGolfer2 { get; set; }
		public List<long> EventGolfer1Ids { get; set; }
		public List<long> EventGolfer2Ids { get; set; }

		public bool IsOddRow { get; set; }

		public EventLeaderboard EventLeaderBoard { get; set; }

		/// <summary>
		/// High school leagues show the school row cells.
		/// </summary>
		public bool IsHighschool => App.CurrentApp.Theme.LeagueType == Theme.LeagueType.HighSchool;

		string overall;
		/// <summary>
		/// The score to par, net on a "net" board and gross otherwise.
		/// </summary>
		public string Overall
		{
			get { return overall; }
			set
			{
				if (overall != value)
				{
					overall = value;
					OnPropertyChanged("Overall");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// lb is null for the four-ball board, which shows GrossDiff. A missing ScoringType
		/// becomes "".
		/// </summary>
		public static EventLeaderboardHtmlRow Parse(JsonValue row, EventLeaderboard lb)
		{
			var retVal = new EventLeaderboardHtmlRow
			{
				EventLeaderBoard = lb,
				Pos = Value(row, "Pos"),
				Name = Value(row, "Name"),
				Thru = Value(row, "Thru"),
				Score = Value(row, "Score"),
				ScoringType = Value(row, "ScoringType") ?? "",
				RowType = Value(row, "RowType"),
				Team1 = Value(row, "Team1"),
				Team2 = Value(row, "Team2"),
				MatchGolfer1 = Value(row, "MatchGolfer1"),
				MatchGolfer2 = Value(row, "MatchGolfer2"),
				EventGolfer1Ids = Ids(row, "EventGolfer1Ids"),
				EventGolfer2Ids = Ids(row, "EventGolfer2Ids")
			};

			if (lb != null && lb.Type == "net")
				retVal.overall = Value(row, "NetTotal");
			else
				retVal.overall = Value(row, "GrossDiff");

			return retVal;
		}

		/// <summary>
		/// A cell's text; a number keeps its JSON text, and a missing or null cell gives null.
		/// </summary>
		static string Value(JsonValue row, string key)
		{
			if (!row.ContainsKey(key) || row[key] == null)
				return null;
			if (row[key].JsonType == JsonType.String)
				return (string)row[key];
			return row[key].ToString();
		}

		static List<long> Ids(JsonValue row, string key)
		{
			if (!row.ContainsKey(key) || row[key] == null)
				return null;
			var ids = new List<long>();
			foreach (JsonValue id in row[key])
			{
				ids.Add((long)id);
			}
			return ids;
		}
	}
}
