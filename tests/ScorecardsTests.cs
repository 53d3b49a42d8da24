/*
 * Exercises scorecards, attest and the secure unlock page on three stored events, checking screens
 * against the store entries they read and write. Round reaches into the store for an event's
 * round. Tests use it both to read what a tap wrote and to change data before opening a page,
 * restoring that data in finally. OpenScorecards goes to the golfer's group page, where a tap on a
 * row opens that golfer's card as a carousel. Tests that check an entry is absent first remove any
 * leftover from earlier tests and put it back afterwards.
 */
using System.Linq;
using System.Text.Json.Nodes;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
    /// <summary>
    /// Scorecards and attest (jobs 23 to 26 and 34), on the events Scorecard Classic (handicaps, pace,
    /// exchanged cards; round 1 complete, round 2 without hole 18, a contest on hole 16), Scorecard Best
    /// Ball (exchanged cards; Harper / Ellis's card complete) and Scorecard Secure Open (secure golfer
    /// scoring; holes 1 and 2 of its pairing locked).
    /// </summary>
    public class ScorecardsTests
    {
        /// <summary>
        /// Looks the event up by id and returns the round at the zero-based index, so 0 is round 1.
        /// Tests change the returned object to set up data and put it back in finally.
        /// </summary>
        static JsonObject Round(string eventId, int index) => ServerApp.Store.Find("events", "event_id", eventId)["rounds"][index].AsObject();

        /// <summary>Logs in and opens the event's home page.</summary>
        static HostApp OpenEvent(string email, string password, string eventName)
        {
            var host = TestApp.OpenEvent(email, password, eventName);
            Assert.Contains("(EventPage)", host.Text);
            return host;
        }

        /// <summary>As the golfer Quinn Harper: Score Round, the round, then the group: its score page.</summary>
        static HostApp OpenScorecards(string round)
        {
            // Logs in as the golfer and picks Score Round, then the named round, then group 1.
            var host = OpenEvent("card.golfer@example.com", "card1", "Scorecard Classic");
            host.Run("select Score Round");
            host.Run("select " + round);
            Assert.Contains("(EventScorePage)", host.Run("select 1"));
            return host;
        }

        [Fact]
        public void GolfersScorecardsShowTheStoredScoresGrossNetAndPace()
        {
            using (var host = OpenScorecards("Round 1"))
            {
                var gross = host.Run("select Quinn Harper");
                // The card is a carousel of three pages: gross, then net, then pace.
                Assert.Contains("carousel: page 1 of 3", gross);
                Assert.Contains("Rnd1, Blue 71.2/128", gross);
                Assert.Contains("9. 9 | 525 | 5 | 6", gross);
                // After Total come the yardage, par and gross score on separate lines, so one
                // match across four lines checks them in that order.
                Assert.Matches(@"Total\n6821\n72\n76\n", gross);

                var net = host.Run("swipe");
                // With a course handicap of 9, the net total is the gross 76 less 9, which is 67.
                Assert.Contains("Course Handicap: 9", net);
                Assert.Contains("Net", net);
                Assert.Matches(@"Total\n6821\n72\n67\n", net);

                var pace = host.Run("swipe");
                Assert.Contains("carousel: page 3 of 3", pace);
                // On the pace page each hole row ends with a time.
                Assert.Contains("1. 1 | 380 | 4 | 12:30", pace);
                Assert.Contains("9. 18 | 560 | 5 | 15:10", pace);

                Assert.Contains("(EventScorePage)", host.Run("back"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void SigningMyCompleteScorecard()
        {
            using (var host = OpenScorecards("Round 1"))
            {
                host.Run("select Quinn Harper");
                Assert.Contains("alert: Scorecard Attest", host.Run("tap Tap to Attest"));
                // Signing takes two alerts: Attest confirms, then OK closes the success alert.
                Assert.Contains("alert: Congratulations! | Your scorecard has been signed.", host.Run("answer Attest"));
                var card = host.Run("answer OK");
                Assert.DoesNotContain("Tap to Attest", card);
                Assert.Contains("Quinn Harper (tap)", card);
                // The signature is stored in round 1's round_attests under key 76001.
                Assert.True((bool)Round("7601", 0)["round_attests"]["76001"]["is_attested"]);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void ASessionEndedElsewhereSignsNothingAndLeavesNoWaitPopup()
        {
            // Ended while a pull to refresh fetches the round's scoring: its wait popup closes.
            using (var host = OpenScorecards("Round 1"))
            {
                host.Run("select Quinn Harper");
                // EndSessionAt runs the refresh and ends the session at the named request. The
                // screen it returns holds the security alert.
                Assert.Contains("Security Alert", TestApp.EndSessionAt(host, "refresh", "GetEventGolferRoundScoring", "card.golfer@example.com"));
                var screen = host.Run("answer OK");
                Assert.Contains("(LogInPage)", screen);
                // Answering the alert lands on the login page with no wait popup left over it.
                Assert.DoesNotContain("(WaitPage)", screen);
                Assert.Empty(host.Errors);
            }

            // Ended before signing a complete card: it is not reported signed.
            var attests = Round("7601", 0)["round_attests"]?.AsObject();
            var signed = attests?["76001"];
            // With no round_attests object, attests and signed are both null, and nothing is
            // removed or restored.
            attests?.Remove("76001");
            try
            {
                using (var host = OpenScorecards("Round 1"))
                {
                    host.Run("select Quinn Harper");
                    // A new session for the same user ends the app's session before Attest is
                    // tapped.
                    ServerApp.Store.Open(ServerApp.Store.User("card.golfer@example.com"));
                    host.Run("tap Tap to Attest");
                    var screen = host.Run("answer Attest");
                    Assert.Contains("Security Alert", screen);
                    // The OK answer is appended so the checks cover both screens.
                    screen += host.Run("answer OK");
                    Assert.DoesNotContain("Congratulations", screen);
                    Assert.DoesNotContain("(WaitPage)", screen);
                    Assert.Null(Round("7601", 0)["round_attests"]?["76001"]);
                    Assert.Empty(host.Errors);
                }
            }
            finally
            {
                // signed is non-null only when attests is, so the restore never writes into a null
                // object.
                if (signed != null)
                    attests["76001"] = signed;
            }
        }

        [Fact]
        public void ScorecardHeadersReadDatesOnThe10thTo13th()
        {
            TestApp.EnsureServer();
            var classic = Round("7601", 0);
            var bestBall = Round("7602", 0);
            // The original dates are kept in a tuple and restored in finally, whatever the asserts
            // do.
            var dates = ((string)classic["date"], (string)bestBall["date"]);
            // The stored dates carry ordinal day suffixes. The header shows start time, short
            // weekday, day, short month and year.
            classic["date"] = "Saturday, October 10th, 2026";
            bestBall["date"] = "Friday, March 13th, 2026";
            try
            {
                using (var host = OpenScorecards("Round 1"))
                {
                    Assert.Contains("8:00 AM Sat 10 Oct 2026", host.Run("select Quinn Harper"));
                    Assert.Empty(host.Errors);
                }
                using (var host = OpenEvent("card.golfer@example.com", "card1", "Scorecard Best Ball"))
                {
                    host.Run("select Score Round");
                    host.Run("select Quinn Harper");
                    // The team card reads its date from the Best Ball event's round.
                    Assert.Contains("11:00 AM Fri 13 Mar 2026", host.Run("select Harper / Ellis"));
                    Assert.Empty(host.Errors);
                }
            }
            finally
            {
                classic["date"] = dates.Item1;
                bestBall["date"] = dates.Item2;
            }
        }

        [Fact]
        public void AScorecardNamesWhoScoredIt()
        {
            using (var host = OpenScorecards("Round 2"))
            {
                // The logged-in golfer enters 5 for row 2 on the current hole, so the other
                // golfer's card names the logged-in golfer under Scored by.
                host.Run("tap 2.Score");
                host.Run("tap 5");
                Assert.Contains("Scored by\nQuinn Harper", host.Run("select Rowan Ellis"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void SigningIsRefusedForACardWithAHoleMissingAndForAnotherGolfersCard()
        {
            using (var host = OpenScorecards("Round 2"))
            {
                host.Run("select Quinn Harper");
                // Round 2 has no score on hole 18, so attest stops at the incomplete-card alert
                // and round_attests stays absent.
                Assert.Contains("alert: Incomplete Scorecard", host.Run("tap Tap to Attest"));
                host.Run("answer OK");
                Assert.Null(Round("7601", 1)["round_attests"]);

                host.Run("back");
                var other = host.Run("select Rowan Ellis");
                Assert.Contains("Rowan Ellis", other);
                // Another golfer's card has no attest button at all.
                Assert.DoesNotContain("Tap to Attest", other);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void FourBallTeamsScorecardShowsItsBestBallScoresAndIsSigned()
        {
            using (var host = OpenEvent("card.golfer@example.com", "card1", "Scorecard Best Ball"))
            {
                host.Run("select Score Round");
                // On this event, selecting the golfer opens the four-ball page, and the team row
                // there opens the team card.
                Assert.Contains("(EventScoreFourBallPage)", host.Run("select Quinn Harper"));
                var card = host.Run("select Harper / Ellis");
                Assert.Contains("(EventTeamScorecardPage)", card);
                Assert.Contains("Rnd1, 71.2/128", card);
                // The hole 3 row reads yardage 165, par 3 and team score 2. Below it, the Out line
                // reads yardage 3384, par 36 and team score 35.
                Assert.Contains("3. 3 | 165 | 3 | 2", card);
                Assert.Matches(@"Out\n3384\n36\n35\n", card);
                host.Run("tap Tap to Attest");
                Assert.Contains("alert: Congratulations! | Your team’s scorecard has been attested.", host.Run("answer Attest"));
                // A team signature goes under its own key in the same round's round_attests.
                Assert.True((bool)Round("7602", 0)["round_attests"]["76013"]["is_attested"]);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void ATeamRoundWithoutItsFirstGolfersRoundGetsNoPage()
        {
            TestApp.EnsureServer();
            // Moss is in no pairing: the team's round has Quill only.
            var golfers = Round("7602", 0)["pairings"][0]["event_golfer_ids"].AsArray();
            // Removes the first golfer of the first pairing. The finally block inserts that id
            // back at index 0.
            golfers.RemoveAt(0);
            try
            {
                using (var host = OpenEvent("card.golfer@example.com", "card1", "Scorecard Best Ball"))
                {
                    host.Run("select Score Round");
                    host.Run("select Quinn Harper");
                    var screen = host.Run("select Moss / Quill");
                    // The team's row leaves the app on the team scorecards list, not stuck on a
                    // wait popup.
                    Assert.Contains("(EventTeamScorecardsPage)", screen);
                    Assert.DoesNotContain("(WaitPage)", screen);
                    Assert.Empty(host.Errors);
                }
            }
            finally
            {
                golfers.Insert(0, 76011);
            }
        }

        [Fact]
        public void ManagerUnlocksALockedHoleOfAPairing()
        {
            using (var host = OpenEvent("card.official@example.com", "card2", "Scorecard Secure Open"))
            {
                Assert.Contains("(EventPairingsPage)", host.Run("select Unlock Scores"));
                // Row 1's page starts on hole 1, which is locked, so Unlock is enabled.
                var hole1 = host.Run("select 1");
                Assert.Contains("(EventAttestPage)", hole1);
                Assert.Contains("[Unlock]\n", hole1);
                // After Unlock the button is disabled and the pairing's attest entry for hole 1
                // becomes "0". The entry index is the hole less one.
                Assert.Contains("[Unlock] (disabled)", host.Run("tap btnUnlock"));
                Assert.Equal("0", (string)Round("7603", 0)["pairings"][0]["attest"][0]);

                host.Run("tap btnHole");
                Assert.Contains("[Unlock]\n", host.Run("pick pkrHole Hole 2"));
                host.Run("tap btnHole");
                // Hole 3 was never locked, so there is nothing to unlock.
                Assert.Contains("[Unlock] (disabled)", host.Run("pick pkrHole Hole 3"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void ManagerWhoIsAListedGolferLocksOnlyFullyScoredHolesOfOwnPairing()
        {
            using (var host = OpenEvent("card.lock@example.com", "card3", "Scorecard Secure Open"))
            {
                host.Run("select Unlock Scores");
                host.Run("select 1");
                host.Run("tap btnHole");
                // Hole 4 is not fully scored, so Attest is disabled. Hole 3 is, so Attest locks it
                // and stores "1" at index 2.
                Assert.Contains("[Attest] (disabled)", host.Run("pick pkrHole Hole 4"));
                host.Run("tap btnHole");
                Assert.Contains("[Attest]\n", host.Run("pick pkrHole Hole 3"));
                Assert.Contains("[Attest] (disabled)", host.Run("tap Attest"));
                Assert.Equal("1", (string)Round("7603", 0)["pairings"][0]["attest"][2]);

                // An attest row opens that golfer's scorecard.
                var card = host.Run("select Rowan Ellis");
                // The card opened from an attest row is that golfer's scorecard, showing a 4 on
                // hole 3.
                Assert.Contains("(EventScorecardPage)", card);
                Assert.Contains("3. 3 | 165 | 3 | 4", card);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void TheUnlockPageRefreshesOncePerIntervalAfterLeavingAndComingBack()
        {
            using (var host = OpenEvent("card.official@example.com", "card2", "Scorecard Secure Open"))
            {
                host.Run("select Unlock Scores");
                host.Run("select 1");
                host.Run("select Rowan Ellis");
                Assert.Contains("(EventAttestPage)", host.Run("back"));
                // Coming back must not start a second timer. Over 31 seconds, just past one
                // interval, exactly one scoring request is counted.
                Assert.Equal(1, TestApp.CountRequests(host, "wait 31000", "GetEventGolferRoundScoring"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void AddingAHoleContestEntry()
        {
            using (var host = OpenScorecards("Round 2"))
            {
                host.Run("tap btnHole");
                host.Run("pick pkrHole Hole 16");
                // Hole Contests lists the contests on the current hole; hole 16 has closest to the
                // pin.
                Assert.Contains("1. Closest to the Pin | Par 3, 155 yards", host.Run("tap Hole Contests"));
                Assert.Contains("1. Rowan Ellis | Desert Vista | Timestamp 10:05 AM | 14.5", host.Run("select Closest to the Pin"));

                Assert.Contains("(EventHoleContestEntryPage)", host.Run("tap Add"));
                host.Run("pick pkrPlayer Quinn Harper");
                // Save stays disabled until a measurement is typed.
                Assert.StartsWith("disabled: Save", host.Run("tap Save"));
                host.Run("type txtMeasurement 6.5");
                var entries = host.Run("tap Save");
                Assert.Contains("(EventHoleContestEntriesPage)", entries);
                // The new 6.5 entry is listed above the stored 14.5. Its timestamp depends on the
                // clock, so only its shape is matched.
                Assert.Matches(@"1\. Quinn Harper \| Mesa Ridge \| Timestamp .* \| 6\.5\n  2\. Rowan Ellis", entries);
                // The stored value is the typed text, and the new entry is last in the stored list
                // whatever order the screen uses.
                Assert.Equal("6.5", (string)Round("7601", 1)["contests"][0]["entries"].AsArray().Last()["value"]);
                Assert.Empty(host.Errors);
            }
        }
    }
}
