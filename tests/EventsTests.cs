using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
    /// <summary>
    /// Events of data.json (dates relative to today): past Canyon State Invitational (ticketed),
    /// today Desert Duals Scramble and Mesa Ridge Stroke Play (ticketed, free), upcoming Red Rock
    /// Secure Open (scorers only), Girls Best Ball Classic and Foursomes Cup. events.fan is a
    /// spectator without tickets, events.ad an athletic director who is no scorer or official.
    /// </summary>
    public class EventsTests
    {
        /// <summary>
        /// Both test users share the password "events1"; after the menu step the host is on the
        /// Events page, which lists today's events first.
        /// </summary>
        static HostApp OpenEvents(string email)
        {
            var host = TestApp.LogIn(email, "events1");
            host.Run("tap menu");
            host.Run("select Events");
            return host;
        }

        /// <summary>
        /// Counts list rows: lines made of leading whitespace, a number, a period, an optional
        /// asterisk and a space. For example, "  12. Practice Day 3" and "  1.* Foo" count, but
        /// "tabs: [Home]" does not.
        /// </summary>
        static int Rows(string screen) => screen.Split('\n').Count(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\s+\d+\.\*? "));

        [Fact]
        public void FindAnEvent()
        {
            using (var host = OpenEvents("events.fan@example.com"))
            {
                var screen = host.Text;
                Assert.Contains("(EventsPage)", screen);
                Assert.Contains("Desert Duals Scramble", screen);
                Assert.DoesNotContain("Foursomes Cup", screen);

                // Past and Upcoming swap the list to that kind of event.
                Assert.Contains("Canyon State Invitational", host.Run("tap Past"));
                screen = host.Run("tap Upcoming");
                Assert.Contains("Foursomes Cup", screen);
                Assert.Contains("Girls Best Ball Classic", screen);

                // Typing alone is not checked; the filter is checked once "enter" submits it.
                host.Run("type sbEvent cup");
                screen = host.Run("enter sbEvent");
                Assert.Contains("Foursomes Cup", screen);
                Assert.DoesNotContain("Girls Best Ball Classic", screen);

                host.Run("type sbEvent zzz");
                // A search with no match leaves no rows at all.
                Assert.Equal(0, Rows(host.Run("enter sbEvent")));

                // Clearing the box shows the Upcoming list again; "refresh" then returns to
                // today's events.
                Assert.Contains("Girls Best Ball Classic", host.Run("type sbEvent "));
                screen = host.Run("refresh");
                Assert.Contains("Desert Duals Scramble", screen);
                Assert.DoesNotContain("Girls Best Ball Classic", screen);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void PastEventsLoadTheNextBlockOfFiftyWhenScrolledToTheEnd()
        {
            // The 55 added events have ids 7901 to 7955 and day offsets -31 to -85. event_date and
            // event_reltime are filled in here because Store.Load works them out only for the
            // events in data.json when it loads.
            var added = Enumerable.Range(1, 55).Select(i => new JsonObject
            {
                ["event_id"] = (7900 + i).ToString(), ["event_name"] = $"Practice Day {i}", ["event_image"] = "", ["day_offset"] = -30 - i,
                ["event_reltime"] = -1, ["event_type"] = 3, ["event_date"] = DateTime.Today.AddDays(-30 - i).ToString("dddd, MMMM d, yyyy", CultureInfo.InvariantCulture),
                ["event_use_handicap"] = "0", ["event_pace"] = false, ["event_courses"] = new JsonArray(), ["event_clubs"] = new JsonArray(),
                ["event_teams"] = new JsonArray(), ["event_level"] = "", ["event_gender"] = "c", ["exchange_scorecard"] = false, ["golfers"] = new JsonArray(), ["rounds"] = new JsonArray()
            }).ToList();
            // ServerApp.Store is set only by Start, so the server must be running before the
            // events are added.
            TestApp.EnsureServer();
            // Handlers read the store under this lock, so the list is changed only while holding
            // it.
            lock (ServerApp.Store.Lock) added.ForEach(e => ServerApp.Store.List("events").Add(e));
            try
            {
                using (var host = OpenEvents("events.fan@example.com"))
                {
                    int past;
                    // The expected total comes from the store: data.json's past events plus the 55
                    // added. If data.json has one past event, past is 56, so the first page holds
                    // 50 rows and one scroll loads the last 6.
                    lock (ServerApp.Store.Lock) past = ServerApp.Store.List("events").Count(e => (int)e["event_reltime"] == -1);

                    var screen = host.Run("tap Past");
                    Assert.Equal(50, Rows(screen));
                    // Practice Day 55 is the oldest event, so it cannot be in the first block of
                    // fifty.
                    Assert.DoesNotContain("Practice Day 55", screen);

                    // A search paged to its end, then cleared: the full list still pages on.
                    host.Run("type sbEvent Canyon");
                    Assert.Equal(1, Rows(host.Run("enter sbEvent")));
                    host.Run("scroll");
                    // After the search is cleared, the unfiltered list shows its first block of 50
                    // again.
                    Assert.Equal(50, Rows(host.Run("type sbEvent ")));

                    screen = host.Run("scroll");
                    Assert.Equal(past, Rows(screen));
                    // The last row is the oldest event followed by its date, which shows that the
                    // second block reached the end of the list.
                    Assert.EndsWith("Practice Day 55 | " + added[54]["event_date"], screen.TrimEnd());
                    // Scrolling at the end of the list adds nothing.
                    Assert.Equal(past, Rows(host.Run("scroll")));
                    Assert.Empty(host.Errors);
                }
            }
            finally
            {
                // Removes the same object instances that were added, so the shared store is back
                // to data.json's events.
                lock (ServerApp.Store.Lock) added.ForEach(e => ServerApp.Store.List("events").Remove(e));
            }
        }

        [Fact]
        public void PagingStopsAtAPageWithoutEventsOfTheShownKind()
        {
            using (var host = OpenEvents("events.fan@example.com"))
            {
                // The one past event: the next page holds only today's events.
                Assert.Equal(1, Rows(host.Run("tap Past")));
                host.Run("scroll");
                // The scroll must not send a ListEvents request, and the single past row must
                // stay.
                Assert.Equal(0, TestApp.CountRequests(host, "scroll", "ListEvents"));
                Assert.Equal(1, Rows(host.Text));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void OpenAnEventsHomeAndTabs()
        {
            using (var host = OpenEvents("events.ad@example.com"))
            {
                // An athletic director opens one of today's events without a ticket; its home
                // lists four items.
                var screen = host.Run("select Desert Duals Scramble");
                Assert.Contains("(EventPage)", screen);
                Assert.Contains("Dobson Ranch Golf Course", screen);
                Assert.Contains("Event code: 7002", screen);
                foreach (var item in new[] { "1. Information and Rules", "2. Pairings", "3. Score Round", "4. Leaderboard" })
                    Assert.Contains(item, screen);

                // The selected tab is shown between asterisks and the others in brackets.
                Assert.Contains("tabs: [Home] *Pairings* [Score] [Leaderboard]", host.Run("select Pairings"));
                Assert.Contains("tabs: [Home] [Pairings] [Score] *Leaderboard*", host.Run("tap Leaderboard"));
                screen = host.Run("tap Home");
                Assert.Contains("(EventPage)", screen);
                // The tab bar appears only on the tab pages, not on the event's home.
                Assert.DoesNotContain("tabs:", screen);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void AGolferWhoMayAttestFindsAttestScoresWithOrWithoutScoring()
        {
            // Saguaro Stroke Open: secure golfer scoring; Blake Harmon, a listed golfer, scores and attests.
            using (var host = TestApp.OpenEvent("scorer@example.com", "eagle1", "Saguaro Stroke Open"))
            {
                // Attest Scores comes just before Leaderboard, as item 4 after Score Round.
                Assert.Contains("4. Attest Scores\n  5. Leaderboard", host.Text);
                Assert.Contains("tabs: [Home] [Pairings] [Score] *Attest* [Leaderboard]", host.Run("select Attest Scores"));
                var screen = host.Run("select Round 2");
                Assert.Contains("(EventPairingsPage)", screen);
                Assert.Contains("Blake Harmon | Cody Vance", screen);
                Assert.DoesNotContain("Eli Sutton", screen);

                // The search keeps to his own pairings.
                Assert.DoesNotContain("Eli Sutton", host.Run("type sbPairings Sutton"));
                screen = host.Run("type sbPairings ");
                Assert.Contains("Blake Harmon", screen);
                Assert.DoesNotContain("Eli Sutton", screen);
                Assert.Empty(host.Errors);
            }
            // A league without extended registration: a golfer who is not listed may not score, but attests.
            using (var host = TestApp.LogIn("golfer@example.com", "birdie1", "QuaraVexTheme"))
            {
                host.Run("select Find an Event");
                // Without Score Round, Attest Scores moves up to item 3.
                Assert.Contains("3. Attest Scores\n  4. Leaderboard", host.Run("select Saguaro Stroke Open"));
                Assert.Contains("tabs: [Home] [Pairings] *Attest* [Leaderboard]", host.Run("select Attest Scores"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void ATicketIsNeededBySpectatorsForTicketedEventsThatAreNotFree()
        {
            using (var host = OpenEvents("events.fan@example.com"))
            {
                // A ticketed event that is free opens straight away, even for a user without
                // tickets.
                Assert.Contains("(EventPage)", host.Run("select Mesa Ridge Stroke Play"));
                host.Run("back");
                host.Run("tap Past");
                // A ticketed past event that is not free opens the extended ticket purchase page
                // as a modal instead of the event.
                Assert.Contains("modal: Ticket Purchase (TicketPurchasePageExtended)", host.Run("select Canyon State Invitational"));
            }
            using (var host = OpenEvents("events.ad@example.com"))
            {
                host.Run("tap Past");
                // The athletic director reaches the same event without a ticket.
                Assert.Contains("(EventPage)", host.Run("select Canyon State Invitational"));
            }
        }

        [Fact]
        public void ReadAnEventsInformationAndRules()
        {
            using (var host = OpenEvents("events.ad@example.com"))
            {
                host.Run("tap Upcoming");
                host.Run("select Red Rock Secure Open");
                var screen = host.Run("select Information and Rules");
                Assert.Contains("(EventInformationPage)", screen);
                // The event's information and rules text is shown in two web views, named
                // webEventInfo and webEventRules.
                Assert.Contains("web webEventInfo: Nine holes of stroke play; only approved scorers enter scores.", screen);
                Assert.Contains("web webEventRules: USGA rules apply; scorers walk with their group.", screen);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void AskToBeAScorer()
        {
            using (var host = OpenEvents("events.ad@example.com"))
            {
                host.Run("tap Upcoming");
                var screen = host.Run("select Red Rock Secure Open");
                // Red Rock Secure Open lets only approved scorers score, so this user is not
                // offered Score Round.
                Assert.DoesNotContain("Score Round", screen);

                Assert.Contains("scorer for the Red Rock Secure Open event", host.Run("select I want to be a scorer"));
                // Request Approval leads to a thank-you page; Done closes it and returns to the
                // getting-started page with no modal left open.
                Assert.Contains("(ApprovalThankYouPage)", host.Run("tap Request Approval"));
                screen = host.Run("tap Done");
                Assert.Contains("(GettingStartedPage)", screen);
                Assert.DoesNotContain("modal:", screen);
                Assert.Empty(host.Errors);
            }
            // After the host is disposed, the server should hold the athletic director's email in
            // the scorer_requests of event 7006, Red Rock Secure Open.
            lock (ServerApp.Store.Lock)
                Assert.Contains("events.ad@example.com", ServerApp.Store.Find("events", "event_id", "7006")["scorer_requests"].AsArray().Select(r => (string)r));
        }

        [Fact]
        public void OnlyThoseWhoCannotScoreAreOfferedTheScorerRequest()
        {
            using (var host = OpenEvents("events.fan@example.com"))
            {
                host.Run("tap Upcoming");
                var screen = host.Run("select Red Rock Secure Open");
                // This user already sees Score Round, so the request to become a scorer is not
                // offered.
                Assert.Contains("Score Round", screen);
                Assert.DoesNotContain("I want to be a scorer", screen);
            }
        }

        [Fact]
        public void SchoolsAndATeamsEvents()
        {
            using (var host = TestApp.LogIn("events.fan@example.com", "events1"))
            {
                host.Run("tap menu");
                host.Run("select Schools");
                // The school search matches part of the name, ignoring case.
                var screen = host.Run("type sbSchool red");
                Assert.Contains("Red Rock Academy", screen);
                Assert.DoesNotContain("Mesa Ridge High School", screen);

                screen = host.Run("select Red Rock Academy");
                Assert.Contains("(GettingStartedTeamPage)", screen);
                Assert.Contains("Sedona AZ, 86336", screen);
                host.Run("back");
                // Going back and selecting the school again opens its team page once more.
                Assert.Contains("(GettingStartedTeamPage)", host.Run("select Red Rock Academy"));

                host.Run("select Events");
                screen = host.Run("tap Upcoming");
                // From a school, Events opens the team's events page. That page lists only events
                // the school takes part in, so Foursomes Cup is not there.
                Assert.Contains("(TeamEventsPage)", screen);
                Assert.Contains("Red Rock Secure Open", screen);
                Assert.Contains("Girls Best Ball Classic", screen);
                Assert.DoesNotContain("Foursomes Cup", screen);

                host.Run("type sbEvent secure");
                screen = host.Run("enter sbEvent");
                Assert.Contains("Red Rock Secure Open", screen);
                Assert.DoesNotContain("Girls Best Ball Classic", screen);

                // The event opened from the team's list is the same one, event 7006.
                Assert.Contains("Event code: 7006", host.Run("select Red Rock Secure Open"));
                Assert.Empty(host.Errors);
            }
        }
    }
}
