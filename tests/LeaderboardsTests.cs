/*
 * Drives the app through a text host to check the event leaderboard screens against the test
 * server's seeded events. Each test opens a host with OpenLeaderboards, then sends pick, tap,
 * select and refresh commands. The text each command returns is the rendered screen, and rows are
 * checked by substring. Every scenario ends by requiring host.Errors to be empty, so an error
 * raised inside the app fails a test even when the screen looks right. PickWhileLoading holds the
 * server store's lock so that a refresh is still pending while a round is picked.
 */
using System;
using System.IO;
using System.Linq;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
	/// <summary>
	/// Leaderboards of Canyon State Invitational (7001: two finished rounds, a board of each format and
	/// a sponsor banner), Desert Duals Scramble (7002), Mesa Ridge Stroke Play (7003: its round open and
	/// scored only here), Girls Best Ball Classic (7004) and Foursomes Cup (7005: no boards), seen by
	/// Alex Rivera (golfer@).
	/// </summary>
	public class LeaderboardsTests
	{
		/// <summary>Logs in, opens the event from a list of the events page and its Leaderboard item.</summary>
		static HostApp OpenLeaderboards(string eventName, string list = null)
		{
			// The host is returned undisposed; each caller owns it and disposes it with a using
			// block.
			var host = TestApp.OpenEvent("golfer@example.com", "birdie1", eventName, list);
			host.Run("select Leaderboard");
			return host;
		}

		[Fact]
		public void EventLeaderboardsOfEveryFormatAndTheSponsorBanner()
		{
			using (var host = OpenLeaderboards("Canyon State Invitational", "Past"))
			{
				var screen = host.Text;
				Assert.Contains("carousel: page 1 of 7", screen);
				Assert.Contains("1. 1 | Jordan Lee | F | +7", screen);
				Assert.Contains("4. 4 | Sam Ortiz | F | +18", screen);
				Assert.DoesNotContain("Projected Cut", screen);

				Assert.Contains("1. 1 | Mesa Ridge | F | +15", host.Run("pick pkrLeaderboard Team"));
				Assert.Contains("1. 1 | Jordan Lee | F | 65", host.Run("pick pkrLeaderboard Stableford"));
				screen = host.Run("pick pkrLeaderboard Match Status");
				// Match Status opens its own page type instead of a row list, and the page name
				// appears in parentheses in the screen text.
				Assert.Contains("(EventLeaderboardMatchStatusPage)", screen);
				Assert.Contains("Alex Rivera (tap) | Mesa Ridge | 3 UP | Sam Ortiz (tap) | Desert Vista", screen);
				Assert.Contains("1. 1 | Mesa Ridge | 2", host.Run("pick pkrLeaderboard Match Points"));
				Assert.Contains("1. 1 | Jordan Lee | 9", host.Run("pick pkrLeaderboard Skins"));
				screen = host.Run("pick pkrLeaderboard Closest to the Pin");
				// Closest to the Pin lands on the carousel's last page, seven of seven, while the
				// default board starts on page one.
				Assert.Contains("carousel: page 7 of 7", screen);
				Assert.Contains("1. 1 | Sam Ortiz | 6", screen);

				// Tapping the banner reports the opened link by writing to standard output, so
				// Console.Out is swapped for a StringWriter. The finally block restores it even if
				// Run throws, so later output doesn't go into this writer.
				var console = Console.Out;
				var printed = new StringWriter();
				Console.SetOut(printed);
				try { host.Run("tap mobileBannerImage"); }
				finally { Console.SetOut(console); }
				Assert.Contains("open: https://sponsor.example/canyon-state", printed.ToString());
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void TheRoundPickedOnOneBoardIsSharedAndRefreshKeepsIt()
		{
			using (var host = OpenLeaderboards("Canyon State Invitational", "Past"))
			{
				// Picking Round 2 rescores the individual board, and the leader's score changes
				// from +7 over all rounds to +4.
				Assert.Contains("1. 1 | Jordan Lee | F | +4", host.Run("pick pkrRound Round 2"));
				// The refresh must reload the same round; a reload that fell back to All Rounds
				// would show different rows.
				Assert.Contains("2. 2 | Chris Nguyen | F | +7", host.Run("refresh"));

				var screen = host.Run("pick pkrLeaderboard Team");
				// The round picked on one board carries over to the next, so the Team board shows
				// its Round 2 total of +12 instead of the all-rounds +15.
				Assert.Contains("picker pkrRound: Round 2", screen);
				Assert.Contains("1. 1 | Mesa Ridge | F | +12", screen);
				Assert.Contains("1. 1 | Mesa Ridge | F | +15", host.Run("pick pkrRound All Rounds"));
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>Picks the round while the board's refresh waits for the server (its lock held), then lets the answer through.</summary>
		static string PickWhileLoading(HostApp host, string round)
		{
			// MaxWaitMs is cut to 500 so each Run gives up waiting while the server is blocked on
			// the lock. The caller's value is restored in finally.
			int wait = host.MaxWaitMs;
			host.MaxWaitMs = 500;
			try
			{
				// While this thread holds the store lock, the server can't answer the refresh, so
				// the round pick arrives while the board is still loading.
				lock (ServerApp.Store.Lock)
				{
					host.Run("refresh");
					host.Run("pick pkrRound " + round);
				}
			}
			finally { host.MaxWaitMs = wait; }
			// The lock is released by now, so show waits under the restored limit and returns the
			// screen after both loads finish.
			return host.Run("show");
		}

		[Fact]
		public void ARoundPickedWhileTheBoardIsLoadingIsLoadedAfterIt()
		{
			using (var host = OpenLeaderboards("Canyon State Invitational", "Past"))
			{
				var individual = PickWhileLoading(host, "Round 2");
				// Each contest board is first set back to All Rounds so that picking Round 1 is a
				// real change. ToList makes the lambdas run right away and in this order, since
				// Select alone is lazy and would run them only when the list is read.
				var screens = new[] { "Skins", "Match Points", "Match Status", "Closest to the Pin" }.Select(board =>
				{
					host.Run("pick pkrLeaderboard " + board);
					host.Run("pick pkrRound All Rounds");
					return PickWhileLoading(host, "Round 1");
				}).ToList();
				// The contest's rows are the same in every round; the round it passes on shows on the next board.
				var next = host.Run("pick pkrLeaderboard Individual");
				// Assert.Multiple runs every check and reports all failures together instead of
				// stopping at the first.
				Assert.Multiple(
					() => Assert.Contains("1. 1 | Jordan Lee | F | +4", individual),
					() => Assert.Contains("1. 1 | Jordan Lee | 4", screens[0]),
					() => Assert.Contains("1. T1 | Mesa Ridge | 0", screens[1]),
					() => Assert.Contains("Alex Rivera (tap) | Mesa Ridge | AS | Jordan Lee (tap)", screens[2]),
					() => Assert.DoesNotContain("Alex Rivera (tap) | Mesa Ridge | 3 UP | Sam Ortiz (tap)", screens[2]),
					() => Assert.Contains("picker pkrRound: Round 1", next));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ScrambleAndBestBallBoardsListTheFourBallTeams()
		{
			using (var host = OpenLeaderboards("Desert Duals Scramble"))
			{
				var screen = host.Text;
				Assert.Contains("picker pkrLeaderboard: Scramble", screen);
				// Teams of this format are listed by their members' joined surnames, with dashes
				// where no score exists yet.
				Assert.Contains("Rivera / Lee | - | -", screen);
				Assert.Empty(host.Errors);
			}
			using (var host = OpenLeaderboards("Girls Best Ball Classic", "Upcoming"))
			{
				Assert.Contains("picker pkrLeaderboard: Best Ball", host.Text);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void AnEventWithoutLeaderboardsShowsNone()
		{
			using (var host = OpenLeaderboards("Foursomes Cup", "Upcoming"))
			{
				var screen = host.Text;
				Assert.Contains("(EventLeaderboardsPage)", screen);
				// An event with no boards has no carousel at all, but the page itself must still
				// render without errors.
				Assert.DoesNotContain("carousel:", screen);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void AScoreEnteredInTheAppMovesTheGolferUpTheBoard()
		{
			using (var host = OpenLeaderboards("Mesa Ridge Stroke Play"))
			{
				// Before any score is entered, the golfer sits third with dashes in place of thru
				// and score.
				Assert.Contains("3. Sam Ortiz | - | -", host.Text);

				host.Run("tap Score");
				host.Run("select Sam Ortiz");
				host.Run("tap btnHole");
				host.Run("pick pkrHole Hole 1");
				host.Run("tap 3.Score");
				Assert.Contains("Sam Ortiz | [Score 3]", host.Run("tap 3"));

				host.Run("tap Leaderboard");
				// Going back to the board does not reload it by itself, so refresh is run to pick
				// up the new score. One hole played shows as thru 1 at -1 and lifts the golfer
				// from third to first.
				Assert.Contains("1. 1 | Sam Ortiz | 1 | -1", host.Run("refresh"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void DrillIntoATeamAndOneOfItsPlayers()
		{
			using (var host = OpenLeaderboards("Canyon State Invitational", "Past"))
			{
				host.Run("pick pkrLeaderboard Team");
				var screen = host.Run("select Mesa Ridge");
				Assert.Contains("(EventLeaderboardTeamPage)", screen);
				Assert.Contains("1. 1 | Jordan Lee | F | +7", screen);
				Assert.Contains("2. 2 | Alex Rivera | F | +8", screen);
				Assert.DoesNotContain("Sam Ortiz", screen);

				// Reloads leave one banner link: a tap opens it once.
				host.Run("refresh");
				host.Run("refresh");
				var console = Console.Out;
				var printed = new StringWriter();
				Console.SetOut(printed);
				try { host.Run("tap mobileBannerImage"); }
				finally { Console.SetOut(console); }
				// Splitting the output into lines and using Assert.Single fails on zero matching
				// lines and on two or more, so a link opened once per reload would be caught.
				Assert.Single(printed.ToString().Split('\n'), l => l.Contains("open: https://sponsor.example/canyon-state"));

				// A player row on the team page leads on to that player's scorecard.
				Assert.Contains("(EventScorecardPage)", host.Run("select Alex Rivera"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void APlayerRowOrAMatchGolferOpensTheScorecards()
		{
			using (var host = OpenLeaderboards("Canyon State Invitational", "Past"))
			{
				Assert.Contains("(EventScorecardPage)", host.Run("select Sam Ortiz"));
				Assert.Empty(host.Errors);
			}
			// A fresh host is opened so this check doesn't start from the scorecard page left by
			// the first one.
			using (var host = OpenLeaderboards("Canyon State Invitational", "Past"))
			{
				host.Run("pick pkrLeaderboard Match Status");
				// Only the start of the page name is matched, so any page type whose name begins
				// with EventScorecard passes.
				Assert.Contains("(EventScorecard", host.Run("tap 3.Sam Ortiz"));
				Assert.Empty(host.Errors);
			}
		}
	}
}
