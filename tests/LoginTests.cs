/*
 * Covers login, two-factor verification, password reset, session restore and forced logout through
 * the text host and the test server. Tests begin with TestApp.LogIn or TestApp.Start.
 * Start(keepData: true) keeps the app's stored data, so a second launch sees what the previous
 * host left. Codes sent by text or email are read back with TestApp.LastCode and typed in with
 * TestApp.TypeCode. A login from another device is simulated by posting the same account's
 * credentials straight to the server's login API.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CYDEVEX.Server;
using Xunit;

namespace CYDEVEX.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LogInLandsOnTheGettingStartedPage()
        {
            using (var host = TestApp.LogIn("golfer@example.com", "birdie1"))
            {
                Assert.Contains("(GettingStartedPage)", host.Text);
                Assert.Contains("Find an Event", host.Text);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void LogInIsRefusedWithTheServersMessageOrThePagesOwnCheck()
        {
            using (var host = TestApp.LogIn("golfer@example.com", "wrong"))
            {
                Assert.Contains("The email address or password is incorrect.", host.Text);
                host.Run("answer Try Again");
                // Blanking the email field makes the page's own check refuse the login before any
                // server call, so the screen stays on the login page with an alert.
                host.Run("type txtEmail  ");
                var screen = host.Run("tap Log In");
                Assert.Contains("(LogInPage)", screen);
                Assert.Contains("alert:", screen);
            }
        }

        [Fact]
        public void AUserWithNoUserTypeChoosesOneAfterLoggingIn()
        {
            // A user who has no user type is sent to choose one instead of to the getting-started
            // page.
            using (var host = TestApp.LogIn("newuser@example.com", "newuser1"))
                Assert.Contains("(SignUpUserType)", host.Text);
        }

        [Fact]
        public void TwoFactorLogInTakesTheTextedCodeAndRefusesAWrongOne()
        {
            using (var host = TestApp.LogIn("parent@example.com", "parent1"))
            {
                Assert.Contains("(VerificationPage)", host.Text);
                var code = TestApp.LastCode("SMS code for +16025550142");
                // Whichever of 1111 or 2222 differs from the sent code is typed first. This way
                // the wrong-code path is taken even when the texted code happens to be 1111.
                Assert.Contains("That's not the right code!", TestApp.TypeCode(host, "sms", code == "1111" ? "2222" : "1111"));
                Assert.Contains("(GettingStartedPage)", TestApp.TypeCode(host, "sms", code));
            }
        }

        [Fact]
        public void PasswordResetByEmailThenLogInWithTheNewPassword()
        {
            using (var host = TestApp.Start())
            {
                host.Run("tap Log In");
                host.Run("tap Get help signing in.");
                host.Run("type txtEmail login.reset@example.com");
                host.Run("tap Request Password Reset");
                host.Run("answer OK");
                Assert.Contains("(LogInVerificationPage)", host.Text);
                // A made-up code goes in first so the refusal alert is seen before the emailed
                // code is tried.
                host.Run("type txtCode 000000");
                host.Run("tap Verify Code");
                Assert.Contains("alert:", host.Text);
                host.Run("answer OK");
                // The code sent to this address is fetched from the test server and typed into the
                // same field.
                host.Run("type txtCode " + TestApp.LastCode("Email to login.reset@example.com"));
                host.Run("tap Verify Code");
                host.Run("type txtPassword newreset1");
                host.Run("tap Update Password");
                Assert.Contains("(LogInPage)", host.Text);
            }
            // A new host logs in with the new password to show that the reset reached the server.
            using (var host = TestApp.LogIn("login.reset@example.com", "newreset1"))
                Assert.Contains("(GettingStartedPage)", host.Text);
        }

        [Fact]
        public void PasswordResetBySmsThenLogInWithTheNewPassword()
        {
            using (var host = TestApp.Start())
            {
                host.Run("tap Log In");
                host.Run("tap Get help signing in.");
                host.Run("tap Reset by text message");
                host.Run("type txtSms (480) 555-0190");
                host.Run("tap Request Password Reset");
                // Confirming the request moves the app to the page where the texted code is
                // entered.
                Assert.Contains("(VerificationPage)", host.Run("answer OK"));
                Assert.Contains("(LogInVerificationPasswordPage)", TestApp.TypeCode(host, "sms", TestApp.LastCode("SMS code for +14805550190")));
                host.Run("type txtPassword smsreset1");
                host.Run("tap Update Password");
                Assert.Contains("(LogInPage)", host.Text);
            }
            // Both reset tests change the same account. Each one therefore logs in with its own
            // new password straight after its reset, whichever test ran last.
            using (var host = TestApp.LogIn("login.reset@example.com", "smsreset1"))
                Assert.Contains("(GettingStartedPage)", host.Text);
        }

        [Fact]
        public void ASecondStartResumesTheLoginAndLogoutReturnsToTheSplash()
        {
            using (var host = TestApp.LogIn("golfer@example.com", "birdie1"))
                Assert.Contains("(GettingStartedPage)", host.Text);
            // keepData keeps the first host's stored login, so this launch resumes on the
            // getting-started page without asking for credentials.
            using (var host = TestApp.Start(keepData: true))
            {
                Assert.Contains("(GettingStartedPage)", host.Text);
                host.Run("tap menu");
                var screen = host.Run("select Logout");
                Assert.Contains("(SplashPage)", screen);
            }
            // Logging out removed the stored login, so a third launch stops at the splash page.
            using (var host = TestApp.Start(keepData: true))
                Assert.Contains("(SplashPage)", host.Text);
        }

        /// <summary>
        /// A separate HttpClient logs the same account in as if from another device. The reply is
        /// ignored; only the newer session it leaves on the server matters.
        /// </summary>
        static async Task LogInElsewhere()
        {
            using (var other = new HttpClient())
                await other.PostAsync(ServerApp.Url + "api/Login", new StringContent("{\"email\":\"login.session@example.com\",\"password\":\"session1\"}", Encoding.UTF8, "application/json"));
        }

        [Fact]
        public async Task ALoginElsewhereLogsThisSessionOutWithASecurityAlert()
        {
            using (var host = TestApp.LogIn("login.session@example.com", "session1"))
            {
                // The app learns of the other login only on its next server call, made here by the
                // Events menu item, which brings up the Security Alert.
                await LogInElsewhere();
                host.Run("tap menu");
                Assert.Contains("Security Alert", host.Run("select Events"));
                host.Run("answer OK");
                Assert.Contains("(LogInPage)", host.Text);
                // The help page is opened and left again with back, to check that the login page
                // still works after a forced logout.
                Assert.Contains("(LogInHelpPage)", host.Run("tap Get help signing in."));
                host.Run("back");
                host.Run("type txtEmail login.session@example.com");
                host.Run("type txtPass session1");
                host.Run("tap Log In");
                await LogInElsewhere();
                host.Run("tap menu");
                Assert.Contains("Security Alert", host.Run("select Getting Started"));
                host.Run("answer OK");
                Assert.Contains("(LogInPage)", host.Text);
                host.Run("type txtEmail login.session@example.com");
                host.Run("type txtPass session1");
                host.Run("tap Log In");
                // The other device logs in as the packages page makes its last call (the golfer followed).
                Assert.Contains("Security Alert", TestApp.EndSessionAt(host, "select Buy a Ticket", "FollowingGolfer", "login.session@example.com"));
                host.Run("answer OK");
                Assert.Contains("(LogInPage)", host.Text);   // no wait popup left over it
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public async Task AStoredSessionEndedElsewhereShowsTheLoginPageAtLaunch()
        {
            using (var host = TestApp.LogIn("login.session@example.com", "session1"))
                await LogInElsewhere();
            // The stored session was already ended before this launch, so the alert shows before
            // any user action.
            using (var host = TestApp.Start(keepData: true))
            {
                Assert.Contains("Security Alert", host.Text);
                host.Run("answer OK");
                Assert.Contains("(LogInPage)", host.Text);
                Assert.Empty(host.Errors);
            }
        }

        [Fact]
        public void ANewerVersionInTheStoreIsOfferedAfterLoggingIn()
        {
            // The store version comes from a process-wide environment variable. It is cleared in
            // finally, since other tests would otherwise see the update prompt too.
            Environment.SetEnvironmentVariable("CYDEVEX_STORE_VERSION", "2.0");
            try
            {
                using (var host = TestApp.LogIn("golfer@example.com", "birdie1"))
                    Assert.Contains("New Version Available", host.Text);
            }
            finally { Environment.SetEnvironmentVariable("CYDEVEX_STORE_VERSION", null); }
        }

        [Fact]
        public void GettingStartedRowsOpenFindAnEventAndBuyATicket()
        {
            using (var host = TestApp.LogIn("golfer@example.com", "birdie1"))
            {
                Assert.Contains("(EventsPage)", host.Run("select Find an Event"));
                // The menu leads back to Getting Started before the second row is tried.
                host.Run("tap menu");
                host.Run("select Getting Started");
                Assert.Contains("(TicketPurchasePageExtended)", host.Run("select Buy a Ticket"));
            }
        }
    }
}
