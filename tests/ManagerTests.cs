/*
 * Checks the event manager's screens by driving the app as the manager, then reading the server's
 * store directly to see what was saved. Round reads one round's JSON through Manager.Round, and
 * Log reads the event's change log, so every change is checked both on screen and in the data.
 * Override accepts the consent prompt and walks the Manager Overrides menu down to one round's
 * page. All tests share one seeded event, so a check such as the log count compares against a
 * value read at the start of that test.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
	/// <summary>
	/// The event manager (issue 12, jobs 29 to 33): data.json's "Manager Seeded Invitational" (event
	/// 7201, three rounds), whose manager is manager@example.com. Round 1 starts closed (opened by
	/// one test), round 2 is where scores and seeds are changed, round 3 is closed by the closed-round
	/// test and has its eligibility changed.
	/// </summary>
	public class ManagerTests
	{
		/// <summary>
		/// The store is read again on each call, so it sees changes the app has just saved.
		/// </summary>
		static JsonObject Round(string id) => Manager.Round(ServerApp.Store, id).Round;

		/// <summary>
		/// New entries are inserted at index 0, so Log[0] is the latest change.
		/// </summary>
		static JsonArray Log => ServerApp.Store.Find("events", "event_id", "7201")["log"].AsArray();

		/// <summary>Logs in as the manager and opens the event; the screen is then its EventPage.</summary>
		static HostApp OpenEvent()
		{
			var host = TestApp.OpenEvent("manager@example.com", "manager1", "Manager Seeded Invitational");
			Assert.Contains("(EventPage)", host.Text);
			return host;
		}

		/// <summary>Manager Overrides (accepting the logged-change warning), then one of its items and a round.</summary>
		static string Override(HostApp host, string item, string round)
		{
			// Manager Overrides first warns that changes are logged, and answering Yes is needed
			// before the item list appears.
			Assert.Contains("All changes made will be recorded in the event log", host.Run("select Manager Overrides"));
			host.Run("answer Yes");
			host.Run("select " + item);
			return host.Run("select " + round);
		}

		[Fact]
		public void OpenARoundForScoring()
		{
			using (var host = OpenEvent())
			{
				host.Run("select Edit");
				host.Run("select Rounds");
				Assert.Contains("Round status:\nClosed", host.Run("select Round 1"));

				// The switch saves at once: the store and the log are checked without pressing any
				// save button.
				Assert.Contains("Round status:\nOpen", host.Run("toggle switchRoundOpen"));
				Assert.True((bool)Round("8201")["open"]);
				Assert.Equal("Round opened for scoring", (string)Log[0]["text"]);

				host.Run("back");
				// Opening the round again reloads its status, which shows the change was kept.
				Assert.Contains("Round status:\nOpen", host.Run("select Round 1"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void EditAScoreAsManager()
		{
			using (var host = OpenEvent())
			{
				Override(host, "Scores", "Round 2");
				Assert.Contains("(EventScorePage)", host.Run("select Alex Rivera"));
				host.Run("tap 1.Score");
				Assert.Contains("1. Alex Rivera | [Score 5]", host.Run("tap 5"));

				// The score is looked up in the store by the golfer's round id and hole 1, and the
				// log records it going from 0 to 5.
				Assert.Equal(5, ServerApp.Store.Score(Scoring.GolferRoundId(Round("8202"), "72001"), 1));
				Assert.Equal("Alex Rivera: hole 1 score 0 to 5", (string)Log[0]["text"]);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ChangeASeed()
		{
			using (var host = OpenEvent())
			{
				Assert.Contains("(EventManagerOverrideSeedsPage)", Override(host, "Seeds", "Round 2"));
				host.Run("select Jordan Lee");
				Assert.Contains("Jordan Lee | iWR: 74.2 | Seed: 3", host.Run("pick pkrSeed 3"));
				Assert.Contains("(EventManagerOverrideRoundsPage)", host.Run("tap Done"));

				// Seeds are stored per round as strings, keyed by golfer id.
				Assert.Equal("3", (string)Round("8202")["seeds"]["72002"]);
				Assert.Equal("Jordan Lee: seed 2 to 3", (string)Log[0]["text"]);
				Assert.Contains("Jordan Lee | iWR: 74.2 | Seed: 3", host.Run("select Round 2"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ChangeEligibility()
		{
			using (var host = OpenEvent())
			{
				Assert.Contains("(EventManagerOverrideEligibilityPage)", Override(host, "Eligibility", "Round 3"));
				host.Run("select Sam Ortiz");
				host.Run("pick pkrEligibility WD - Withdrew");
				// Withdrawing a golfer brings up a Marker Assignments alert, which must be
				// answered before the round list returns.
				Assert.Contains("alert: Marker Assignments", host.Run("tap Done"));
				Assert.Contains("(EventManagerOverrideRoundsPage)", host.Run("answer OK"));

				Assert.Equal("WD", (string)Round("8203")["eligibility"]["72003"]);
				Assert.Equal("Sam Ortiz: eligibility ELG to WD", (string)Log[0]["text"]);
				Assert.Contains("Sam Ortiz | Desert Vista | WD", host.Run("select Round 3"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ReviewAndRefreshTheEventLog()
		{
			using (var host = OpenEvent())
			{
				var screen = host.Run("select Event Log");
				Assert.Contains("Round | Rnd 1 | ", screen);
				Assert.Contains("Round closed for scoring | Morgan Hale (manager@example.com)", screen);
				// Searching filters the log to matching entries, so the round-closed entry drops
				// out.
				Assert.DoesNotContain("Round closed", host.Run("type search eligibility"));

				// Another manager's change, made while the log is open, shows on a refresh.
				lock (ServerApp.Store.Lock)
					Log.Insert(0, new JsonObject { ["date"] = DateTime.Now.ToString("s"), ["type"] = "Seed", ["user"] = "Dana Brooks", ["email"] = "coach@example.com", ["text"] = "Sam Ortiz: seed 1 to 2", ["round"] = "2" });
				// The entry above was added under the store's lock so it doesn't overlap the
				// server's own use of the log. The refresh also clears the search box, so the
				// round-closed entry comes back next to the new one.
				screen = host.Run("refresh");
				Assert.Contains("entry search: <Search event log>", screen);
				Assert.Contains("Seed | Rnd 2 | ", screen);
				Assert.Contains("Sam Ortiz: seed 1 to 2 | Dana Brooks (coach@example.com)", screen);
				Assert.Contains("Round closed for scoring", screen);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ManagerItemsShowOnlyToManagersAndOverridesNeedConsent()
		{
			using (var host = TestApp.LogIn("golfer@example.com", "birdie1"))
			{
				host.Run("select Find an Event");
				var screen = host.Run("select Manager Seeded Invitational");
				Assert.Contains("Leaderboard", screen);
				Assert.DoesNotContain("Manager Overrides", screen);
				Assert.DoesNotContain("Event Log", screen);
			}
			using (var host = OpenEvent())
			{
				host.Run("select Manager Overrides");
				// Declining the consent prompt returns to the event page without opening any
				// override.
				Assert.Contains("(EventPage)", host.Run("answer No"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ScoringOnAClosedRoundIsRefusedEvenToTheManager()
		{
			using (var host = OpenEvent())
			{
				host.Run("select Edit");
				host.Run("select Rounds");
				host.Run("select Round 3");
				// Round 3 starts open in this test, so the toggle closes it.
				Assert.Contains("Round status:\nClosed", host.Run("toggle switchRoundOpen"));
				Assert.False((bool)Round("8203")["open"]);
				// Three backs climb from the round page through Rounds and Edit to the event page.
				host.Run("back");
				host.Run("back");
				host.Run("back");

				Override(host, "Scores", "Round 3");
				host.Run("select Alex Rivera");
				Assert.Contains("alert: Scoring Closed", host.Run("tap 1.Score"));
				// A refused score is not stored, so hole 1 stays at 0.
				Assert.Equal(0, ServerApp.Store.Score(Scoring.GolferRoundId(Round("8203"), "72001"), 1));
			}
		}

		[Fact]
		public void DuplicateSeedsAndUnchangedEligibilityAreNotSaved()
		{
			using (var host = OpenEvent())
			{
				// The log count is taken first because neither of the refused changes below may
				// add an entry.
				int logged = Log.Count;
				Override(host, "Seeds", "Round 2");
				host.Run("select Jordan Lee");
				host.Run("pick pkrSeed 1");
				// Giving a golfer a seed already held on the same team trips the duplicate check
				// when Done is pressed.
				Assert.Contains("alert: Seeding Error | Please ensure team Mesa Ridge does not have duplicate seeds.", host.Run("tap Done"));
				host.Run("answer OK");
				Assert.Contains("(EventManagerOverrideRoundsPage)", host.Run("tap Cancel"));
				// Cancel discards the pick, so the stored seed never becomes the duplicate value.
				Assert.NotEqual("1", (string)Round("8202")["seeds"]["72002"]);

				host.Run("back");
				host.Run("select Eligibility");
				host.Run("select Round 3");
				// Pressing Done with nothing changed saves nothing, skips the alert and adds no
				// log entry.
				var screen = host.Run("tap Done");
				Assert.Contains("(EventManagerOverrideRoundsPage)", screen);
				Assert.DoesNotContain("Marker Assignments", screen);
				Assert.Equal(logged, Log.Count);
				Assert.Empty(host.Errors);
			}
		}
	}
}
