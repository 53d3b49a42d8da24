/*
 * Scoring tests on five stored events, driven through the app host and checked against the store.
 * Open and OpenMyScoring bring the app to an event's menu item or to round 2 of the stroke event.
 * OtherPhone logs in from a second client to make the changes another user would make. With no
 * requests, it serves only to end the app's session. Round and Mark read the stored round and its
 * hole attests, to confirm what a tap wrote or removed.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
	/// <summary>
	/// Saguaro Stroke Open (7101: secure golfer scoring, hole-by-hole attest, pace of play; round 2 open),
	/// Saguaro Scramble (7102), Saguaro Four-Ball (7103), Saguaro Foursomes (7104) and Saguaro Best Ball
	/// Scramble (7105), scored by Blake Harmon (scorer@), his marker Cody Vance (marker@) and Eli Sutton
	/// (pace@, a group behind pace). Each test uses its own holes.
	/// </summary>
	public class ScoringTests
	{
		/// <summary>Logs in, opens the event from today's list and picks an item of its menu.</summary>
		static HostApp Open(string email, string password, string eventName, string item)
		{
			var host = TestApp.OpenEvent(email, password, eventName);
			host.Run("select " + item);
			return host;
		}

		/// <summary>
		/// Defaults to the scorer. Round 2 is the round open for scoring.
		/// </summary>
		static HostApp OpenMyScoring(string email = "scorer@example.com", string password = "eagle1")
		{
			var host = Open(email, password, "Saguaro Stroke Open", "Score Round");
			host.Run("select Round 2");
			return host;
		}

		/// <summary>
		/// Searches the rounds of every event for this event_round_id; First throws if none
		/// matches.
		/// </summary>
		static JsonObject Round(string id) => ServerApp.Store.List("events").SelectMany(e => e["rounds"].AsArray()).First(r => (string)r["event_round_id"] == id).AsObject();

		/// <summary>
		/// Each ?. yields null when the round has no hole_attests, no entry for the golfer or no
		/// mark for the hole. That lets a test assert that a mark is gone.
		/// </summary>
		static JsonObject Mark(string egid, int hole) => Round("8102")["hole_attests"]?[egid]?.AsArray().FirstOrDefault(a => (int)a["hole"] == hole)?.AsObject();

		/// <summary>Another phone: logs in and sends these requests ("Endpoint?query") to the server.</summary>
		static async Task OtherPhone(string email, string password, params string[] requests)
		{
			// A separate client, so its login opens a second session for the same user.
			using (var phone = new HttpClient { BaseAddress = new System.Uri(ServerApp.Url + "api/") })
			{
				var login = await phone.PostAsync("Login", new StringContent($"{{\"email\":\"{email}\",\"password\":\"{password}\"}}"));
				// The token from the login reply is sent as the api-token header on every request
				// after it.
				phone.DefaultRequestHeaders.Add("api-token", (string)JsonNode.Parse(await login.Content.ReadAsStringAsync())["token"]);
				foreach (var request in requests)
					await phone.GetStringAsync(request);
			}
		}

		[Fact]
		public void PairingsOfARoundSortSearchAndRefresh()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Stroke Open", "Pairings"))
			{
				Assert.Contains("Round 1", host.Text);
				var screen = host.Run("select Round 2");
				Assert.Contains("(EventPairingsPage)", screen);
				Assert.Contains("9:00 AM on Hole 1 | Blake Harmon | Cody Vance", screen);
				// The group behind pace shows holes played, its pace and a button for its pace
				// card.
				Assert.Contains("9:10 AM on Hole 10 | Eli Sutton | Finn Draper | Thru 3 | Pace 25:00 | [Out of Position]", screen);

				// Sorted by hole at first: a tap on the column turns the order round.
				Assert.True(screen.IndexOf("on Hole 1 |") < screen.IndexOf("on Hole 10"));
				// Tapping the sorted column again reverses it, putting hole 10 before hole 1.
				screen = host.Run("tap Hole");
				Assert.True(screen.IndexOf("on Hole 10") < screen.IndexOf("on Hole 1 |"));
				screen = host.Run("tap Time");
				Assert.True(screen.IndexOf("9:00 AM") < screen.IndexOf("9:10 AM"));

				screen = host.Run("type sbPairings Sutton");
				Assert.Contains("Eli Sutton", screen);
				Assert.DoesNotContain("Blake Harmon", screen);

				// Clearing the search brings every pairing back.
				Assert.Contains("Blake Harmon", host.Run("type sbPairings "));
				Assert.Contains("Eli Sutton", host.Run("refresh"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public async Task PaceOfPlayFromOutOfPosition()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Stroke Open", "Pairings"))
			{
				host.Run("select Round 2");
				// The button on row 2 opens that group's pace card.
				var screen = host.Run("tap 2.Out of Position");
				Assert.Contains("(EventScorecardPacePage)", screen);
				Assert.Contains("Eli Sutton, Finn Draper", screen);
				Assert.Contains("10 | 410 | 4 | 25:00", screen);
				Assert.Contains("01:15", screen);
				Assert.Empty(host.Errors);

				// A card that can't be fetched (the session ended elsewhere) is not opened.
				host.Run("back");
				// A login from another client ends the app's session, so the card can't be fetched
				// and the pairings page stays.
				await OtherPhone("scorer@example.com", "eagle1");
				Assert.Contains("(EventPairingsPage)", host.Run("tap 2.Out of Position"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public async Task PaceCardShowsAHolesTimeOnRefresh()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Stroke Open", "Pairings"))
			{
				host.Run("select Round 2");
				// Hole 17 in row 8 has no time yet.
				Assert.Contains("8. 17 | 405 | 4\n", host.Run("select 1"));
				// The marker scores holes 16 and 17 through the server, after which the refresh
				// shows a time on hole 17.
				await OtherPhone("marker@example.com", "eagle2", "UpdateEventRoundScore?roundid=810261002&hole=16&score=3", "UpdateEventRoundScore?roundid=810261002&hole=17&score=4");
				Assert.Matches(@"8\. 17 \| 405 \| 4 \| \d\d:\d\d\n", host.Run("refresh"));

				// A refresh whose call fails (the session ended elsewhere) keeps the card and closes its popup.
				await OtherPhone("scorer@example.com", "eagle1");
				var screen = host.Run("refresh");
				Assert.Contains("(EventScorecardPacePage)", screen);
				Assert.Matches(@"8\. 17 \| 405 \| 4 \| \d\d:\d\d\n", screen);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void MyGroupsScoringOpensMyOwnPairing()
		{
			using (var host = OpenMyScoring())
			{
				var screen = host.Text;
				Assert.Contains("(EventScorePage)", screen);
				Assert.Contains("Rnd 2", screen);
				Assert.Contains("Blake Harmon", screen);
				Assert.Contains("Cody Vance", screen);
				// Only the logged-in golfer's own pairing is listed.
				Assert.DoesNotContain("Eli Sutton", screen);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void EnterAHoleScoreIsStoredAndShownAgain()
		{
			using (var host = OpenMyScoring())
			{
				host.Run("tap btnHole");
				host.Run("pick pkrHole Hole 4");
				// Tapping row 1's score opens the score page, and tapping a number saves it and
				// returns.
				Assert.Contains("(ScoringPage)", host.Run("tap 1.Score"));
				Assert.Contains("Blake Harmon | [Score 6]", host.Run("tap 6"));
				// Stored for the golfer's round id at hole 4.
				Assert.Equal(6, ServerApp.Store.Score("810261001", 4));
				host.Run("tap btnHole");
				host.Run("pick pkrHole Hole 5");
				host.Run("tap btnHole");
				Assert.Contains("Blake Harmon | [Score 6]", host.Run("pick pkrHole Hole 4"));

				// Leaving and reopening the round still shows the 6, so the value comes back from
				// the server.
				host.Run("back");
				host.Run("select Round 2");
				host.Run("tap btnHole");
				Assert.Contains("Blake Harmon | [Score 6]", host.Run("pick pkrHole Hole 4"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ScrambleScoreIsSentForTheTeam()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Scramble", "Score Round"))
			{
				var screen = host.Run("select Blake Harmon");
				// In a scramble the rows are teams, and one score covers the whole team.
				Assert.Contains("Harmon / Vance | [Score 0]", screen);
				Assert.Contains("Sutton / Draper", screen);

				host.Run("tap 1.Score");
				Assert.Contains("Harmon / Vance | [Score 4]", host.Run("tap 4"));
				// One tap stores 4 on hole 1 for both members' rounds and leaves the other team's
				// round at 0.
				Assert.Equal(4, ServerApp.Store.Score("810362001", 1));
				Assert.Equal(4, ServerApp.Store.Score("810362002", 1));
				Assert.Equal(0, ServerApp.Store.Score("810362003", 1));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void FourBallScoreUpdatesTheTeamStandings()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Four-Ball", "Score Round"))
			{
				var screen = host.Run("select Blake Harmon");
				Assert.Contains("(EventScoreFourBallPage)", screen);
				// The team row shows "-" before any score and -1 after the 3.
				Assert.Contains("Harmon / Vance | -", screen);

				host.Run("tap 1.Score");
				screen = host.Run("tap 3");
				Assert.Contains("Blake Harmon | [Score 3]", screen);
				Assert.Contains("Harmon / Vance | -1", screen);
				Assert.Equal(3, ServerApp.Store.Score("810563001", 1));
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>Saguaro Foursomes (7104): Harmon and Vance are a team, Sutton and Draper on none.</summary>
		[Fact]
		public void FoursomesTeamRowKeepsItsNameAndGolfersWithNoTeamScoreAlone()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Foursomes", "Score Round"))
			{
				// Golfers on no team keep their own rows. On hole 3 the team row joins both names
				// with a bar.
				var screen = host.Run("select Blake Harmon");
				Assert.Contains("Eli Sutton | [Score 0]", screen);
				Assert.Contains("Finn Draper | [Score 0]", screen);
				host.Run("tap btnHole");
				host.Run("pick pkrHole Hole 2");
				host.Run("tap btnHole");
				Assert.Contains("Blake Harmon|Cody Vance | [Score 0]", host.Run("pick pkrHole Hole 3"));

				host.Run("tap 3.Score");
				Assert.Contains("Finn Draper | [Score 5]", host.Run("tap 5"));
				// The score for row 3 is stored only for that golfer's round.
				Assert.Equal(5, ServerApp.Store.Score("810664004", 3));
				Assert.Equal(0, ServerApp.Store.Score("810664003", 3));
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>Saguaro Best Ball Scramble (7105, secure golfer scoring): the four-ball card of a scramble round.</summary>
		[Fact]
		public void FourBallCardOfAScrambleShowsAndScoresGolfersWithNoTeam()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Best Ball Scramble", "Score Round"))
			{
				var screen = host.Text;
				Assert.Contains("(EventScoreFourBallPage)", screen);
				Assert.Contains("Eli Sutton | [Score 0]", screen);
				Assert.Contains("Harmon / Vance | [Score 0]", screen);

				host.Run("tap 2.Score");
				Assert.Contains("Finn Draper | [Score 5]", host.Run("tap 5"));
				// The same on the four-ball card: a golfer without a team is scored alone.
				Assert.Equal(5, ServerApp.Store.Score("810765004", 1));
				Assert.Equal(0, ServerApp.Store.Score("810765003", 1));
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>
		/// The first row's scorecard covers the scoring page and back brings it back; on a secure golfer-scoring
		/// event the scoring then refreshes every 30 seconds, once.
		/// </summary>
		static void OneTimedRefreshAfterComingBack(HostApp host)
		{
			// Opening row 1's card covers the scoring page, and back reveals it again.
			Assert.Contains("(EventScorecardPage)", host.Run("select 1"));
			host.Run("back");
			// A 32-second wait, just over one 30-second interval, must bring exactly one scoring
			// request. A second timer started on coming back would make it two.
			Assert.Equal(1, TestApp.CountRequests(host, "wait 32000", "GetEventGolferRoundScoring"));
			Assert.Empty(host.Errors);
		}

		[Fact]
		public void ComingBackToScoringKeepsOneTimedRefresh()
		{
			using (var host = OpenMyScoring())
				OneTimedRefreshAfterComingBack(host);
		}

		[Fact]
		public void ComingBackToFourBallScoringKeepsOneTimedRefresh()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Best Ball Scramble", "Score Round"))
				OneTimedRefreshAfterComingBack(host);
		}

		[Fact]
		public void FairwayAndPuttsAreStoredAndShownOnRefresh()
		{
			using (var host = OpenMyScoring())
			{
				host.Run("tap btnHole");
				host.Run("pick pkrHole Hole 5");
				// Tapping Fairway sets the row's fairway to 1.
				Assert.Contains("Blake Harmon | [Score", host.Run("tap 1.Fairway"));
				Assert.Contains("[Fairway 1]", host.Text);

				Assert.Contains("(PuttingPage)", host.Run("tap 1.Putts"));
				host.Run("tap 2");

				// After the refresh, hole 5 is chosen again so the row shows values read back from
				// the server.
				host.Run("refresh");
				host.Run("tap btnHole");
				var screen = host.Run("pick pkrHole Hole 5");
				Assert.Contains("Blake Harmon | [Score 0] | [Putts 2] | [Fairway 1]", screen);
				// The stored arrays are zero-based, so hole 5 is index 4. They are keyed 61001,
				// the same key Mark reads.
				Assert.Equal(2, (int)Round("8102")["putts"]["61001"][4]);
				Assert.Equal(1, (int)Round("8102")["fairways"]["61001"][4]);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void OfficialRulingIsRequestedForTheChosenHole()
		{
			using (var host = OpenMyScoring())
			{
				Assert.Contains("Confirm Need Ruling", host.Run("tap Need Official Ruling"));
				host.Run("answer Yes");
				// After Yes, a hole picker opens for the ruling, and picking hole 7 sends the
				// request.
				var screen = host.Run("pick pkrHoleOfficial Hole 7");
				Assert.Contains("Your request for an official ruling has been sent.", screen);
				// ServerApp.Printed collects the server's printed lines, which is where the notice
				// shows up.
				Assert.Contains(ServerApp.Printed, l => l.Contains("Official ruling requested by Blake Harmon on hole 7 of Saguaro Stroke Open"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void AttestTheScoreMyMarkerEntered()
		{
			using (var marker = OpenMyScoring("marker@example.com", "eagle2"))
			{
				marker.Run("tap btnHole");
				marker.Run("pick pkrHole Hole 6");
				marker.Run("tap 1.Score");
				Assert.Contains("Blake Harmon | [Score 3]", marker.Run("tap 3"));
				// The marker's entry is stored as a mark carrying the marker's name, waiting to be
				// attested.
				Assert.Equal("Cody Vance", (string)Mark("61001", 6)["marker_user"]);
			}
			using (var host = OpenMyScoring())
			{
				var screen = host.Text;
				// On opening, the golfer gets the alert for the marker's entry.
				Assert.Contains("Attest Score Alert", screen);
				Assert.Contains("Your marker \"Cody Vance\" entered a 3 on hole 6 for you.", screen);
				host.Run("tap I Attest");
				Assert.NotNull((string)Mark("61001", 6)["attested_at"]);

				// The attested hole is closed to changes.
				host.Run("back");
				host.Run("select Round 2");
				host.Run("tap btnHole");
				host.Run("pick pkrHole Hole 6");
				// Once attested, tapping the score brings the Hole Attested alert.
				Assert.Contains("Hole Attested", host.Run("tap 1.Score"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void IncorrectScoreRemovesTheMarkersEntry()
		{
			using (var marker = OpenMyScoring("marker@example.com", "eagle2"))
			{
				marker.Run("tap btnHole");
				marker.Run("pick pkrHole Hole 8");
				marker.Run("tap 1.Score");
				marker.Run("tap 9");
			}
			using (var host = OpenMyScoring())
			{
				Assert.Contains("entered a 9 on hole 8", host.Text);
				Assert.Contains("Please ask your marker to enter the correct score", host.Run("tap Incorrect Score"));
				// Incorrect Score removes the mark entirely, so Mark returns null.
				Assert.Null(Mark("61001", 8));
				host.Run("answer OK");
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public async Task OpeningTheHolePickerBringsAMarkersNewEntry()
		{
			using (var host = OpenMyScoring())
			{
				// The marker's score arrives through the server while the app stays open. Opening
				// the hole picker is what brings the new entry up.
				await OtherPhone("marker@example.com", "eagle2", "UpdateEventRoundScore?roundid=810261001&hole=9&score=4&eventGolferId=61002");
				host.Run("tap btnHole");
				Assert.Contains("Your marker \"Cody Vance\" entered a 4 on hole 9 for you.", host.Run("pick pkrHole Hole 9"));
				host.Run("tap I Attest");
				Assert.NotNull((string)Mark("61001", 9)["attested_at"]);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ClosedRoundRefusesScores()
		{
			using (var host = Open("scorer@example.com", "eagle1", "Saguaro Stroke Open", "Score Round"))
			{
				host.Run("select Round 1");
				// Round 1 is closed, so tapping a score shows Scoring Closed and the score page
				// stays shut.
				Assert.Contains("Scoring Closed", host.Run("tap 1.Score"));
				Assert.DoesNotContain("(ScoringPage)", host.Text);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void ScoringBehindPaceBringsTheOutOfPositionAlert()
		{
			using (var host = OpenMyScoring("pace@example.com", "eagle3"))
			{
				// This golfer's group is on hole 13.
				Assert.Contains("[Hole 13]", host.Text);
				host.Run("tap 1.Score");
				var screen = host.Run("tap 5");
				Assert.Contains("Out of Position Alert!", screen);
				// The score behind pace brings the alert with the time out of position, and the
				// score is still stored.
				Assert.Contains("out of position by 36:30", screen);
				Assert.Equal(5, ServerApp.Store.Score("810261003", 13));
				Assert.Empty(host.Errors);
			}
		}
	}
}
