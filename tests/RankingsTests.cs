/*
 * Checks the rankings page, its filters, the rating help page, the ticket gate and the other-app
 * page through the host's text commands. OpenRankings writes a league ticket into one user's
 * stored data before login. That lets the same menu path be compared for a user with a ticket and
 * one without.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
    /// <summary>
    /// Rankings of data.json "ratings" (a golfer's rating is the average score of the season's
    /// rated rounds). rankings.fan is given a league season ticket here (the payment stand-in sells
    /// none), rankings.visitor none.
    /// </summary>
    public class RankingsTests
    {
        static HostApp OpenRankings(string email, string password)
        {
            // Comes first because the store is read and changed before the login.
            TestApp.EnsureServer();
            if (email == "rankings.fan@example.com")
                lock (ServerApp.Store.Lock)
                {
                    var tickets = ServerApp.Store.User(email)["tickets"].AsArray();
                    if (tickets.Count == 0)
                        tickets.Add(new JsonObject { ["ticket_id"] = 5101, ["ticket_type"] = 0, ["ticket_for"] = 3155170, ["ticket_package_id"] = 601, ["ticket_start"] = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"), ["ticket_end"] = DateTime.Today.AddDays(180).ToString("yyyy-MM-dd") });
                }
            var host = TestApp.LogIn(email, password);
            host.Run("tap menu");
            host.Run("select Rankings");
            return host;
        }

        [Fact]
        public void LeagueRankingsWithFilters()
        {
            using (var host = OpenRankings("rankings.fan@example.com", "ranks1"))
            {
                var screen = host.Text;
                Assert.Contains("Boys, 2026-27, Individual", screen);
                // Each row begins with its list position and then the rank, and ends with the
                // rating to three decimals.
                Assert.Contains("1. 1 | Sam Ortiz | Desert Vista High School (2027) | 4 | 71.500", screen);
                // The qualifying line takes list position 4, after the top three. The
                // fourth-ranked golfer therefore sits at position 5.
                Assert.Contains("4. Top 3 qualify for the State Championship", screen);
                Assert.Contains("5. 4 | Chris Nguyen", screen);
                Assert.DoesNotContain("Taylor Reed", screen);

                Assert.Contains("(RankingFiltersPage)", host.Run("tap btnFilter"));
                // Each pick names the value shown and the one to choose. The list is read after
                // Apply.
                host.Run("pick Boys Girls");
                host.Run("pick 2026-27 2025-26");
                screen = host.Run("tap Apply");
                Assert.Contains("Girls, 2025-26, Individual", screen);
                Assert.Contains("1. 1 | Taylor Reed | Mesa Ridge High School (2027) | 2 | 79.000", screen);
                // Only one golfer is ranked for that gender and season.
                Assert.DoesNotContain("2. ", screen);

                host.Run("tap btnFilter");
                host.Run("pick 2025-26 2026-27");
                host.Run("pick Individual Team");
                screen = host.Run("tap Apply");
                Assert.Contains("Girls, 2026-27, Team", screen);
                Assert.Contains("1. 1 | Red Rock Academy | Sedona, AZ | 5 | 75.750", screen);
                Assert.Contains("2. 2 | Mesa Ridge High School | Mesa, AZ | 5 | 80.917", screen);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void HowRatingsAreCalculated()
        {
            using (var host = OpenRankings("rankings.fan@example.com", "ranks1"))
            {
                var screen = host.Run("tap icon");
                Assert.Contains("Information (RatingCalculationPage)", screen);
                Assert.Contains("average score of the golfer's rated rounds", screen);
                Assert.Contains("(RankingsPage)", host.Run("back"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void RankingsNeedALeagueTicket()
        {
            using (var host = OpenRankings("rankings.visitor@example.com", "ranks2"))
            {
                // Without a ticket, opening Rankings lands on the ticket purchase page.
                Assert.Contains("(TicketPurchasePageExtended)", host.Text);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void GetAnotherLeaguesApp()
        {
            // Logged in under another theme, the menu lists other leagues' apps.
            using (var host = TestApp.LogIn("rankings.visitor@example.com", "ranks2", "QuaraVexTheme"))
            {
                Assert.Contains("College Golf Live", host.Text);
                Assert.Contains("(GetOtherAppPage)", host.Run("select DRADADEX Golf"));
                // The host prints what an outside link opens, so Console output is captured for
                // the Get the App tap. Console.Out is put back in finally even if the tap throws.
                var console = Console.Out;
                var printed = new StringWriter();
                Console.SetOut(printed);
                try { host.Run("tap Get the App"); }
                finally { Console.SetOut(console); }
                Assert.Contains("open: https://play.google.com/store/apps/details?id=", printed.ToString());
                Assert.Empty(host.Errors);
            }
        }
    }
}
