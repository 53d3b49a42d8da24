using System.Linq;
using System.Text.Json.Nodes;
using CYDEVEX.Model;
using CYDEVEX.Page;
using CYDEVEX.Server;
using StandIn.Host;
using Xamarin.Forms;
using Xunit;

namespace CYDEVEX.Tests
{
	/// <summary>
	/// Sign-up (issue 7): an account made from the splash screen, and registration from the
	/// user-type list, which a user without a type reaches on logging in (data.json's
	/// signup.*@example.com users, one per test).
	/// </summary>
	public class SignupTests
	{
		static JsonObject Stored(string email) => ServerApp.Store.User(email);

		/// <summary>Types the code into the four boxes (code1..code4 or sms1..sms4).</summary>
		static HostApp LogInWithoutType(string email, string choice, string theme = null)
		{
			var host = TestApp.LogIn(email, "signup1", theme);
			Assert.Contains("(SignUpUserType)", host.Text);
			host.Run("select " + choice);
			return host;
		}

		[Fact]
		public void CreateAnAccountWithTheEmailedCode()
		{
			using (var host = TestApp.Start())
			{
				host.Run("tap Sign Up");
				host.Run("type txtEmail sam.new@example.com");
				host.Run("type txtPass secret1");
				Assert.Contains("Enter the code sent to sam.new@example.com", host.Run("tap Next"));

				Assert.Contains("(SignUpProfilePage)", TestApp.TypeCode(host, "code", TestApp.LastCode("sam.new@example.com")));
				host.Run("type txtFirstName Sam");
				host.Run("type txtLastName Newton");
				host.Run("type txtPhone (480) 555-0190");
				host.Run("pick pkrGender Male");
				var screen = host.Run("tap Next");

				Assert.Contains("(SignUpUserType)", screen);
				Assert.Contains("Parent or Spectator", screen);
				var user = Stored("sam.new@example.com");
				Assert.Equal("Newton", (string)user["last_name"]);
				Assert.Equal("4805550190", (string)user["phone"]);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void SignUpOffersLogInForAUsedEmailAndRefusesAWrongCode()
		{
			using (var host = TestApp.Start())
			{
				host.Run("tap Sign Up");
				host.Run("type txtEmail golfer@example.com");
				host.Run("type txtPass x");
				Assert.Contains("Email already Registered", host.Run("tap Next"));
				Assert.Contains("(LogInPage)", host.Run("answer Log In"));

				host.Run("back");
				host.Run("type txtEmail kit.wrong@example.com");
				host.Run("tap Next");
				var code = TestApp.LastCode("kit.wrong@example.com");
				var wrong = code == "1111" ? "2222" : "1111";
				var screen = TestApp.TypeCode(host, "code", wrong);

				Assert.Contains("That's not the right code!", screen);
				Assert.Contains("(VerificationPage)", screen);
				Assert.Null(Stored("kit.wrong@example.com"));
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void RegisterAsParentOrSpectator()
		{
			using (var host = LogInWithoutType("signup.spectator@example.com", "Parent or Spectator"))
			{
				Assert.Contains("Congratulations!", host.Text);
				Assert.Contains("(GettingStartedPage)", host.Run("answer OK"));
				Assert.Equal(4, (int)Stored("signup.spectator@example.com")["user_type"]);
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>The golfer matches the roster entry with the same last name; a later login shows the team.</summary>
		[Fact]
		public void RegisterAsAGolfer()
		{
			using (var host = LogInWithoutType("signup.golfer@example.com", "Golfer"))
			{
				host.Run("select Mesa Ridge High School");
				host.Run("pick pkrRoster Boys");
				host.Run("pick pkrYear " + System.DateTime.Today.AddYears(2).Year);
				var screen = host.Run("tap Next");
				Assert.Contains("{Jordan Lee | Golfer not Listed}", screen);
				host.Run("pick pkrGolfer Jordan Lee");
				Assert.Contains("Congratulations!", host.Run("tap Next"));
				host.Run("answer OK");
				Assert.Contains("(GettingStartedPage)", host.Text);

				var user = Stored("signup.golfer@example.com");
				Assert.Equal(1, (int)user["user_type"]);
				Assert.Equal(1002, (int)user["golfer_id"]);
				Assert.Empty(host.Errors);
			}
			using (var host = TestApp.LogIn("signup.golfer@example.com", "signup1"))
				Assert.Contains("(GettingStartedPage)", host.Text);
		}

		/// <summary>An amateur-junior league lists the school's default roster at once; a later login shows the team in the menu.</summary>
		[Fact]
		public void AnAmateurJuniorGolferRegistersOnTheSchoolRoster()
		{
			using (var host = LogInWithoutType("signup.amjunior@example.com", "Golfer", "LANLETECTheme"))
			{
				Assert.Contains("{Alex Rivera | Golfer not Listed}", host.Run("select Mesa Ridge High School"));
				host.Run("pick pkrGolfer Alex Rivera");
				Assert.Contains("Congratulations!", host.Run("tap Next"));
				Assert.Empty(host.Errors);
			}
			using (var host = TestApp.LogIn("signup.amjunior@example.com", "signup1", "LANLETECTheme"))
			{
				host.Run("tap Menu");
				Assert.Contains("(GettingStartedTeamPage)", host.Run("select Mesa Ridge High School"));
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>With no roster entry of the user's last name, the golfer is added to the roster at once.</summary>
		[Fact]
		public void AGolferWithNoMatchIsAddedToTheRoster()
		{
			using (var host = LogInWithoutType("signup.newgolfer@example.com", "Golfer"))
			{
				host.Run("select Desert Vista High School");
				host.Run("pick pkrRoster Boys");
				host.Run("pick pkrYear " + System.DateTime.Today.AddYears(1).Year);

				Assert.Contains("Congratulations!", host.Run("tap Next"));
				var golfer = ServerApp.Store.Find("golfers", "golfer_id", (int)Stored("signup.newgolfer@example.com")["golfer_id"]);
				Assert.Equal("Quinn", (string)golfer["last_name"]);
				Assert.Equal(102, (int)golfer["school_id"]);
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>A junior league has no schools to choose: its one roster is taken, then the golfer is matched.</summary>
		[Fact]
		public void AJuniorLeagueGolferRegistersOnTheLeagueRoster()
		{
			using (var host = LogInWithoutType("signup.junior@example.com", "Golfer", "BRANONORTheme"))
			{
				Assert.Contains("{Drew Walsh | Golfer not Listed}", host.Text);
				host.Run("pick pkrGolfer Drew Walsh");
				Assert.Contains("Congratulations!", host.Run("tap Next"));
				Assert.Equal(1009, (int)Stored("signup.junior@example.com")["golfer_id"]);
				Assert.Empty(host.Errors);
			}
		}

		[Fact]
		public void RegisterAsACoach()
		{
			using (var host = LogInWithoutType("signup.coach@example.com", "Coach"))
			{
				host.Run("select Desert Vista High School");
				Assert.Contains("(SignUpChooseRosters)", host.Text);
				Assert.Contains("Selected", host.Run("select Boys"));
				Assert.Contains("{Pat Morgan | Add me as a new Coach}", host.Run("tap Next"));
				host.Run("pick pkrCoach Pat Morgan");
				Assert.Contains("Congratulations!", host.Run("tap Next"));
				Assert.Contains("(GettingStartedPage)", host.Run("answer OK"));

				var user = Stored("signup.coach@example.com");
				Assert.Equal(2, (int)user["user_type"]);
				Assert.Equal(302, (int)user["coach_id"]);
				Assert.Equal("[203]", user["season_ids"].ToJsonString());
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>No AD of the school has the user's last name, so the user is added as a new AD at once.</summary>
		[Fact]
		public void RegisterAsAnAthleticDirector()
		{
			using (var host = LogInWithoutType("signup.ad@example.com", "Athletic Director"))
			{
				Assert.Contains("Congratulations!", host.Run("select Mesa Ridge High School"));
				Assert.Contains("(GettingStartedPage)", host.Run("answer OK"));

				var user = Stored("signup.ad@example.com");
				Assert.Equal(3, (int)user["user_type"]);
				Assert.Equal("Varga", (string)ServerApp.Store.Find("athletic_directors", "athletic_director_id", (int)user["athletic_director_id"])["last"]);
				Assert.Empty(host.Errors);
			}
		}

		/// <summary>A user whose phone is not verified is asked for it on the main page; the texted code verifies it.</summary>
		[Fact]
		public void VerifyMyPhoneWhenPrompted()
		{
			Xamarin.Essentials.Preferences.Set("phoneVerifyCount", 0);   // a new install
			using (var host = TestApp.LogIn("signup.phone@example.com", "signup1"))
			{
				Assert.Contains("(CapturePhonePage)", host.Text);
				host.Run("type phone (602) 555-0188");
				Assert.Contains("We will send a verification code", host.Run("tap Send Code"));
				Assert.Contains("Enter the code sent to (602) 555-0188", host.Run("answer Send via SMS"));

				var screen = TestApp.TypeCode(host, "sms", TestApp.LastCode("+16025550188"));

				Assert.DoesNotContain("(CapturePhonePage)", screen);
				Assert.Contains("(GettingStartedPage)", screen);
				var user = Stored("signup.phone@example.com");
				Assert.True((bool)user["phone_verified"]);
				Assert.Equal("6025550188", (string)user["phone"]);
				Assert.Empty(host.Errors);
			}
		}
	}
}
