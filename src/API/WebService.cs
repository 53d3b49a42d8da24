/*
 * Wraps the app's calls to its scoring web service, plus one card-tokenizing call to WePay, as
 * static async methods on shared HttpClient instances. Most methods follow one path: build a JSON
 * body or query string, send it to the endpoint named by a WebRequest type, run
 * CheckDuplicateSession on the raw text, then parse the reply with a model's Parse method. The
 * login methods put the session token and SID into the shared client's default headers, so every
 * later request carries them until Logout or a duplicate session removes them. A
 * DuplicateSessionException is turned by HandleDuplicationSessionException into a logout and a
 * switch to the login page. Most other failures are swallowed and mapped to an empty result, null,
 * false or an error WebResponse, so callers must treat those values as failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Json;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Auth;
using Xamarin.Essentials;
using System.Collections;
using CYDEVEX.Model;
using CYDEVEX.Page;

namespace CYDEVEX.API
{
    public static class WebService
    {
        #region Urls

        /// <summary>
        /// Base addresses the clients can target. The value chosen as API_URL or WEPAY_URL only
        /// takes effect when the matching environment variable below is unset.
        /// </summary>
        private const string PROD = "https://golfscoring.example/";
        private const string DEV = "https://staging.golfscoring.example";
        private const string WEPAY_PROD = "https://wepayapi.com/";
        private const string WEPAY_DEV = "https://stage.wepayapi.com/";
 
        private const string API_URL = PROD; // Change to DEV for dev or PROD for production.
        private const string WEPAY_URL = WEPAY_PROD; // Change to WEPAY_DEV for dev or WEPAY_PROD for production

        /// <summary>
        /// One client shared by almost every method here. Its DefaultRequestHeaders carry the
        /// api-token and api-token-2 values set at login, so a header change affects every later
        /// request from any page. CYDEVEX_API_URL, when set, overrides API_URL at type
        /// initialization, which runs once per process; changing the variable afterwards has no
        /// effect.
        /// </summary>
        private static HttpClient client = new HttpClient() { BaseAddress = new Uri(Environment.GetEnvironmentVariable("CYDEVEX_API_URL") ?? API_URL) };
        #endregion

        #region Webservice Methods

        #region Authentication Methods

        /// <summary>
        /// Persists a session and makes it active. Nothing happens for a null or empty token. With
        /// a user, the account goes to the platform account store only when the email is non-empty,
        /// with the SID stored only when present, and User.Current is set from the user either way.
        /// The api-token header is added even when user is null, and api-token-2 only for a
        /// non-empty sid.
        /// </summary>
        [Obsolete]
        public static void LoginToStorage(User user, string token, string sid)
        {
            if (!string.IsNullOrEmpty(token))
            {
                if (user != null)
                {
                    if (!string.IsNullOrEmpty(user.Email))
                    {
                        // The email becomes the account's Username; LoginFromStorage later
                        // rebuilds User.Current from that value alone.
                        Account account = new Account() { Username = user.Email };
                        account.Properties.Add("Token", token);

                        if (!string.IsNullOrEmpty(sid))
                        {
                            account.Properties.Add("SID", sid);
                        }

                        // Saved under the league's app name. Logout and LoginFromStorage look
                        // accounts up by the same App.CurrentApp.Theme.League.AppName, so a change
                        // to that value leaves earlier saved logins out of their reach.
                        AccountStore.Create().Save(account, App.CurrentApp.Theme.League.AppName);
                    }
                    // sid is copied even when null or empty, so a login without a SID clears any
                    // SID the user object held before.
                    user.SID = sid;
                    User.Current = user;
                }

                client.DefaultRequestHeaders.Add("api-token", token);

                if (!string.IsNullOrEmpty(sid))
                {
                    client.DefaultRequestHeaders.Add("api-token-2", sid);
                }
            }
        }
        /// <summary>
        /// Restores a session saved by LoginToStorage, using the first stored account for the app
        /// name. Returns true once the headers are set and false when no account exists or anything
        /// throws. User.Current is rebuilt from the email alone, so names and other profile fields
        /// stay empty until GetUserInfo or another call fills them.
        /// </summary>
        [Obsolete]
        public static bool LoginFromStorage()
        {
            try
            {
                // The ?. guards a null result from FindAccountsForService; FirstOrDefault yields
                // null for an empty list, which falls through to the final return false.
                Account account = AccountStore.Create().FindAccountsForService(App.CurrentApp.Theme.League.AppName)?.FirstOrDefault();
                if (account != null)
                {
                    User.Current = new User() { Email = account.Username };

                    if (account.Properties.ContainsKey("SID"))
                    {
                        User.Current.SID = account.Properties["SID"];
                    }

                    // Old header values are removed first so the restored token replaces, rather
                    // than joins, any value set earlier in this process.
                    client.DefaultRequestHeaders.Remove("api-token");
                    client.DefaultRequestHeaders.Remove("api-token-2");

                    // The Token indexer throws when that property is missing. By then the old
                    // headers are gone and User.Current has been replaced, and the catch returns
                    // false with that state left as it is.
                    client.DefaultRequestHeaders.Add("api-token", account.Properties["Token"]);
                    client.DefaultRequestHeaders.Add("api-token-2", User.Current.SID);
                    return true;
                }
            }
            catch(Exception)
            {
                return false;
            }

            return false;
        }
        /// <summary>
        /// Ends the session locally only; no request goes to the server. Both auth headers are
        /// dropped from the shared client, every stored account under the app name is deleted, and
        /// the current user and ticket list are cleared. HandleDuplicationSessionException calls
        /// this before sending the user to the login page.
        /// </summary>
        [Obsolete]
        public static void Logout()
        {
            client.DefaultRequestHeaders.Remove("api-token");
            client.DefaultRequestHeaders.Remove("api-token-2");
            foreach (Account account in AccountStore.Create().FindAccountsForService(App.CurrentApp.Theme.League.AppName))
            {
                AccountStore.Create().Delete(account, App.CurrentApp.Theme.League.AppName);
            }
            // After this, methods that read User.Current, such as the score, putt and fairway
            // updates that read IsManagerOverride, throw inside their try and end in their general
            // catch.
            User.Current = null;
            UserTicket.Current = null;
        }

        /// <summary>
        /// Posts the user's login JSON. On success with a token, it copies name, SID and profile
        /// image onto the passed user. Without two-factor, the session is stored and activated at
        /// once through LoginToStorage. With two-factor, User.Current is set but the token goes
        /// only into TempToken and no header is added, so requests made before the second factor
        /// completes carry no api-token. Any exception, including a missing use_two_factor whose
        /// bool cast fails, becomes WebResponse.FromException.
        /// </summary>
        public static async Task<WebResponse> Login(User user)
        {
            WebRequest request = new WebRequest(WebRequest.Type.Login);
            try
            {
                // ToLoginJson decides which user fields are sent. The body is UTF-8 JSON, the same
                // content type every POST in this class uses.
                var content = new StringContent(user.ToLoginJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                // Checked before the WebResponse is built so that a duplicate-session reply
                // reaches the dedicated catch, which logs out and shows the login page, instead of
                // being reported as an ordinary failure. The same check follows the read in most
                // methods below.
                CheckDuplicateSession(stringResponse);

                // FromRequest interprets the reply for this request type; its Json is read below
                // only once Success is known.
                WebResponse webResponse = WebResponse.FromRequest(request, stringResponse);
                // A failed login may lack "token" and the other fields, so it is returned with the
                // server's own message before they are read.
                if (!webResponse.Success)
                    return webResponse;
                // These fields must be present in a successful reply: indexing a missing key
                // throws, and the method then returns an exception response even though the server
                // accepted the login.
                string token = (string)webResponse.Json["token"];
                string first_name = (string)webResponse.Json["first_name"];
                string last_name = (string)webResponse.Json["last_name"];
                // sid stays null unless the reply has that key, unlike token and the other fields,
                // which are read unconditionally.
                string sid = null;
                bool use_two_factor = (bool)webResponse.Json["use_two_factor"];
                string phone = (string)webResponse.Json["phone"];
                string profileImage = (string)webResponse.Json["profileImage"];

                if (webResponse.Json.ContainsKey("sid"))
                {
                    sid = (string)webResponse.Json["sid"];
                }

                // Success is already true at this point, so an empty or null token is the only
                // thing that skips storing the login. The response is still returned to the caller
                // in that case.
                if (webResponse.Success && !string.IsNullOrEmpty(token))
                {
                    user.FirstName = first_name;
                    user.LastName = last_name;
                    user.SID = sid;
                    user.ProfileImageUrl = profileImage;

                    if (!use_two_factor)
                    {
                        LoginToStorage(user, token, sid);
                    }
                    else
                    {
                        // The two-factor branch replaces User.Current with this user and resets
                        // both outcome flags, so flags left by an earlier attempt do not carry
                        // over.
                        User.Current = user;
                        User.Current.TempToken = token;
                        User.Current.Phone = phone;
                        User.Current.RequiresTwoFactor = true;
                        User.Current.TwoFactorFailed = false;
                        User.Current.TwoFactorPassed = false;
                    }
                }

                return webResponse;
            }
            catch (DuplicateSessionException dup)
            {
                // Awaited so the logout and the main-thread page switch finish before the error
                // response goes back to the caller.
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        /// <summary>
        /// Posts the account-creation JSON. When the reply succeeds with a token, the new account
        /// is logged in at once through LoginToStorage, with no two-factor step and no name or
        /// image copied onto the user.
        /// </summary>
        public static async Task<WebResponse> Create(User user)
        {
            WebRequest request = new WebRequest(WebRequest.Type.CreateUser);
            try
            {
                var content = new StringContent(user.ToCreateJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                WebResponse webResponse = WebResponse.FromRequest(request, stringResponse);
                if (!webResponse.Success)
                    return webResponse;
                // A successful reply must carry both token and sid; unlike Login, there is no key
                // check for sid, so its absence throws and returns an exception response.
                string token = (string)webResponse.Json["token"];
                string sid = (string)webResponse.Json["sid"];

                if (webResponse.Success && !string.IsNullOrEmpty(token))
                {
                    LoginToStorage(user, token, sid);
                }

                return webResponse;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        /// <summary>
        /// Unlike Create, this returns the server's response without reading a token or touching
        /// the stored session or headers.
        /// </summary>
        public static async Task<WebResponse> Register(User user)
        {
            WebRequest request = new WebRequest(WebRequest.Type.RegisterUser);
            try
            {
                var content = new StringContent(user.ToRegisterJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return WebResponse.FromRequest(request, stringResponse);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        /// <summary>
        /// Sends the password-request JSON and returns the parsed response with no local state
        /// change.
        /// </summary>
        public static async Task<WebResponse> PasswordRequest(User user)
        {
            WebRequest request = new WebRequest(WebRequest.Type.PasswordRequest);
            try
            {
                var content = new StringContent(user.ToPasswordRequestJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return WebResponse.FromRequest(request, stringResponse);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        /// <summary>
        /// Same path as PasswordRequest with the SMS variant of the body and endpoint; the result
        /// is returned as is.
        /// </summary>
        public static async Task<WebResponse> PasswordSmsRequest(User user)
        {
            WebRequest request = new WebRequest(WebRequest.Type.PasswordSmsRequest);
            try
            {
                var content = new StringContent(user.ToPasswordSmsRequestJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return WebResponse.FromRequest(request, stringResponse);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        /// <summary>
        /// A successful reset also logs the user in: the returned token and sid go through
        /// LoginToStorage exactly as in Create.
        /// </summary>
        public static async Task<WebResponse> PasswordReset(User user)
        {
            WebRequest request = new WebRequest(WebRequest.Type.PasswordReset);
            try
            {
                var content = new StringContent(user.ToPasswordResetJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                WebResponse webResponse = WebResponse.FromRequest(request, stringResponse);
                if (!webResponse.Success)
                    return webResponse;
                string token = (string)webResponse.Json["token"];
                // Same rule as Create: both token and sid must be present in a successful reply or
                // the cast throws.
                string sid = (string)webResponse.Json["sid"];

                if (webResponse.Success && !string.IsNullOrEmpty(token))
                {
                    LoginToStorage(user, token, sid);
                }

                return webResponse;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        #endregion

        #region List Methods

        /// <summary>
        /// Lists schools for a league. includeDefaultRoster adds a true flag to the league JSON
        /// only when requested; otherwise the key is left out rather than sent as false. Any
        /// failure, including a reply without a schools array, yields an empty list, so an empty
        /// result does not prove the league has no schools.
        /// </summary>
        public static async Task<IEnumerable<School>> ListSchools(League league, bool includeDefaultRoster = false)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListSchools);
            try
            {
                var json = league.ToJson();
                if(includeDefaultRoster)
                {
                    json["includeDefaultRoster"] = true;
                }

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // Indexing a missing key throws into the general catch, which returns an empty
                // list. The indexed loop keeps the server's order.
                JsonValue schools = JsonValue.Parse(stringResponse)["schools"];
                List<School> schoolList = new List<School>();

                for (int a = 0; a < schools.Count; a++)
                {
                    schoolList.Add(School.Parse(schools[a]));
                }
                return schoolList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<School>();
            }
            catch (Exception e)
            {
                return new List<School>();
            }
        }

        /// <summary>
        /// Sends only the event's id; parsing and failure handling match ListSchools.
        /// </summary>
        public static async Task<IEnumerable<School>> ListAllSchoolsForEvent(Event evt)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListAllSchoolsForEvent2);
            try
            {
                var content = new StringContent(new JsonObject() { { "event_id", evt.EventID } }.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue schools = JsonValue.Parse(stringResponse)["schools"];
                List<School> schoolList = new List<School>();

                for (int a = 0; a < schools.Count; a++)
                {
                    schoolList.Add(School.Parse(schools[a]));
                }
                return schoolList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<School>();
            }
            catch (Exception e)
            {
                return new List<School>();
            }
        }

        /// <summary>
        /// Posts the school JSON and parses the seasons array; every failure gives an empty list.
        /// </summary>
        public static async Task<IEnumerable<Season>> ListSeasons(School school)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListSeasons);
            try
            {
                var content = new StringContent(school.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                JsonValue seasons = JsonValue.Parse(stringResponse)["seasons"];
                List<Season> seasonList = new List<Season>();

                for (int a = 0; a < seasons.Count; a++)
                {
                    seasonList.Add(Season.Parse(seasons[a]));
                }

                return seasonList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Season>();
            }
            catch (Exception e)
            {
                return new List<Season>();
            }
        }

        /// <summary>
        /// Same flow as ListSeasons, keyed by the league JSON instead of a school.
        /// </summary>
        public static async Task<IEnumerable<Season>> ListJuniorSeasons(League league)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListJuniorSeasons);
            try
            {
                var content = new StringContent(league.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                JsonValue seasons = JsonValue.Parse(stringResponse)["seasons"];
                List<Season> seasonList = new List<Season>();

                for (int a = 0; a < seasons.Count; a++)
                {
                    seasonList.Add(Season.Parse(seasons[a]));
                }

                return seasonList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Season>();
            }
            catch (Exception e)
            {
                return new List<Season>();
            }
        }

        /// <summary>
        /// Both optional arguments write season_id. When both are given, defaultRosterId is written
        /// second and wins. Example: a season with id 7 plus defaultRosterId 12 sends season_id 12.
        /// With neither, the bare school JSON is sent.
        /// </summary>
        public static async Task<IEnumerable<Golfer>> ListGolfers(School school, Season season = null, int? defaultRosterId = null)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListGolfers);
            try
            {
                var schoolJson = school.ToJson();
                if (season != null)
                {
                    schoolJson["season_id"] = season.SeasonID;
                }


                if (defaultRosterId != null)
                {
                    schoolJson["season_id"] = defaultRosterId.Value;
                }

                var content = new StringContent(schoolJson.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue golfers = JsonValue.Parse(stringResponse)["golfers"];
                List<Golfer> golferList = new List<Golfer>();

                for (int a = 0; a < golfers.Count; a++)
                {
                    golferList.Add(Golfer.Parse(golfers[a]));
                }

                return golferList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Golfer>();
            }
            catch (Exception e)
            {
                return new List<Golfer>();
            }
        }

        /// <summary>
        /// season defaults to null, but its SeasonID is read unconditionally. A null season
        /// therefore throws inside the try, and the general catch returns an empty list.
        /// </summary>
        public static async Task<IEnumerable<Golfer>> ListJuniorGolfers(Season season = null)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListJuniorGolfers);
            try
            {

                var content = new StringContent(new JsonObject() { { "season_id", season.SeasonID } }.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue golfers = JsonValue.Parse(stringResponse)["golfers"];
                List<Golfer> golferList = new List<Golfer>();

                for (int a = 0; a < golfers.Count; a++)
                {
                    golferList.Add(Golfer.Parse(golfers[a]));
                }

                return golferList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Golfer>();
            }
            catch (Exception e)
            {
                return new List<Golfer>();
            }
        }

        /// <summary>
        /// Sends the whole school JSON; the int overload further down reaches the same endpoint
        /// with only school_id in the body.
        /// </summary>
        public static async Task<IEnumerable<Golfer>> ListAllGolfersForSchool(School school)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListAllGolfersForSchool);
            try
            {
                var content = new StringContent(school.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue golfers = JsonValue.Parse(stringResponse)["golfers"];
                List<Golfer> golferList = new List<Golfer>();

                for (int a = 0; a < golfers.Count; a++)
                {
                    golferList.Add(Golfer.Parse(golfers[a]));
                }

                return golferList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Golfer>();
            }
            catch (Exception e)
            {
                return new List<Golfer>();
            }
        }

        /// <summary>
        /// Takes raw ids rather than model objects and sends both school_id and season_id to the
        /// ListAllGolfersForSchool2 endpoint.
        /// </summary>
        public static async Task<IEnumerable<Golfer>> ListAllGolfersForSchool2(int schoolId, int seasonId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListAllGolfersForSchool2);
            try
            {
                var json = new JsonObject();
                json["school_id"] = schoolId;
                json["season_id"] = seasonId;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue golfers = JsonValue.Parse(stringResponse)["golfers"];
                List<Golfer> golferList = new List<Golfer>();

                for (int a = 0; a < golfers.Count; a++)
                {
                    golferList.Add(Golfer.Parse(golfers[a]));
                }

                return golferList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Golfer>();
            }
            catch (Exception e)
            {
                return new List<Golfer>();
            }
        }

        /// <summary>
        /// Id overload: same endpoint and parsing as the School overload, but the body carries
        /// school_id alone, so any other fields School.ToJson would add are not sent.
        /// </summary>
        public static async Task<IEnumerable<Golfer>> ListAllGolfersForSchool(int schoolId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListAllGolfersForSchool);
            try
            {
                var content = new StringContent(new JsonObject() { { "school_id", schoolId } }.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue golfers = JsonValue.Parse(stringResponse)["golfers"];
                List<Golfer> golferList = new List<Golfer>();

                for (int a = 0; a < golfers.Count; a++)
                {
                    golferList.Add(Golfer.Parse(golfers[a]));
                }

                return golferList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Golfer>();
            }
            catch (Exception e)
            {
                return new List<Golfer>();
            }
        }

        /// <summary>
        /// Directors come from the athletic_directors key of the reply; failures give an empty
        /// list.
        /// </summary>
        public static async Task<IEnumerable<Director>> ListDirectors(School school)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListDirectors);
            try
            {
                var content = new StringContent(school.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue directors = JsonValue.Parse(stringResponse)["athletic_directors"];
                List<Director> directorList = new List<Director>();

                for (int a = 0; a < directors.Count; a++)
                {
                    directorList.Add(Director.Parse(directors[a]));
                }

                return directorList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Director>();
            }
            catch (Exception e)
            {
                return new List<Director>();
            }
        }

        /// <summary>
        /// Same flow as ListDirectors, reading the coaches key.
        /// </summary>
        public static async Task<IEnumerable<Coach>> ListCoaches(School school)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListCoaches);
            try
            {
                var content = new StringContent(school.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue coaches = JsonValue.Parse(stringResponse)["coaches"];
                List<Coach> coachList = new List<Coach>();

                for (int a = 0; a < coaches.Count; a++)
                {
                    coachList.Add(Coach.Parse(coaches[a]));
                }

                return coachList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Coach>();
            }
            catch (Exception e)
            {
                return new List<Coach>();
            }
        }

        /// <summary>
        /// Fetches fresh metadata for one event and returns a new Event parsed from the event key.
        /// On any failure the argument itself comes back unchanged, so callers always get a usable
        /// Event but cannot tell a refresh from a fallback.
        /// </summary>
        public static async Task<Event> EventMetaData(Event evt)
        {
            WebRequest request = new WebRequest(WebRequest.Type.EventMetaData);
            try
            {
                var json = new JsonObject();
                json["event_id"] = evt.EventID;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // A reply without an event key throws here, and the original evt is returned.
                JsonValue metaData = JsonValue.Parse(stringResponse)["event"];

                return Event.Parse(metaData);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return evt;
            }
            catch (Exception e)
            {
                return evt;
            }
        }

        /// <summary>
        /// Pages through league events. range and offset are added to the league JSON as given,
        /// with no bounds checks; the server decides what they mean. Results keep server order, and
        /// any failure returns an empty list, which looks the same as running past the last page.
        /// </summary>
        public static async Task<IEnumerable<Event>> ListEvents(League league, int range, int offset = 0)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListEvents);
            try
            {
                var json = league.ToJson();
                json["range"] = range;
                json["offset"] = offset;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue events = JsonValue.Parse(stringResponse)["events"];
                List<Event> eventList = new List<Event>();

                for (int a = 0; a < events.Count; a++)
                {
                    eventList.Add(Event.Parse(events[a]));
                }

                return eventList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Event>();
            }
            catch (Exception e)
            {
                return new List<Event>();
            }
        }

        /// <summary>
        /// Builds its body from scratch, so the league id comes from the running app's theme rather
        /// than from the school; a school is always queried under the app's league.
        /// </summary>
        public static async Task<IEnumerable<Event>> ListSchoolEvents(School school, int range, int offset = 0)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListSchoolEvents);
            try
            {
                var json = new JsonObject();
                json["league_id"] = App.CurrentApp.Theme.League.LeagueID;
                json["school_id"] = school.SchoolID;
                json["range"] = range;
                json["offset"] = offset;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue events = JsonValue.Parse(stringResponse)["events"];
                List<Event> eventList = new List<Event>();

                for (int a = 0; a < events.Count; a++)
                {
                    eventList.Add(Event.Parse(events[a]));
                }

                return eventList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Event>();
            }
            catch (Exception e)
            {
                return new List<Event>();
            }
        }

        /// <summary>
        /// Search variant of ListEvents: search and offset are added to the league JSON, with no
        /// range.
        /// </summary>
        public static async Task<IEnumerable<Event>> ListEventsSearch(League league, string search, int offset)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListEventsSearch);
            try
            {
                var json = league.ToJson();
                json["search"] = search;
                json["offset"] = offset;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue events = JsonValue.Parse(stringResponse)["events"];
                List<Event> eventList = new List<Event>();

                for (int a = 0; a < events.Count; a++)
                {
                    eventList.Add(Event.Parse(events[a]));
                }

                return eventList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Event>();
            }
            catch (Exception e)
            {
                return new List<Event>();
            }
        }

        /// <summary>
        /// School search; as with ListSchoolEvents, the league id comes from App.CurrentApp rather
        /// than the school.
        /// </summary>
        public static async Task<IEnumerable<Event>> ListSchoolEventsSearch(School school, string search, int offset = 0)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListSchoolEventsSearch);
            try
            {
                var json = new JsonObject();
                json["league_id"] = App.CurrentApp.Theme.League.LeagueID;
                json["school_id"] = school.SchoolID;
                json["search"] = search;
                json["offset"] = offset;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue events = JsonValue.Parse(stringResponse)["events"];
                List<Event> eventList = new List<Event>();

                for (int a = 0; a < events.Count; a++)
                {
                    eventList.Add(Event.Parse(events[a]));
                }

                return eventList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Event>();
            }
            catch (Exception e)
            {
                return new List<Event>();
            }
        }

        #endregion

        /// <summary>
        /// Returns the server's exists flag. Every failure returns false as well, so false can mean
        /// either that no account exists or that the check itself failed.
        /// </summary>
        public static async Task<bool> UserExists(User user)
        {
            WebRequest request = new WebRequest(WebRequest.Type.UserExists);
            try
            {
                var content = new StringContent(user.ToUserExistsJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return (bool)JsonValue.Parse(stringResponse)["exists"];
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        #region Payment Methods

        // event_ is optional and was only added for a single app.
        public static async Task<IEnumerable<Package>> ListTickets(League league, Event event_ = null)
        {
            // Lists purchasable packages for a league, optionally scoped to an event whose id is
            // added to the body. Each parsed package gets the event reference, which is null
            // without one. Only when the event disables season tickets does the method also fetch
            // the user's own tickets and filter the packages.
            WebRequest request = new WebRequest(WebRequest.Type.TicketList);
            try
            {
                var json = league.ToJson();
                if (event_ != null)
                {
                    // event_id is only added for a non-null event, so league-only calls send the
                    // bare league JSON.
                    json["event_id"] = event_.EventID;
                }

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue packages = JsonValue.Parse(stringResponse)["packages"];
                // Stays false unless one of the user's tickets has a TicketForID equal to the
                // league id converted to int.
                var removeSeasonTicket = false;
                // this is only needed when an event disables season tickets, everywhere else removeSeasonTicket
                // will be false
                if (event_ != null && event_.DisableSeasonTicket == true)
                {
                    // Task.Run(...).Wait() blocks this thread until the user's tickets arrive, and
                    // ListUserTickets also replaces UserTicket.Current as a side effect.
                    // Convert.ToInt32 throws on a non-numeric LeagueID; Wait surfaces that as an
                    // AggregateException, which the general catch turns into an empty package
                    // list.
                    Task.Run(async () => {
                        var tickets = await ListUserTickets();
                        foreach (UserTicket ticket in tickets)
                        {
                            if (ticket.TicketForID == Convert.ToInt32(league.LeagueID))
                            {
                                removeSeasonTicket = true;
                            }
                        }
                    }).Wait();
                }

                List<Package> packageList = new List<Package>();

                for (int a = 0; a < packages.Count; a++)
                {
                    // With the flag false every package is kept; with it true only packages whose
                    // TypeID is 1 pass. Example: packages with TypeIDs 0, 1 and 2 all come back
                    // normally, and only the TypeID 1 package comes back when the flag is set.
                    Package p = Package.Parse(packages[a]);
                    p.Event = event_;

                    // If they have the season ticket remove all season tickets
                    if (!removeSeasonTicket || p.TypeID == 1)
                    {
                        packageList.Add(p);
                    }
                }
                return packageList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Package>();
            }
            catch (Exception e)
            {
                return new List<Package>();
            }
        }

        /// <summary>
        /// Package list keyed by the league only; unlike ListTickets, no event is attached and no
        /// filtering is done.
        /// </summary>
        public static async Task<IEnumerable<Package>> ListTicketPackages(League league)
        {
            WebRequest request = new WebRequest(WebRequest.Type.TicketPackageList);
            try
            {
                var content = new StringContent(league.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue packages = JsonValue.Parse(stringResponse)["packages"];
                List<Package> packageList = new List<Package>();

                for (int a = 0; a < packages.Count; a++)
                {
                    Package package = Package.Parse(packages[a]);
                    packageList.Add(package);
                }

                return packageList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<Package>();
            }
            catch (Exception e)
            {
                return new List<Package>();
            }
        }

        /// <summary>
        /// Asks the server for a ticket for one package. The two failure paths differ: a duplicate
        /// session yields an empty Ticket object and any other error yields null, so callers have
        /// to check for both.
        /// </summary>
        public static async Task<Ticket> RequestTicket(Package package)
        {
            WebRequest request = new WebRequest(WebRequest.Type.TicketRequest);
            try
            {
                var content = new StringContent(package.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // Ticket.Parse receives the whole reply, not a sub-key; the package reference is
                // then set on the client side, since it is not part of the parsed reply.
                Ticket ticket = Ticket.Parse(JsonValue.Parse(stringResponse));
                ticket.Package = package;

                return ticket;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new Ticket();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the ticket's JSON and returns the server result as a WebResponse; errors become
        /// FromException responses rather than propagating.
        /// </summary>
        public static async Task<WebResponse> PurchaseTicket(Ticket ticket)
        {
            WebRequest request = new WebRequest(WebRequest.Type.TicketPurchase);
            try
            {
                var content = new StringContent(ticket.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return WebResponse.FromRequest(request, stringResponse);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        #endregion

        #region WePay Methods

        /// <summary>
        /// Kept apart from client, so the api-token headers set at login are not attached to
        /// payment requests. CYDEVEX_WEPAY_URL overrides WEPAY_URL when set.
        /// </summary>
        private static HttpClient wepayClient = new HttpClient() { BaseAddress = new Uri(Environment.GetEnvironmentVariable("CYDEVEX_WEPAY_URL") ?? WEPAY_URL) };

        /// <summary>
        /// Sends the card JSON to the payment provider and wraps the reply with FromWePayRequest
        /// instead of FromRequest. The duplicate-session check still runs on that reply.
        /// </summary>
        public static async Task<WebResponse> TokenizeCard(Card card)
        {
            WebRequest request = new WebRequest(WebRequest.Type.CreateCard);

            // Added on first use only; the client is static, so adding the header on every call
            // would stack duplicate values.
            if (!wepayClient.DefaultRequestHeaders.Contains("User-Agent"))
            {
                wepayClient.DefaultRequestHeaders.Add("User-Agent", "CYDEVEX Xamarin HttpClient");
            }

            try
            {
                var content = new StringContent(card.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await wepayClient.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return WebResponse.FromWePayRequest(request, stringResponse);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return WebResponse.FromException(dup);
            }
            catch (Exception e)
            {
                return WebResponse.FromException(e);
            }
        }

        /// <summary>
        /// Fetches the logged-in user's tickets with an empty JSON body, so the user is identified
        /// only by the auth headers on the shared client. The filtered list replaces
        /// UserTicket.Current before it is returned; on failure an empty list comes back and
        /// UserTicket.Current is left as it was.
        /// </summary>
        public static async Task<IEnumerable<UserTicket>> ListUserTickets()
        {
            WebRequest request = new WebRequest(WebRequest.Type.ListUserTickets);
            try
            {
                var content = new StringContent(new JsonObject().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue tickets = JsonValue.Parse(stringResponse)["tickets"];
                var thisSeason = new List<UserTicket>();

                for (int a = 0; a < tickets.Count; a++)
                {
                    // Non-event tickets are kept whatever their TicketForID; event tickets only
                    // when TicketForID equals the app's league id. Example: a TypeID 1 ticket for
                    // another league is kept, a TypeID 0 ticket for another league is dropped.
                    UserTicket ticket = UserTicket.Parse(tickets[a]);

                    // Make sure tickets are declared to be valid for this league
                    // Note: TypeID 0 is an event ticket, TypeID of 1 is a season and 2 is a tourney
                    if (ticket.TypeID != 0 || ticket.TicketForID == App.CurrentApp.Theme.League.LeagueID)
                    {
                        thisSeason.Add(ticket);
                    }
                }

                UserTicket.Current = thisSeason;

                return thisSeason;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<UserTicket>();
            }
            catch (Exception e)
            {
                return new List<UserTicket>();
            }
        }

        #endregion

        #region Score Methods

        #region GET Methods

        /// <summary>
        /// GET with the event id in the query string; the reply's EVENT key is parsed and linked
        /// back to the event. Failures return an empty EventInfo rather than null.
        /// </summary>
        public static async Task<EventInfo> GetEventInfo(Event event_)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventInfo);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?eventid={event_.EventID}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                EventInfo eventInfo = EventInfo.Parse(JsonValue.Parse(stringResponse)["EVENT"]);
                // The caller's event object is attached, not one parsed from the reply.
                eventInfo.Event = event_;

                return eventInfo;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventInfo();
            }
            catch (Exception e)
            {
                return new EventInfo();
            }
        }

        /// <summary>
        /// Rounds come from the EVENTROUND key, each linked back to the event; failures give an
        /// empty list.
        /// </summary>
        public static async Task<IEnumerable<EventRound>> GetEventRounds(Event event_)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventRounds);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?eventid={event_.EventID}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue eventRounds = JsonValue.Parse(stringResponse)["EVENTROUND"];
                List<EventRound> eventRoundList = new List<EventRound>();

                // The key can hold an array or a single object; a lone object is parsed as one
                // item so callers always get a list. The same two-way branch recurs in the
                // pairing, leaderboard, golfer, golfer-round and hole methods below.
                if (eventRounds.JsonType == JsonType.Array)
                {
                    foreach (JsonValue item in eventRounds)
                    {
                        var eventRound = EventRound.Parse(item);
                        eventRound.Event = event_;
                        eventRoundList.Add(eventRound); ;
                    }
                }
                else
                {
                    var eventRound = EventRound.Parse(eventRounds);
                    eventRound.Event = event_;
                    eventRoundList.Add(eventRound);
                }

                return eventRoundList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<EventRound>();
            }
            catch (Exception e)
            {
                return new List<EventRound>();
            }
        }

        /// <summary>
        /// Pairings for one round come from the PAIRING key, each pointing back to the round.
        /// </summary>
        public static async Task<IEnumerable<EventRoundPairing>> GetEventRoundPairings(EventRound eventRound)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventRoundPairings);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?eventroundid={eventRound.EventRoundID}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue eventRoundPairings = JsonValue.Parse(stringResponse)["PAIRING"];
                List<EventRoundPairing> eventRoundPairingList = new List<EventRoundPairing>();

                if (eventRoundPairings.JsonType == JsonType.Array)
                {
                    foreach (JsonValue item in eventRoundPairings)
                    {
                        var eventRoundPairing = EventRoundPairing.Parse(item);
                        eventRoundPairing.EventRound = eventRound;
                        eventRoundPairingList.Add(eventRoundPairing); ;
                    }
                }
                else
                {
                    var eventRoundPairing = EventRoundPairing.Parse(eventRoundPairings);
                    eventRoundPairing.EventRound = eventRound;
                    eventRoundPairingList.Add(eventRoundPairing);
                }

                return eventRoundPairingList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<EventRoundPairing>();
            }
            catch (Exception e)
            {
                return new List<EventRoundPairing>();
            }
        }

        /// <summary>
        /// Leaderboards for an event come from the LEADERBOARD key; each keeps a reference to the
        /// event, which GetEventLeaderboardHtml later reads for the event id.
        /// </summary>
        public static async Task<IEnumerable<EventLeaderboard>> GetEventLeaderboards(Event event_)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventLeaderboards);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?eventid={event_.EventID}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue eventLeaderboards = JsonValue.Parse(stringResponse)["LEADERBOARD"];
                List<EventLeaderboard> eventLeaderboardList = new List<EventLeaderboard>();

                if (eventLeaderboards.JsonType == JsonType.Array)
                {
                    foreach (JsonValue item in eventLeaderboards)
                    {
                        var eventLeaderboard = EventLeaderboard.Parse(item);
                        eventLeaderboard.Event = event_;
                        eventLeaderboardList.Add(eventLeaderboard); ;
                    }
                }
                else
                {
                    var eventLeaderboard = EventLeaderboard.Parse(eventLeaderboards);
                    eventLeaderboard.Event = event_;
                    eventLeaderboardList.Add(eventLeaderboard);
                }

                return eventLeaderboardList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<EventLeaderboard>();
            }
            catch (Exception e)
            {
                return new List<EventLeaderboard>();
            }
        }

        /// <summary>
        /// Builds a GET query from the leaderboard's own fields and its Event, then parses the
        /// reply with the leaderboard passed along. eventLeaderboard.Event must be set, as
        /// GetEventLeaderboards does; a null Event throws and the method returns null. A duplicate
        /// session instead returns an empty EventLeaderboardHtml.
        /// </summary>
        public static async Task<EventLeaderboardHtml> GetEventLeaderboardHtml(EventLeaderboard eventLeaderboard)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventLeaderboardHtml);
            try
            {
                StringBuilder requestUri = new StringBuilder();
                requestUri.AppendFormat("{0}?", request.Endpoint);
                requestUri.AppendFormat("eventID={0}&", eventLeaderboard.Event.EventID);
                requestUri.AppendFormat("leaderboardID={0}&", eventLeaderboard.LeaderboardID);
                requestUri.AppendFormat("flightID={0}&", eventLeaderboard.FlightID);
                requestUri.AppendFormat("leaderboard_type={0}&", eventLeaderboard.Type);
                // RoundIndex is what goes into the roundID parameter.
                requestUri.AppendFormat("roundID={0}&", eventLeaderboard.RoundIndex);
                requestUri.AppendFormat("teamID={0}&", eventLeaderboard.TeamID);

                // A missing contest and a contest with id 0 both send contestID=0.
                if (eventLeaderboard.Contest != null && eventLeaderboard.Contest.ContestId != 0)
                {
                    requestUri.AppendFormat("contestID={0}&", eventLeaderboard.Contest.ContestId);
                }
                else
                {
                    requestUri.Append("contestID=0&");
                }

                // The tick count makes each request URL distinct, so a cached copy keyed by URL
                // cannot match; tm is the last parameter and has no trailing ampersand.
                requestUri.AppendFormat("tm={0}", DateTime.Now.Ticks);

                var response = await client.GetAsync(requestUri.ToString());
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // The leaderboard goes both into Parse and onto the result afterwards; the
                // four-ball variant below passes null instead.
                EventLeaderboardHtml eventLeaderboardHtml = EventLeaderboardHtml.Parse(JsonValue.Parse(stringResponse), eventLeaderboard);
                eventLeaderboardHtml.EventLeaderboard = eventLeaderboard;

                return eventLeaderboardHtml;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventLeaderboardHtml();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Fixed query for the team four-ball board: flight 0, team 0, contest 0 and gross type,
        /// with only the event and round supplied by the caller. Failure handling matches
        /// GetEventLeaderboardHtml: an empty object for a duplicate session, null otherwise.
        /// </summary>
        public static async Task<EventLeaderboardHtml> GetEventTeamFourBallLeaderboardHtml(Event evt, int roundId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventLeaderboardHtml);
            try
            {
                StringBuilder requestUri = new StringBuilder();
                requestUri.AppendFormat("{0}?", request.Endpoint);
                requestUri.AppendFormat("eventID={0}&", evt.EventID);
                requestUri.AppendFormat("leaderboardID={0}&", 27); // This is the leaderboardID for the average net event
                requestUri.AppendFormat("flightID={0}&", 0);
                requestUri.AppendFormat("leaderboard_type={0}&", "gross");
                requestUri.AppendFormat("roundID={0}&", roundId);
                requestUri.Append("contestID=0&");
                requestUri.AppendFormat("teamID={0}&", 0);
                requestUri.AppendFormat("tm={0}", DateTime.Now.Ticks);

                var response = await client.GetAsync(requestUri.ToString());
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // Second input parameter is not required here, 
                // because this html verion will display GrossDiff and not NetTotal
                return EventLeaderboardHtml.Parse(JsonValue.Parse(stringResponse), null);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventLeaderboardHtml();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Golfers come from the EVENTGOLFER key, each linked to the event; a single-object reply
        /// becomes a one-item list.
        /// </summary>
        public static async Task<IEnumerable<EventGolfer>> GetEventGolfers(Event event_)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventGolfers);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?eventid={event_.EventID}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue eventGolfers = JsonValue.Parse(stringResponse)["EVENTGOLFER"];
                List<EventGolfer> eventGolferList = new List<EventGolfer>();

                if (eventGolfers.JsonType == JsonType.Array)
                {
                    foreach (JsonValue item in eventGolfers)
                    {
                        var eventGolfer = EventGolfer.Parse(item);
                        eventGolfer.Event = event_;
                        eventGolferList.Add(eventGolfer); ;
                    }
                }
                else
                {
                    var eventGolfer = EventGolfer.Parse(eventGolfers);
                    eventGolfer.Event = event_;
                    eventGolferList.Add(eventGolfer);
                }

                return eventGolferList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<EventGolfer>();
            }
            catch (Exception e)
            {
                return new List<EventGolfer>();
            }
        }

        /// <summary>
        /// The query carries the event golfer id plus a tick count so repeated calls produce
        /// distinct URLs; rounds come from the ROUND key and point back to the golfer.
        /// </summary>
        public static async Task<IEnumerable<EventGolferRound>> GetEventGolferRounds(EventGolfer eventGolfer)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventGolferRounds);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?eventgolferid={eventGolfer.EventGolferID}&tm={DateTime.Now.Ticks}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue eventGolferRounds = JsonValue.Parse(stringResponse)["ROUND"];
                List<EventGolferRound> eventGolferRoundList = new List<EventGolferRound>();

                if (eventGolferRounds.JsonType == JsonType.Array)
                {
                    foreach (JsonValue item in eventGolferRounds)
                    {
                        var eventGolferRound = EventGolferRound.Parse(item);
                        eventGolferRound.EventGolfer = eventGolfer;
                        eventGolferRoundList.Add(eventGolferRound); ;
                    }
                }
                else
                {
                    var eventGolferRound = EventGolferRound.Parse(eventGolferRounds);
                    eventGolferRound.EventGolfer = eventGolfer;
                    eventGolferRoundList.Add(eventGolferRound);
                }

                return eventGolferRoundList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<EventGolferRound>();
            }
            catch (Exception e)
            {
                return new List<EventGolferRound>();
            }

        }

        /// <summary>
        /// The query sends the round's EventRoundID as roundid. Holes sit two levels down, under
        /// HOLES then HOLE; a reply without either key throws and yields an empty list.
        /// </summary>
        public static async Task<IEnumerable<EventGolferRoundHole>> GetEventGolferRoundHoles(EventGolferRound eventGolferRound)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventGolferRoundHoles);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?roundid={eventGolferRound.EventRoundID}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                JsonValue eventGolferRoundHoles = JsonValue.Parse(stringResponse)["HOLES"]["HOLE"];
                List<EventGolferRoundHole> eventGolferRoundHoleList = new List<EventGolferRoundHole>();

                if (eventGolferRoundHoles.JsonType == JsonType.Array)
                {
                    foreach (JsonValue item in eventGolferRoundHoles)
                    {
                        var eventGolferRoundHole = EventGolferRoundHole.Parse(item);
                        eventGolferRoundHole.EventGolferRound = eventGolferRound;
                        eventGolferRoundHoleList.Add(eventGolferRoundHole); ;
                    }
                }
                else
                {
                    var eventGolferRoundHole = EventGolferRoundHole.Parse(eventGolferRoundHoles);
                    eventGolferRoundHole.EventGolferRound = eventGolferRound;
                    eventGolferRoundHoleList.Add(eventGolferRoundHole);
                }

                return eventGolferRoundHoleList;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new List<EventGolferRoundHole>();
            }
            catch (Exception e)
            {
                return new List<EventGolferRoundHole>();
            }

        }

        /// <summary>
        /// Looks up scoring through the round's pairing id and links the result to the round;
        /// unlike the pairing overload below, no tick count is added. A duplicate session gives an
        /// empty object, other errors null.
        /// </summary>
        public static async Task<EventGolferRoundScoring> GetEventGolferRoundScoring(EventGolferRound eventGolferRound)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventGolferRoundScoring);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?pairingid={eventGolferRound.EventRoundPairingID}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                EventGolferRoundScoring eventGolferRoundScoring = EventGolferRoundScoring.Parse(JsonValue.Parse(stringResponse));
                eventGolferRoundScoring.EventGolferRound = eventGolferRound;

                return eventGolferRoundScoring;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventGolferRoundScoring();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Pairing overload: same endpoint plus a tick count, links the result to the pairing, and
        /// returns an empty object on every failure rather than null.
        /// </summary>
        public static async Task<EventGolferRoundScoring> GetEventGolferRoundScoring(EventRoundPairing eventRoundPairing)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventGolferRoundScoring);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?pairingid={eventRoundPairing.EventRoundPairingID}&tm={DateTime.Now.Ticks}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                EventGolferRoundScoring eventGolferRoundScoring = EventGolferRoundScoring.Parse(JsonValue.Parse(stringResponse));
                eventGolferRoundScoring.EventRoundPairing = eventRoundPairing;

                return eventGolferRoundScoring;
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventGolferRoundScoring();
            }
            catch (Exception e)
            {
                return new EventGolferRoundScoring();
            }
        }

        /// <summary>
        /// Takes the pairing id as a string and sends it as pairing_id with a tick count; returns
        /// null on any failure.
        /// </summary>
        public static async Task<EventPairingPaceScorecard> GetEventPairingPaceScorecard(string pairingId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.EventPairingPaceScorecard);
            try
            {
                var response = await client.GetAsync($"{request.Endpoint}?pairing_id={pairingId}&tm={DateTime.Now.Ticks}");
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // Only general exceptions are caught here. A duplicate session still throws inside
                // the try, but the general catch swallows it and returns no scorecard without
                // logging out.
                return EventPairingPaceScorecard.Parse(JsonValue.Parse(stringResponse));
            }
            catch (Exception e)
            {
                return null;
            }
        }
        #endregion

        #region POST Methods

        /// <summary>
        /// Though grouped with the POST methods, the update goes out as a GET whose query carries
        /// round id, hole and score, with eventGolferId appended only when given. Reading
        /// User.Current.IsManagerOverride throws when no user is set, which ends in the general
        /// catch and a null result; a duplicate session returns an empty update object instead.
        /// </summary>
        public static async Task<EventRoundScoreUpdate> UpdateEventRoundScore(EventRoundScoreUpdate eventRoundScoreUpdate, int? eventGolferId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.UpdateEventRoundScore);
            try
            {
                // Example: round 5, hole 3, score 4, golfer 9 and no override give
                // roundid=5&hole=3&score=4&eventGolferId=9&isManagerOverride=false& after the
                // endpoint and question mark.
                StringBuilder requestUri = new StringBuilder();
                requestUri.AppendFormat("{0}?", request.Endpoint);
                requestUri.AppendFormat("roundid={0}&", eventRoundScoreUpdate.EventRoundID);
                requestUri.AppendFormat("hole={0}&", eventRoundScoreUpdate.Hole);
                requestUri.AppendFormat("score={0}&", eventRoundScoreUpdate.Score);

                if (eventGolferId != null) { 
                    requestUri.AppendFormat("eventGolferId={0}&", eventGolferId.Value);
                }

                // The parameter is sent in both cases, so the query always ends with an
                // isManagerOverride value and a trailing ampersand.
                if (User.Current.IsManagerOverride)
                {
                    requestUri.AppendFormat("isManagerOverride=true&"); // Add this so the manager can update without the check in the WS
                }
                else
                {
                    requestUri.AppendFormat("isManagerOverride=false&"); // Add this so the manager can update without the check in the WS
                }

                var response = await client.GetAsync(requestUri.ToString());
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // The reply's ROUND key is parsed into a new update object; the argument itself is
                // not modified.
                return EventRoundScoreUpdate.Parse(JsonValue.Parse(stringResponse)["ROUND"]);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventRoundScoreUpdate();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Same GET pattern as the score update with putts in place of score and no event golfer
        /// id.
        /// </summary>
        public static async Task<EventRoundPuttUpdate> UpdateEventRoundPutt(EventRoundPuttUpdate eventRoundPuttUpdate)
        {
            WebRequest request = new WebRequest(WebRequest.Type.UpdateEventRoundPutt);
            try
            {
                StringBuilder requestUri = new StringBuilder();
                requestUri.AppendFormat("{0}?", request.Endpoint);
                requestUri.AppendFormat("roundid={0}&", eventRoundPuttUpdate.EventRoundID);
                requestUri.AppendFormat("hole={0}&", eventRoundPuttUpdate.Hole);
                requestUri.AppendFormat("putts={0}&", eventRoundPuttUpdate.Putt);

                if (User.Current.IsManagerOverride)
                {
                    requestUri.AppendFormat("isManagerOverride=true&"); // Add this so the manager can update without the check in the WS
                }
                else
                {
                    requestUri.AppendFormat("isManagerOverride=false&"); // Add this so the manager can update without the check in the WS
                }

                var response = await client.GetAsync(requestUri.ToString());
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return EventRoundPuttUpdate.Parse(JsonValue.Parse(stringResponse)["ROUND"]);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventRoundPuttUpdate();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern again for the fairway value; failure returns null, or an empty object for a
        /// duplicate session.
        /// </summary>
        public static async Task<EventRoundFairwayUpdate> UpdateEventRoundFairway(EventRoundFairwayUpdate eventRoundFairwayUpdate)
        {
            WebRequest request = new WebRequest(WebRequest.Type.UpdateEventRoundFairway);
            try
            {
                StringBuilder requestUri = new StringBuilder();
                requestUri.AppendFormat("{0}?", request.Endpoint);
                requestUri.AppendFormat("roundid={0}&", eventRoundFairwayUpdate.EventRoundID);
                requestUri.AppendFormat("hole={0}&", eventRoundFairwayUpdate.Hole);
                requestUri.AppendFormat("fairway={0}&", eventRoundFairwayUpdate.Fairway);

                if (User.Current.IsManagerOverride)
                {
                    requestUri.AppendFormat("isManagerOverride=true&"); // Add this so the manager can update without the check in the WS
                }
                else
                {
                    requestUri.AppendFormat("isManagerOverride=false&"); // Add this so the manager can update without the check in the WS
                }

                var response = await client.GetAsync(requestUri.ToString());
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return EventRoundFairwayUpdate.Parse(JsonValue.Parse(stringResponse)["ROUND"]);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new EventRoundFairwayUpdate();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Posts the league JSON and parses the user's role in it. A duplicate session falls back
        /// to the HighSchoolGolfer type while other errors return null, so a failed call can give
        /// either a default type or null.
        /// </summary>
        public static async Task<UserType> GetUserType(League league)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetUserType);
            try
            {
                var content = new StringContent(league.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return UserType.Parse(JsonValue.Parse(stringResponse));
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new UserType(UserType.Identifier.HighSchoolGolfer);
            }
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary>
        /// This will search the user by email and use the league_id or it will go with the default
        /// league for the app that was passed in.
        /// The fields returned will be first_name, last_name, city, state, birtdate, graduation, gender, phone, or email
        /// </summary>
        /// <param name="league"></param>
        /// <returns></returns>
        public static async Task GetUserInfo(League league)
        {
            // Writes the returned profile fields straight onto User.Current, overwriting even the
            // email, and returns nothing. User.Current must be non-null, or the first assignment
            // throws and the catch returns silently. Fields are assigned in order, so a missing
            // key partway through leaves earlier fields updated and later ones untouched.
            WebRequest request = new WebRequest(WebRequest.Type.GetUserInfo);
            try
            {
                var content = new StringContent(league.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // r is the top-level reply object; the fields are not wrapped in a sub-key as in
                // the list calls.
                var r = JsonValue.Parse(stringResponse);
                User.Current.FirstName = (string)r["first_name"];
                User.Current.LastName = (string)r["last_name"];
                User.Current.City = (string)r["city"];
                User.Current.State = (string)r["state"];
                User.Current.Birthdate = (string)r["birthdate"];
                User.Current.Graduation = (string)r["graduation"];
                User.Current.ProfileImageUrl = (string)r["profileImage"];
                User.Current.Phone = (string)r["phone"];
                User.Current.Gender = (string)r["gender"];
                User.Current.Email = (string)r["email"];
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return;
            }
            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Reads the enabled flag for the league; every failure also returns false, so a failed
        /// call reads the same as a disabled setting.
        /// </summary>
        public static async Task<bool> TicketEnabled(League league)
        {
            WebRequest request = new WebRequest(WebRequest.Type.TicketEnabled);
            try
            {
                var content = new StringContent(league.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return (bool)JsonValue.Parse(stringResponse)["enabled"];
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Season-ticket counterpart of TicketEnabled, with the same false-on-failure rule.
        /// </summary>
        public static async Task<bool> SeasonTicketEnabled(League league)
        {
            WebRequest request = new WebRequest(WebRequest.Type.SeasonTicketEnabled);
            try
            {
                var content = new StringContent(league.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return (bool)JsonValue.Parse(stringResponse)["enabled"];
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Posts one golfer-round id and parses the attest result; no duplicate-session check runs,
        /// and any error returns null.
        /// </summary>
        public static async Task<EventGolferRoundAttest> UpdateEventGolferRoundAttest(int eventGolferRoundId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.EventGolferRoundAttest);
            try
            {
                var json = new JsonObject();
                json["event_golfer_round_id"] = eventGolferRoundId;
                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return EventGolferRoundAttest.Parse(JsonValue.Parse(stringResponse));
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// First-load rankings: the league JSON is sent and the reply parsed with paging true.
        /// Failures give an empty RankingInfo.
        /// </summary>
        public static async Task<RankingInfo> LeagueRankings(League league)
        {
            WebRequest request = new WebRequest(WebRequest.Type.LeagueRankings);
            try
            {
                var content = new StringContent(league.ToJson().ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return RankingInfo.Parse(JsonValue.Parse(stringResponse), paging: true);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new RankingInfo();
            }
            catch (Exception e)
            {
                return new RankingInfo();
            }
        }

        public static async Task<RankingInfo> LeagueRankings(RankingInfo rankingInfo, League league, bool paging = false, int newPage = 0)
        {
            WebRequest request = new WebRequest(WebRequest.Type.LeagueRankings);
            try
            {
                // RankingInfo.ToJson builds the body from the existing ranking state, the league,
                // paging and newPage. The parse flag below is the inverse of paging, so a page
                // turn passing true parses with false, and a filter change passing false parses
                // with true.
                var content = new StringContent(rankingInfo.ToJson(league, paging, newPage).ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                // Do not repage if it is a filter change 
                // Only allow this if the results are not paged.  This is a temp fix
                return RankingInfo.Parse(JsonValue.Parse(stringResponse), paging: paging == false);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new RankingInfo();
            }
            catch (Exception e)
            {
                return new RankingInfo();
            }
        }

        /// <summary>
        /// The body is built before the try, so a null league throws to the caller instead of
        /// producing an empty filter. Existing filters are nested under existingFilters here,
        /// whereas LeagueRankingsV2 spreads them at the top level of its body.
        /// </summary>
        public static async Task<RankingFilter> LeagueRankingsFiltersV2(League league, Dictionary<string, string> filters = null)
        {
            WebRequest request = new WebRequest(WebRequest.Type.LeagueRankingFiltersV2);
            var requestBody = new JsonObject();
            requestBody.Add("league_id", league.LeagueID);
            if (filters != null)
            {
                var existingFiltersJson = new JsonObject();
                // Each key and value is copied as a string; an empty dictionary still sends an
                // empty existingFilters object.
                foreach (var item in filters.Keys)
                {
                    existingFiltersJson.Add(item, filters[item]);
                };
                requestBody.Add("existingFilters", existingFiltersJson);
            }

            try
            {
                var content = new StringContent(requestBody.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return RankingFilter.Parse(JsonValue.Parse(stringResponse));
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new RankingFilter();
            }

            catch (Exception e)
            {
                return new RankingFilter();
            }
        }

        /// <summary>
        /// Sends leagueId, in camel case unlike league_id elsewhere, followed by each filter as its
        /// own top-level string field, then parses the reply. The body is built before the try;
        /// failures after that return an empty RankingInfoV2.
        /// </summary>
        public static async Task<RankingInfoV2> LeagueRankingsV2(League league, Dictionary<string, string> filters = null)
        {
            WebRequest request = new WebRequest(WebRequest.Type.LeagueRankingsV2);
            var requestBody = new JsonObject();
            requestBody.Add("leagueId", league.LeagueID);
            if (filters != null)
            {
                foreach (var item in filters.Keys)
                {
                    requestBody.Add(item, filters[item]);
                };
            }

            try
            {
                var content = new StringContent(requestBody.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return RankingInfoV2.Parse(JsonValue.Parse(stringResponse));
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new RankingInfoV2();
            }
            catch (Exception e)
            {
                return new RankingInfoV2();
            }
        }

        /// <summary>
        /// Sends the round id, the desired state and the qr value and reports nothing back; a
        /// non-duplicate error is swallowed, so callers cannot tell whether the toggle took effect.
        /// </summary>
        public static async Task ToggleRound(string eventRoundID, bool state, string qr)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ToggleRound);
            try
            {
                var json = new JsonObject();
                json["round_id"] = eventRoundID;
                json["state"] = state;
                json["qr"] = qr;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Queries with the app's league id; any failure returns an object with IsFollowing false,
        /// so errors look the same as not following anyone.
        /// </summary>
        public static async Task<FollowingGolfer> GetFollowingGolfer()
        {
            WebRequest request = new WebRequest(WebRequest.Type.FollowingGolfer);
            try
            {
                var json = new JsonObject();
                json["league_id"] = App.CurrentApp.Theme.League.LeagueID;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return FollowingGolfer.Parse(JsonValue.Parse(stringResponse));
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new FollowingGolfer() { IsFollowing = false };
            }
            catch (Exception e)
            {
                return new FollowingGolfer() { IsFollowing = false };
            }
        }

        // nonce will be empty string if it was not recieved in the response from
        // the server
        // nonce is a unique token that will be store in local memory to be second
        // factor validation on the password change.
        // Nonce will always need to be non-empty string even if it wasn't used
        // On the password reset email.
        public static async Task<PasswordResetCodeResponse> PasswordResetCode(string email, string nonce)
        {
            // Posts email and nonce and parses the result; every failure returns an empty
            // PasswordResetCodeResponse.
            WebRequest request = new WebRequest(WebRequest.Type.PasswordResetCode);
            try
            {
                var json = new JsonObject();
                json["email"] = email;
                json["nonce"] = nonce;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return PasswordResetCodeResponse.Parse(JsonValue.Parse(stringResponse));
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new PasswordResetCodeResponse();
            }
            catch (Exception e)
            {
                return new PasswordResetCodeResponse();
            }
        }

        // alread_verified is true when they click the change password link in the tap text message.
        // Combined with nonce token to stop other people from trying to reset someones password
        // In this case they must have enter into the app with the nonce.
        public static async Task<PasswordResetCodeResponse> PasswordResetCodePassword(string email, string nonce, string password, bool alreadyVerified = false)
        {
            // Adds the new password and the already_verified flag to the same email-plus-nonce
            // body; failures return an empty response object.
            WebRequest request = new WebRequest(WebRequest.Type.PasswordResetCodePassword);
            try
            {
                var json = new JsonObject();
                json["email"] = email;
                json["nonce"] = nonce;
                json["password"] = password;
                json["already_verified"] = alreadyVerified;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return PasswordResetCodeResponse.Parse(JsonValue.Parse(stringResponse));
            }
            catch (DuplicateSessionException dup)
            {
                await HandleDuplicationSessionException(dup);
                return new PasswordResetCodeResponse();
            }
            catch (Exception e)
            {
                return new PasswordResetCodeResponse();
            }
        }

        /// <summary>
        /// Expects the whole reply to be a bare JSON array of teams. Any other shape, such as an
        /// object, gives an empty list without error, and no duplicate-session check runs.
        /// </summary>
        public static async Task<List<EventTeam>> GetEventTeams(string eventId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.EventTeams);
            try
            {
                var json = new JsonObject();
                json["event_id"] = eventId;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                JsonValue teams = JsonValue.Parse(stringResponse);
                List<EventTeam> teamList = new List<EventTeam>();

                // GetType is compared exactly with JsonArray, so only a value parsed as an array
                // is walked.
                if (teams.GetType() == typeof(JsonArray))
                {
                    foreach (JsonValue team in teams)
                    {
                        EventTeam eventTeam = EventTeam.Parse(team);
                        teamList.Add(eventTeam);
                    }
                }

                return teamList;
            }
            catch (Exception e)
            {
                return new List<EventTeam>();
            }
        }

        /// <summary>
        /// Attests one hole and returns nothing; every exception, including a duplicate session, is
        /// swallowed and the method simply returns.
        /// </summary>
        public static async Task AttestHole(int roundId, int hole, bool attest)
        {
            WebRequest request = new WebRequest(WebRequest.Type.HoleAttest);
            try
            {
                var json = new JsonObject();
                json["roundId"] = roundId;
                json["hole"] = hole;
                json["attest"] = attest;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);
            }
            catch (Exception e)
            {

            }

            return;
        }

        /// <summary>
        /// GET with round_id and hole. The reply is unwrapped from HOLEATTEST when that key exists;
        /// otherwise the top level goes to ParseList as is. Any error, including a duplicate
        /// session, returns null with no logout.
        /// </summary>
        public static async Task<List<HoleAttest>> AttestHoleQuickCheck(int roundId, int hole)
        {
            WebRequest request = new WebRequest(WebRequest.Type.HoleAttestQuickCheck);
            try
            {
                StringBuilder requestUri = new StringBuilder();
                requestUri.AppendFormat("{0}?", request.Endpoint);
                requestUri.AppendFormat("round_id={0}&", roundId);
                requestUri.AppendFormat("hole={0}&", hole);
                var response = await client.GetAsync(requestUri.ToString());
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                var jsonObj = JsonValue.Parse(stringResponse);

                if (jsonObj.ContainsKey("HOLEATTEST"))
                {
                    jsonObj = jsonObj["HOLEATTEST"];
                }

                return HoleAttest.ParseList(jsonObj);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true whenever the post and the duplicate check finish without throwing; the
        /// reply body is not otherwise read, so a refusal written in the body still yields true.
        /// </summary>
        public static async Task<bool> OfficialRuling(string eventRoundId, string eventId, int hole)
        {
            WebRequest request = new WebRequest(WebRequest.Type.OfficialRuling);
            try
            {
                var json = new JsonObject();
                json["event_round_id"] = eventRoundId;
                json["event_id"] = eventId;
                json["hole"] = hole;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);
            }
            catch (Exception e)
            {
                return false; // failure
            }
            return true;
        }

        /// <summary>
        /// Same true-unless-thrown result as OfficialRuling, for a pairing, a hole and an attest
        /// value.
        /// </summary>
        public static async Task<bool> Attest(string pairingId, int hole, string value)
        {
            WebRequest request = new WebRequest(WebRequest.Type.Attest);
            try
            {
                var json = new JsonObject();
                json["pairing_id"] = pairingId;
                json["hole"] = hole;
                json["value"] = value;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);
            }
            catch (Exception e)
            {
                return false; // failure
            }
            return true;
        }

        /// <summary>
        /// Posts the scorer's email and the event id; true means only that no exception occurred.
        /// </summary>
        public static async Task<bool> ApprovalScorer(string email, string eventId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.ApprovalScorer);

            try
            {
                var json = new JsonObject();
                json["email"] = email;
                json["eventId"] = eventId;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads event_golfer_id as an int; a missing key or a value the int cast rejects makes the
        /// method return null, as does any transport error.
        /// </summary>
        public static async Task<int?> GetEventGolferId(string eventId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.GetEventGolferId);

            try
            {
                var json = new JsonObject();
                json["eventId"] = eventId;

                var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                var jsonRes = JsonValue.Parse(stringResponse);
                return (int)jsonRes["event_golfer_id"];
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// GET by team id; EventTeamRoundScoring.Parse builds the whole list from the top-level
        /// reply, and any failure returns null.
        /// </summary>
        public static async Task<List<EventTeamRoundScoring>> GetEventTeamScoring(int teamId)
        {
            WebRequest request = new WebRequest(WebRequest.Type.EventTeamScoring);
            try
            {
                StringBuilder requestUri = new StringBuilder();
                requestUri.AppendFormat("{0}?", request.Endpoint);
                requestUri.AppendFormat("team_id={0}&", teamId);

                var response = await client.GetAsync(requestUri.ToString());
                var stringResponse = await response.Content.ReadAsStringAsync();

                CheckDuplicateSession(stringResponse);

                return EventTeamRoundScoring.Parse(JsonValue.Parse(stringResponse));
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// All four options are sent on every call, defaults included, so the server receives empty
        /// strings and false rather than missing keys. The body is built before the try; errors
        /// after that return null.
        /// </summary>
        public static async Task<EmailVerification> CheckEmailVerification(string app = "", bool checkVerified = false, bool forceSend = false, string code = "")
        {
            WebRequest request = new WebRequest(WebRequest.Type.EmailVerify);

            var requestMessage = new JsonObject();
            requestMessage["check_verified"] = checkVerified;
            requestMessage["force_send"] = forceSend;
            requestMessage["code"] = code;
            requestMessage["app"] = app;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return EmailVerification.Parse(JsonValue.Parse(stringResponse));
            }
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary>
        /// Sendts a notification email to the inputted email with the verification code
        /// created by the mobile app.  For use when the user is creating their account.
        /// </summary>
        /// <param name="email">Email to send the verification code for.</param>
        /// <param name="code">Code to send to the user to verify email address.</param>
        /// <returns>EmailVerification</returns>
        public static async Task<EmailVerification> SendUserEmailVerification(string email, string code)
        {
            // Only forwards the email and the caller's code and returns the parsed
            // EmailVerification, or null on any failure.
            WebRequest request = new WebRequest(WebRequest.Type.EmailVerifyAccountCreation);

            var requestMessage = new JsonObject();
            requestMessage["email"] = email;
            requestMessage["code"] = code;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return EmailVerification.Parse(JsonValue.Parse(stringResponse));
            }
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary>
        /// Checks if the user's phone is already verified or sends a verification code to it.
        /// </summary>
        /// <param name="forceSend">if true a new code is sent,  defaults to false</param>
        /// <returns>PhoneVerification</returns>
        public static async Task<PhoneVerification> CheckPhoneVerification(string app = "", bool checkVerified = false, bool forceSend = false,
            string code = "", string phone = "", string enableTwoFactor = "", bool verifyByPhone = false, bool setAsVerified = false)
        {
            // Every parameter goes into the body with its default when not given; enableTwoFactor
            // is sent as a string, unlike the boolean flags. Returns null on any failure.
            WebRequest request = new WebRequest(WebRequest.Type.PhoneVerify);

            var requestMessage = new JsonObject();
            requestMessage["check_verified"] = checkVerified;
            requestMessage["force_send"] = forceSend;
            requestMessage["code"] = code;
            requestMessage["app"] = app;
            requestMessage["phone"] = phone;
            requestMessage["enable_two_factor"] = enableTwoFactor;
            requestMessage["verify_by_phone"] = verifyByPhone;
            requestMessage["set_as_verified"] = setAsVerified;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return PhoneVerification.Parse(JsonValue.Parse(stringResponse));
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Makes sure the passed in password is valid compared to the passwordPolicy
        /// </summary>
        /// <param name="password">The new Password</param>
        /// <returns>bool - Value returned from the web service</returns>
        public static async Task<bool> ValidatePassword(string password)
        {
            // The server's success flag is the answer; a transport or parse error also returns
            // false, which looks the same as a rejected password.
            WebRequest request = new WebRequest(WebRequest.Type.ValidatePassword);

            var requestMessage = new JsonObject();
            requestMessage["password"] = password;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return (bool)JsonValue.Parse(stringResponse)["success"];
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Changes the logged in users password only.
        /// </summary>
        /// <param name="password">The new Password</param>
        /// <returns>bool - Value returned from the web service</returns>
        public static async Task<bool> ChangePassword(string password)
        {
            // Changes the password of the user identified by the shared client's auth headers;
            // returns false on refusal or failure.
            WebRequest request = new WebRequest(WebRequest.Type.ChangePassword);

            var requestMessage = new JsonObject();
            requestMessage["password"] = password;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return (bool)JsonValue.Parse(stringResponse)["success"];
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the logged in users profile.
        /// </summary>
        /// <param name="user"></param>
        /// <returns>Message to display if there was a problem saving, empty string on sucess.</returns>
        public static async Task<string> UpdateProfile(User user)
        {
            // The image travels as base64 in profile_image. A reply with success false returns its
            // message text, success true returns an empty string, and an exception returns the
            // fixed error text. Because message is read before success is checked, even a
            // successful reply must carry a message key or the fixed error text comes back.
            WebRequest request = new WebRequest(WebRequest.Type.UpdateProfile);

            var requestMessage = new JsonObject();
            requestMessage["email"] = user.Email;
            requestMessage["first_name"] = user.FirstName;
            requestMessage["last_name"] = user.LastName;
            requestMessage["birthdate"] = user.Birthdate;
            requestMessage["graduation"] = user.Graduation;
            requestMessage["gender"] = user.Gender;
            requestMessage["phone"] = user.Phone;
            requestMessage["city"] = user.City;
            requestMessage["state"] = user.State;
            requestMessage["profile_image"] = user.ProfileImageBase64;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                var jsonResponse = JsonValue.Parse(stringResponse);
                var success = jsonResponse["success"];
                var message = jsonResponse["message"];
                if (!(bool)success)
                {
                    return (string)message;
                }

                return "";
            }
            catch (Exception e)
            {
                return "There was an error saving your profile";
            }
        }

        /// <summary>
        /// Gets seasons for the sent league type id, that are available for the ladder.
        /// </summary>
        /// <param name="leagueTypeId">Id for the league. YouthLeague = 1, AdultLeague = 2, JuniorsLeague = 3</param>
        /// <returns>List SeasonYear</returns>
        public static async Task<List<SeasonYear>> ListSeasonYears(int leagueTypeId)
        {
            // Posts the league type id; seasons may be an array or one object and both become a
            // list. Any failure returns an empty list.
            WebRequest request = new WebRequest(WebRequest.Type.SeasonYearsList);

            var requestMessage = new JsonObject();
            requestMessage["leagueTypeId"] = leagueTypeId;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                var jsonResponse = JsonValue.Parse(stringResponse);
                var seasons = jsonResponse["seasons"];
                List<SeasonYear> seasonYears = new List<SeasonYear>();

                if (seasons.JsonType == JsonType.Array)
                {
                    foreach (JsonValue year in seasons)
                    {
                        var seasonYear = SeasonYear.Parse(year);
                        seasonYears.Add(seasonYear);
                    }
                }
                else
                {
                    var year = SeasonYear.Parse(seasons);
                    seasonYears.Add(year);
                }

                return seasonYears;
            }
            catch (Exception e)
            {
                return new List<SeasonYear>();
            }
        }

        /// <summary>
        /// Saves a contest entry for a user.
        /// </summary>
        /// <param name="contestId"></param>
        /// <param name="eventGolferId"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static async Task<string> AddContestEntry(int contestId, int eventGolferId, string value)
        {
            // Same success-and-message contract as UpdateProfile: empty string on success, the
            // server message on refusal, a fixed error string on exception; the message key must
            // be present either way.
            WebRequest request = new WebRequest(WebRequest.Type.AddContestEntry);

            var requestMessage = new JsonObject();
            requestMessage["contestId"] = contestId;
            requestMessage["eventGolferId"] = eventGolferId;
            requestMessage["value"] = value;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();
                var jsonResponse = JsonValue.Parse(stringResponse);
                var success = jsonResponse["success"];
                var message = jsonResponse["message"];

                if (!(bool)success)
                {
                    return (string)message;
                }

                return "";
            }
            catch (Exception e)
            {
                return "There was an error saving the contest entry";
            }
        }

        /// <summary>
        /// Enables or disables two factor authentication for the logged in user.
        /// </summary>
        /// <param name="enable">Indicates if two factor is enabled or not</param>
        /// <returns>Message returned if there was an error, or empty string if "success"</returns>
        public static async Task<string> ToggleTwoFactor(bool enable)
        {
            // Sends the enable flag and follows the same empty-string-on-success contract; the
            // exception text is the one UpdateProfile uses.
            WebRequest request = new WebRequest(WebRequest.Type.ToggleTwoFactor);

            var requestMessage = new JsonObject();
            requestMessage["enable"] = enable;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();
                var jsonResponse = JsonValue.Parse(stringResponse);

                var success = jsonResponse["success"];
                var message = jsonResponse["message"];

                if (!(bool)success)
                {
                    return (string)message;
                }

                return "";
            }
            catch (Exception e)
            {
                return "There was an error saving your profile";
            }
        }

        /// <summary>
        /// Pulls team for the passed in league, that is used to populate the HeaderBar picture
        /// in the app and to allow the admin to pick home and away teams in set scoring.
        /// </summary>
        /// <param name="league">League passed in to get team for.</param>
        /// <param name="leagueType"> LeagueType if the user is in the league multiple times,
        /// For example "High School" and "Junior" leauge versions for a coach.</param>
        /// <returns>Nothing,  sets the current teams in User.Current.CurrentTeam if a team was
        /// returned.</returns>
        public static async Task GetUserTeam(League league, int leagueType)
        {
            // Sets User.Current.CurrentTeam only when success is true; otherwise, or on any error,
            // the previous team stays in place. A null User.Current throws after a successful
            // reply and is swallowed by the catch.
            WebRequest request = new WebRequest(WebRequest.Type.UserTeam);
            var requestMessage = new JsonObject();

            requestMessage["league_id"] = league.LeagueID;
            requestMessage["league_type"] = leagueType;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                JsonValue webResponse = JsonValue.Parse(stringResponse);

                if ((bool)webResponse["success"])
                {
                    School school = School.Parse(webResponse["school"]);
                    User.Current.CurrentTeam = school;
                }
            }

            catch (Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Called right after each reply is read so a duplicate session surfaces as an exception
        /// before any parsing. The test is a plain substring search on the raw text, so the phrase
        /// anywhere in the body triggers it. Only then is the body parsed and its message read; if
        /// that parse or lookup fails, a general exception is thrown instead of
        /// DuplicateSessionException.
        /// </summary>
        public static void CheckDuplicateSession(string response)
        {
            if (!response.Contains("duplicate_session"))
            {
                return; // If this isn't a duplicate session then get out.
            }

            throw new DuplicateSessionException((string)JsonValue.Parse(response)["message"]);
        }

        /// <summary>
        /// Logs out synchronously on the calling thread, then posts the UI switch to the main
        /// thread. The returned task completes only after the main-thread block has stored the
        /// message, set DuplicateFound and replaced MainPage with the login page, so awaiting
        /// callers resume after the switch.
        /// </summary>
        public static Task HandleDuplicationSessionException(DuplicateSessionException e)
        {
            var tcs = new TaskCompletionSource<bool>();

            Logout(); // Remove the session.  The user must login at server for other devices to be a unique "session"

            Device.BeginInvokeOnMainThread(() =>
            {
                // The user must log in to create the session so that if the user forgot to logout of the other device the users
                // Credentials will pop-up.
                App.CurrentApp.DuplicateSessionMessage = e.Message; // Save into Memory So You Know Not To Reject Request if Server Sends One
                App.CurrentApp.DuplicateFound = true;   // Save in App to Check on Resume.  (Perhaps you resumed app and screens are still up)

                App.CurrentApp.MainPage = new LogInPage().AsNavigationPage();

                tcs.SetResult(true);
            });

            return tcs.Task;
        }

        /// <summary>
        /// Sends the email verification email if it is not already verified,  to
        /// validate account.  Used when the user didn't verify when the app created account.
        ///
        /// To get user email and see if they are verified use the CheckEmailVerification(true) or the
        /// SendUserEmailVerification(email, code) methods.
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> SendUserEmailVerificationAppCreation(string email)
        {
            // Sends the league's LongName as app, whereas the other verification calls take app
            // from the caller; returns the server's success flag, or false on failure.
            WebRequest request = new WebRequest(WebRequest.Type.EmailVerifyAccountCreationSend);

            var requestMessage = new JsonObject();
            requestMessage["email"] = email;
            requestMessage["app"] = App.CurrentApp.Theme.League.LongName;

            try
            {
                var content = new StringContent(requestMessage.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(request.Endpoint, content);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return (bool)JsonValue.Parse(stringResponse)["success"];
            }
            catch (Exception e)
            {
                return false;
            }

        }

        /// <summary>
        /// Posts the event and round ids and turns the golfers array into seed groups; no duplicate
        /// check runs and any failure returns null.
        /// </summary>
        public static async Task<List<EventRoundOverrideSeedGroup>> GetEventRoundOverrideSeed(string eventId, string eventRoundId)
        {
            WebRequest webRequest = new WebRequest(WebRequest.Type.EventRoundOverrideSeed);

            var request = new JsonObject();
            request["event_id"] = eventId;
            request["event_round_id"] = eventRoundId;

            try
            {
                var requestContent = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(webRequest.Endpoint, requestContent);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return EventRoundOverrideSeed.CreateCollection(JsonValue.Parse(stringResponse)["golfers"]);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Same request shape as GetEventRoundOverrideSeed, returning eligibility rows parsed from
        /// the golfers array; null on failure.
        /// </summary>
        public static async Task<List<EventRoundOverrideEligibility>> GetEventRoundOverrideEligibility(string eventId, string eventRoundId)
        {
            WebRequest webRequest = new WebRequest(WebRequest.Type.EventRoundOverrideEligibility);

            var request = new JsonObject();
            request["event_id"] = eventId;
            request["event_round_id"] = eventRoundId;

            try
            {
                var requestContent = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(webRequest.Endpoint, requestContent);
                var stringResponse = await response.Content.ReadAsStringAsync();

                return CYDEVEX.Model.EventRoundOverrideEligibility.CreateCollection(JsonValue.Parse(stringResponse)["golfers"]);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a seeds array of round_id and seed pairs, one per entry in list order; an empty
        /// list sends an empty array. The body is built before the try, so a null list throws to
        /// the caller. Returns true once the reply parses as JSON, whatever it contains, and false
        /// if the post or parse throws.
        /// </summary>
        public static async Task<bool> EventRoundOverrideSeedUpdate(string eventId, string eventRoundId, List<EventRoundOverrideSeed> seeds)
        {
            WebRequest webRequest = new WebRequest(WebRequest.Type.EventRoundOverrideSeedUpdate);

            var request = new JsonObject();
            request["event_id"] = eventId; // Not technically required for the request, but it is nice to keep this in the WS
            request["event_round_id"] = eventRoundId;
            var seedUpdateList = new JsonArray();

            foreach (var seed in seeds)
            {
                var seedUpdate = new JsonObject();
                seedUpdate["round_id"] = seed.GolferRoundId;
                seedUpdate["seed"] = seed.Seed;

                seedUpdateList.Add(seedUpdate);
            }

            request["seeds"] = seedUpdateList;

            try
            {
                var requestContent = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(webRequest.Endpoint, requestContent);
                var stringResponse = await response.Content.ReadAsStringAsync();

                var json = JsonValue.Parse(stringResponse);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Eligibilities go out as round_id and elg pairs. Here the whole reply is cast to bool, so
        /// it must be a bare primitive rather than an object or array; any parse or cast failure
        /// returns false.
        /// </summary>
        public static async Task<bool> EventRoundOverrideEligibilityUpdate(string eventId, string eventRoundId, List<EventRoundOverrideEligibility> eligibilities)
        {
            WebRequest webRequest = new WebRequest(WebRequest.Type.EventRoundOverrideEligibilityUpdate);

            var request = new JsonObject();
            request["event_id"] = eventId; // Not technically required for the request, but it is nice to keep this in the WS
            request["event_round_id"] = eventRoundId;
            var eligibilityUpdateList = new JsonArray();

            foreach (var eligibility in eligibilities)
            {
                var eligibilityUpdate = new JsonObject();
                eligibilityUpdate["round_id"] = eligibility.GolferRoundId;
                eligibilityUpdate["elg"] = eligibility.Eligibility;
                eligibilityUpdateList.Add(eligibilityUpdate);
            }

            request["eligibilities"] = eligibilityUpdateList;

            try
            {

                var requestContent = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(webRequest.Endpoint, requestContent);
                var stringResponse = await response.Content.ReadAsStringAsync();


                return (bool)JsonValue.Parse(stringResponse);

            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Each element of log_items is cast to JsonObject by the foreach; one element of another
        /// kind throws, and the whole call returns an empty list rather than the items parsed so
        /// far.
        /// </summary>
        public static async Task<List<EventLogItem>> GetEventLogItems(string eventId)
        {
            WebRequest webRequest = new WebRequest(WebRequest.Type.EventLog);
            var request = new JsonObject();
            request["event_id"] = eventId;

            try
            {
                var requestContent = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(webRequest.Endpoint, requestContent);
                var stringResponse = await response.Content.ReadAsStringAsync();

                var logItems = JsonValue.Parse(stringResponse)["log_items"];

                List<EventLogItem> items = new List<EventLogItem>();

                foreach (JsonObject item in logItems)
                {
                    var logItem = EventLogItem.Parse(item);
                    items.Add(logItem);
                }

                return items;
            }
            catch (Exception e)
            {
                return new List<EventLogItem>();
            }
        }

        #endregion
    }
}
