/*
 * Drives the profile editor through the host's text commands and checks both the screens it
 * returns and the server store behind them. Each test logs in through OpenProfile, which leaves
 * the host on the edit page. It then taps, types and picks, and answers every alert before going
 * on. One account edits every field and a photo, and one changes its password. A third is used for
 * refused values, failed password checks and a two-factor round trip that ends with the feature
 * off again. Store checks run either after the host is disposed or alongside the screen checks.
 */
using System;
using System.IO;
using CYDEVEX.Server;
using StandIn.Host;
using Xunit;

namespace CYDEVEX.Tests
{
    /// <summary>
    /// The profile editor opens from the name at the top of the menu. Each job has its own user
    /// (data.json): profile.edit, profile.password and profile.twofactor (whose checks change nothing).
    /// </summary>
    public class ProfileTests
    {
        /// <summary>
        /// Logs in, opens the menu and taps the user's displayed name. The assert stops the test
        /// here if that tap lands anywhere but the edit page. The caller owns the returned host and
        /// disposes it.
        /// </summary>
        static HostApp OpenProfile(string email, string password, string name)
        {
            var host = TestApp.LogIn(email, password);
            host.Run("tap menu");
            Assert.Contains("(PrivateProfileEditPage)", host.Run("tap " + name));
            return host;
        }

