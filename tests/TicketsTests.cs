/*
 * Drives ticket purchases through the app host and checks both the printed screens and the server
 * store. Tests log in seeded buyers and walk from Find an Event or Buy a Ticket through to
 * checkout. They assert on the alerts or pages the host prints. A purchase is confirmed by reading
 * the user's tickets array back from ServerApp.Store. Tickets.Pays is a static switch shared by
 * every test, so it is turned on only inside a try and reset in finally.
 */
using System.Linq;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
    /// <summary>Buying tickets (jobs 35 and 36). The payment stand-in declines unless a test sets Tickets.Pays.</summary>
    public class TicketsTests
    {
        /// <summary>
        /// Serializes each stored ticket to JSON text so tests can assert on fragments such as a
        /// package id. It relies on the user record having a tickets array.
        /// </summary>
        static string[] Tickets(string email) =>
            ServerApp.Store.User(email)["tickets"].AsArray().Select(t => t.ToJsonString()).ToArray();

        /// <summary>Fills the card form of SalesExpressCheckoutPage with a valid card.</summary>
        static void FillCard(HostApp host)
        {
            host.Run("type entryNumber 4111 1111 1111 1111");
            host.Run("type entryName Pat Morgan");
            host.Run("pick entryMonth 12");
            // The expiry year is three years past the current one, so the card is not expired
            // whatever year the test runs.
            host.Run("pick entryYear " + (System.DateTime.Now.Year + 3));
            host.Run("type entryCVV 123");
            host.Run("type entryZip 85201");
        }

        [Fact]
        public void EventTicketChecksTheCardAndIsDeclined()
        {
            using (var host = TestApp.LogIn("fan@example.com", "ticket1"))
            {
                host.Run("select Find an Event");
                host.Run("tap Upcoming");
                Assert.Contains("modal: Ticket Purchase (TicketPurchasePageExtended)", host.Run("select Foursomes Cup"));
                Assert.Contains("Single Event Ticket (1 person)", host.Text);

                Assert.Contains("(TicketFollowGolferPage2)", host.Run("tap Single Event Ticket"));
                host.Run("pick lstGolfers Jordan Lee");
                Assert.Contains("(SalesExpressCheckoutPage)", host.Run("tap Checkout"));

                // Each missing or wrong field is refused in turn.
                (string command, string alert)[] steps =
                {
                    (null, "Card number is a required field"),
                    ("type entryNumber 4111 1111 1111 1112", "Card number does not appear to be valid"),
                    ("type entryNumber 4111 1111 1111 1111", "Name is a required field"),
                    ("type entryName Pat Morgan", "Expiration month is a required field"),
                    ("pick entryMonth 12", "Expiration year is a required field"),
                    ("pick entryYear " + (System.DateTime.Now.Year + 3), "CVV is a required field"),
                    ("type entryCVV 123", "Zip is a required field"),
                    ("type entryZip 85201", "Your card was declined"),
                };
                // The first tap submits the empty form. Each later step supplies the field the
                // previous alert named, so the list order must match the order in which checkout
                // reports problems, one alert per tap.
                foreach (var (command, alert) in steps)
                {
                    if (command != null) host.Run(command);
                    Assert.Contains("alert: Checkout Issue | " + alert, host.Run("tap Pay Now"));
                    // The alert must be dismissed before the next tap on Pay Now.
                    host.Run("answer OK");
                }

                Assert.Contains("(SalesExpressCheckoutPage)", host.Text);
                // The final step ends in a decline, so no ticket may have been stored.
                Assert.Empty(Tickets("fan@example.com"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void FamilyPackageIsDeclinedThenPaidAndOpensEvents()
        {
            using (var host = TestApp.LogIn("family@example.com", "ticket2"))
            {
                Assert.Contains("Ticket Package Season (TicketPurchasePageExtended)", host.Run("select Buy a Ticket"));
                Assert.Contains("picker pkrSeason: 2026-27 Season", host.Text);
                Assert.Contains("Family or Multiple User Packages", host.Run("tap Continue"));
                Assert.Contains("(TicketFamilyPage)", host.Run("select Family Weekend Pass"));   // its group is "Family"
                // Back returns to the package list so the season pass can be chosen from it.
                host.Run("back");

                Assert.Contains("(TicketFamilyPage)", host.Run("select Family Season Pass"));
                host.Run("type 1.FirstName Sam");
                host.Run("type 1.LastName Quinn");
                // This member email is later looked for in the stored ticket JSON.
                host.Run("type 1.Email sam@example.com");
                Assert.Contains("(TicketFollowGolferPage2)", host.Run("tap Checkout"));
                host.Run("pick lstGolfers Taylor Reed");
                host.Run("tap Checkout");
                FillCard(host);
                Assert.Contains("Your card was declined", host.Run("tap Pay Now"));
                host.Run("answer OK");

                // Pays is static on the server, so finally restores the decline even if the
                // assertion throws, keeping later tests declined.
                try
                {
                    CYDEVEX.Server.Tickets.Pays = true;
                    Assert.Contains("Your purchase is complete and your ticket is valid from", host.Run("tap Pay Now"));
                }
                finally
                {
                    CYDEVEX.Server.Tickets.Pays = false;
                }
                // Exactly one ticket is expected, because the declined attempt before it stored
                // nothing.
                var ticket = Assert.Single(Tickets("family@example.com"));
                Assert.Contains("\"ticket_package_id\":602", ticket);
                Assert.Contains("sam@example.com", ticket);

                Assert.Contains("(GettingStartedPage)", host.Run("tap Next"));
                host.Run("select Find an Event");
                host.Run("tap Upcoming");
                // With the package bought, the event opens EventPage instead of the purchase modal
                // that a user without a ticket gets.
                Assert.Contains("(EventPage)", host.Run("select Foursomes Cup"));
                Assert.Empty(host.Errors);
            }
        }

        /// <summary>
        /// Leaving the ticket flow returns to where it started: the landing page when it was opened
        /// from the menu, the events list when it was opened from an event.
        /// </summary>
        [Fact]
        public void NotNowAndSkipCloseTheFlow()
        {
            using (var host = TestApp.LogIn("spectator@example.com", "ticket3"))
            {
                host.Run("select Buy a Ticket");
                Assert.Contains("(GettingStartedPage)", host.Run("tap Not Now"));

                host.Run("select Buy a Ticket");
                host.Run("tap Continue");
                Assert.Contains("(GettingStartedPage)", host.Run("tap Skip"));

                host.Run("select Find an Event");
                host.Run("tap Upcoming");
                host.Run("select Foursomes Cup");
                host.Run("tap Additional Ticket Packages");
                host.Run("tap Continue");
                Assert.Contains("== Events (EventsPage)", host.Run("tap Skip"));
                host.Run("select Foursomes Cup");
                Assert.Contains("== Events (EventsPage)", host.Run("tap Not Now"));
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void ScorerPackageSendsAScorerRequest()
        {
            using (var host = TestApp.LogIn("spectator@example.com", "ticket3"))
            {
                host.Run("select Find an Event");
                host.Run("tap Upcoming");
                host.Run("select Canyon State Qualifier");
                Assert.Contains("(ApprovalThankYouPage)", host.Run("tap I want to be a scorer."));
                // The request is checked by finding the email anywhere in the event's serialized
                // scorer_requests.
                Assert.Contains("spectator@example.com", ServerApp.Store.Find("events", "event_id", "7301")["scorer_requests"].ToJsonString());
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void AmateurJuniorLeaguePicksTheSchoolThenItsGolfersInTheEvent()
        {
            using (var host = TestApp.LogIn("spectator@example.com", "ticket3", "LANLETECTheme"))
            {
                host.Run("select Find an Event");
                host.Run("tap Past");
                host.Run("select Canyon State Invitational");
                var screen = host.Run("tap Single Event Ticket");
                // Under LANLETECTheme the single event ticket opens TicketFollowGolferPage with a
                // school list, rather than TicketFollowGolferPage2.
                Assert.Contains("(TicketFollowGolferPage)", screen);
                Assert.Contains("{Desert Vista High School | Mesa Ridge High School}", screen);

                host.Run("pick lstSchools Desert Vista High School");
                // Continue lists only golfers of the picked school, followed by the Golfer not
                // Listed entry.
                Assert.Contains("{Chris Nguyen | Sam Ortiz | Golfer not Listed}", host.Run("tap Continue"));
                Assert.Empty(host.Errors);
            }
        }
    }
}
