/*
 * Checks that the splash screen shows both buttons, that each opens its page, and that back
 * returns to the splash.
 */
using Xunit;

namespace CYDEVEX.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashOpensLogInAndSignUpAndBackReturns()
        {
            using (var host = TestApp.Start())
            {
                Assert.Contains("(SplashPage)", host.Text);
                Assert.Contains("[Log In]", host.Text);
                Assert.Contains("[Sign Up]", host.Text);

                Assert.Contains("(LogInPage)", host.Run("tap Log In"));
                // Back must restore the splash so Sign Up can be tapped next.
                Assert.Contains("(SplashPage)", host.Run("back"));
                Assert.Contains("(SignUpLogInPage)", host.Run("tap Sign Up"));
                Assert.Empty(host.Errors);
            }
        }
    }
}