        /// <summary>
        /// Changes each field, saves, and checks the values in three places: the menu header, the
        /// reopened edit page and the stored user. The stored user is looked up by the new email,
        /// so a save that kept the old address fails at the end.
        /// </summary>
        [Fact]
        public void EditMyProfile()
        {
            // The photo pick is pointed at this temporary file through the environment variable.
            // The finally block clears the variable and deletes the file, so the cancelled-pick
            // test, which expects no image, does not pick the file up.
            var photo = Path.GetTempFileName();
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            Environment.SetEnvironmentVariable("CYDEVEX_PICK_PHOTO", photo);
            try
            {
                using (var host = OpenProfile("profile.edit@example.com", "profile1", "Jesse Moreno"))
                {
                    // Each field is edited on its own page and closed with Done before the next
                    // field is tapped.
                    host.Run("tap Name");
                    host.Run("type lastName Moreno-Diaz");
                    host.Run("tap Done");
                    host.Run("tap Email");
                    host.Run("type username jesse.md@example.com");
                    host.Run("tap Done");
                    host.Run("tap Birthdate");
                    host.Run("pick birthdate 6/7/1981");
                    host.Run("tap Done");
                    host.Run("tap Graduation Year");
                    host.Run("pick graduation 1999");
                    host.Run("tap Done");
                    host.Run("tap Gender");
                    host.Run("pick gender Female");
                    host.Run("tap Done");
                    host.Run("tap Mobile Phone");
                    // Typed with dashes, the number is shown as "(623) 555-0199" on the reopened
                    // page and stored as the ten digits "6235550199".
                    host.Run("type phone 623-555-0199");
                    host.Run("tap Done");
                    host.Run("tap City");
                    host.Run("type city Chandler");
                    host.Run("tap Done");
                    host.Run("tap State");
                    // Picked by name and stored as its code: "Utah" becomes "UT".
                    host.Run("pick state Utah");
                    host.Run("tap Done");
                    Assert.Contains("(image imgProfile)", host.Run("tap Add Photo"));
                    // The policy and terms pages open over the edit page, and back returns to it
                    // before Save.
                    Assert.Contains("https://company.example/privacy-policy/policy", host.Run("tap Privacy Policy"));
                    host.Run("back");
                    Assert.Contains("Terms of Service (PrivateProfileEditWebPage)", host.Run("tap Terms of Service"));
                    host.Run("back");

                    // The success alert has to be answered before the menu can be opened again.
                    Assert.Contains("You have successfully updated your profile", host.Run("tap Save"));
                    host.Run("answer OK");
                    var menu = host.Run("tap menu");
                    Assert.Contains("Jesse Moreno-Diaz", menu);
                    Assert.Contains("jesse.md@example.com", menu);

                    var screen = host.Run("tap Jesse Moreno-Diaz");
                    foreach (var shown in new[] { "6/7/1981", "1999", "Female", "(623) 555-0199", "Chandler", "Utah" })
                        Assert.Contains(shown, screen);
                    Assert.Empty(host.Errors);
                }
                // Read after the host is disposed, and found under the new email.
                var user = ServerApp.Store.User("jesse.md@example.com");
                Assert.Equal("6235550199", (string)user["phone"]);
                Assert.Equal("UT", (string)user["state"]);
                // The stored photo address starts with the server's own image path, so the picked
                // file reached the server.
                Assert.StartsWith(ServerApp.Url + "images/profile/", (string)user["profileImage"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CYDEVEX_PICK_PHOTO", null);
                File.Delete(photo);
            }
        }

        /// <summary>The page's own phone check, the server's email checks, and a cancelled photo pick.</summary>
        [Fact]
        public void InvalidProfileValuesAreRefused()
        {
            using (var host = OpenProfile("profile.twofactor@example.com", "secure1", "Kai Dunn"))
            {
                // Run without the photo variable set, so Add Photo adds no image.
                Assert.DoesNotContain("(image imgProfile)", host.Run("tap Add Photo"));

                host.Run("tap Mobile Phone");
                host.Run("type phone 555");
                host.Run("tap Done");
                // The page's own check refuses "555" as too short. Answering the alert goes back
                // to the phone's value page, where a valid number is typed.
                Assert.Contains("Please enter a valid mobile number.", host.Run("tap Save"));
                Assert.Contains("(PrivateProfileEditValuePage)", host.Run("answer OK"));
                // The same number the two-factor test expects its code to be sent to.
                host.Run("type phone 623-555-0103");
                host.Run("tap Done");

                host.Run("tap Email");
                // A value with no "@" and domain is refused with the server's error title.
                host.Run("type username toni.webb");
                host.Run("tap Done");
                Assert.Contains("Error | Please enter a valid email address.", host.Run("tap Save"));
                host.Run("answer OK");

                host.Run("tap Email");
                host.Run("type username golfer@example.com");
                host.Run("tap Done");
                // Another account already holds this address, so this save is refused too.
                Assert.Contains("already used by another account", host.Run("tap Save"));
                host.Run("answer OK");
                Assert.Empty(host.Errors);
            }
            // Every save above was refused, so the user is still found under its original email.
            Assert.NotNull(ServerApp.Store.User("profile.twofactor@example.com"));
        }

        /// <summary>
        /// The current password has to be confirmed before the new one can be set. The new password
        /// is then proven by logging out and logging in with it on a fresh host.
        /// </summary>
        [Fact]
        public void ChangeMyPassword()
        {
            using (var host = OpenProfile("profile.password@example.com", "password1", "Toni Webb"))
            {
                host.Run("tap Password");
                host.Run("type password password1");
                Assert.Contains("(PrivateProfileEditChangePasswordPage)", host.Run("tap Continue"));
                host.Run("type password fairway22");
                host.Run("type passwordConfirm fairway22");
                Assert.Contains("Your password has been successfully changed.", host.Run("tap Save"));
                Assert.Contains("(PrivateProfileEditPage)", host.Run("answer OK"));
                host.Run("tap Close");
                host.Run("tap menu");
                // Logging out returns to the splash page.
                Assert.Contains("(SplashPage)", host.Run("select Logout"));
                Assert.Empty(host.Errors);
            }
            // A login with the new password goes straight to the first page after login.
            using (var host = TestApp.LogIn("profile.password@example.com", "fairway22"))
                Assert.Contains("(GettingStartedPage)", host.Text);
        }

        /// <summary>A wrong current password, a mismatched confirmation and a too short password.</summary>
        [Fact]
        public void PasswordChangeChecks()
        {
            using (var host = OpenProfile("profile.twofactor@example.com", "secure1", "Kai Dunn"))
            {
                host.Run("tap Password");
                host.Run("type password wrong1");
                // A wrong current password keeps the page where it is, and answering the alert
                // allows another try.
                Assert.Contains("Password is not correct.", host.Run("tap Continue"));
                host.Run("answer OK");
                host.Run("type password secure1");
                host.Run("tap Continue");

                // "abc" and "abd" differ only in their last letter, which is enough for the match
                // check. Once they match, "abc" is still refused with a generic error, as too
                // short.
                host.Run("type password abc");
                host.Run("type passwordConfirm abd");
                Assert.Contains("Passwords do not match.", host.Run("tap Save"));
                host.Run("answer OK");
                host.Run("type passwordConfirm abc");
                Assert.Contains("There was an error changing your password.", host.Run("tap Save"));
                host.Run("answer OK");
                Assert.Empty(host.Errors);
            }
            // None of the attempts reached the store: the password is still the one used to log
            // in.
            Assert.Equal("secure1", (string)ServerApp.Store.User("profile.twofactor@example.com")["password"]);
        }

        /// <summary>On: an SMS code (a wrong one is refused), Enable, then the next login asks for a code. Off: Disable, and it no longer does.</summary>
        [Fact]
        public void TurnTwoFactorOnAndOff()
        {
            using (var host = OpenProfile("profile.twofactor@example.com", "secure1", "Kai Dunn"))
            {
                host.Run("tap Two-Factor Authentication");
                // Continue sends an SMS code to the stored phone, which the page shows formatted.
                Assert.Contains("Enter the code sent to (623) 555-0103", host.Run("tap Continue"));
                // Reads the last code sent to the number in international form.
                var code = TestApp.LastCode("+16235550103");
                // Picks a code that can't be the real one: "1111" if the real code is "0000",
                // otherwise "0000".
                Assert.Contains("That's not the right code!", TestApp.TypeCode(host, "sms", code == "0000" ? "1111" : "0000"));
                Assert.Contains("(PrivateProfileEditVerifyPasswordTogglePage)", TestApp.TypeCode(host, "sms", code));
                // Only after the right code does the toggle page offer Enable.
                host.Run("tap Enable Two-Factor");
                Assert.Contains("Two-Factor Authentication has been enabled.", host.Run("tap Save"));
                Assert.Contains("(PrivateProfileEditPage)", host.Run("answer OK"));
                host.Run("tap Close");
                host.Run("tap menu");
                host.Run("select Logout");
                Assert.Empty(host.Errors);
            }
            // With two-factor on, login stops at the verification page until the newest code is
            // typed.
            using (var host = TestApp.LogIn("profile.twofactor@example.com", "secure1"))
            {
                Assert.Contains("(VerificationPage)", host.Text);
                Assert.Contains("(GettingStartedPage)", TestApp.TypeCode(host, "sms", TestApp.LastCode("+16235550103")));

                host.Run("tap menu");
                host.Run("tap Kai Dunn");
                host.Run("tap Two-Factor Authentication");
                host.Run("tap Continue");
                // Disabling needs a fresh code too: the one sent by this Continue, read again as
                // the last code.
                TestApp.TypeCode(host, "sms", TestApp.LastCode("+16235550103"));
                host.Run("tap Disable Two-Factor");
                Assert.Contains("Two-Factor Authentication has been disabled.", host.Run("tap Save"));
                host.Run("answer OK");
                host.Run("tap Close");
                host.Run("tap menu");
                host.Run("select Logout");
                Assert.Empty(host.Errors);
            }
            // Two-factor is off again, so login goes straight in. The other tests on this user
            // open the profile right after login, which needs this state.
            using (var host = TestApp.LogIn("profile.twofactor@example.com", "secure1"))
                Assert.Contains("(GettingStartedPage)", host.Text);
        }
    }
}
