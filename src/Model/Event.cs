/*
 * Holds one event read from server JSON and turns its fields into display text and into permission
 * checks for the signed-in user. Parse fills an Event field by field inside one try block, and on
 * any exception it returns the event as filled so far. The permission properties compare
 * User.Current's email or name, trimmed and lower-cased, with the Officials, SecureScorers,
 * SecureManagers and SecureGolfers lists, and they read App.CurrentApp.Theme. Their answers
 * therefore change with the signed-in user and theme. CanScore and CanManagerAttest build on
 * HasSecureGolfer, HasSecureScorer and IsManagerAttest.
 */
using System;
using System.Json;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CYDEVEX.Model
{
	public class Event
	{
		public string EventID { get; set; }
		public string Name { get; set; }
		public string ImageUrl { get; set; }
		public int RelativeTimeID { get; set; } // -1 = past; 0 = live; 1 = future
		public int TypeID { get; set; } // 1 = Invitational; 2 = Freedom; 3 = Practice
		/// <summary>
		/// Server text in the form "dddd, MMMM d, yyyy", possibly with ordinal suffixes on the day.
		/// The DateTime property parses it once.
		/// </summary>
		public string Date { get; set; }
		public string EventUseHandicap { get; set; }
		public string Gender { get; set; }
		public string Level { get; set; }
		public bool SecureScoring { get; set; }
        /// <summary>
        /// Parse never produces GolferScorer.
        /// </summary>
        public ScoringType SecureScoringType { get; set; }
        /// <summary>
        /// Email addresses. HasSecureScorer matches the user's email against them, ignoring case
        /// and surrounding spaces.
        /// </summary>
        public List<string> SecureScorers { get; set; }
        /// <summary>
        /// Matched by name in IsGolferAttest and by email in HasSecureGolfer.
        /// </summary>
        public List<SecureGolfer> SecureGolfers { get; set; }
        /// <summary>
        /// Email addresses, read either from a JSON object's values or from a JSON array.
        /// IsManagerAttest matches the user's email against them.
        /// </summary>
        public List<string> SecureManagers { get; set; }
        /// <summary>
        /// Email addresses. A listed official passes both HasSecureScorer and IsManagerAttest.
        /// </summary>
        public List<string> Officials { get; set; }
		public bool HasPaceOfPlay { get; set; }
        public bool IsFree { get; set; }
		public bool IsTicketed { get; set; }
		/// <summary>
		/// Read only when ticket_ticketed is present, together with the other ticket flags;
		/// otherwise it stays 0.
		/// </summary>
		public float TicketPrice { get; set; }
		public bool DisableSeasonTicket { get; set; }
		public bool DisableRevenueSharing { get; set; }
        public bool ExchangeScorecard { get; set; }
        public bool HoleByHoleAttest { get; set; }
        public bool IsSeeded { get; set; }
        /// <summary>
        /// Parse never sets this, so it stays false unless assigned directly.
        /// </summary>
        public bool IsManagerOverride { get; set; } = false;
		public List<EventBanner> EventBanners { get; set; }

		/// <summary>
		/// Guard for EventMobileBanner. It is true only when the list exists and holds at least one
		/// mobile banner, and it returns false rather than throwing on a null list.
		/// </summary>
		public bool HasEventMobileBanners
		{
			get
			{
				if (EventBanners != null)
				{
					return EventBanners.Count(p => p.BannerType == EventBannerType.MobileBanner) > 0;
				}
				return false;
			}
		}

		/// <summary>
		/// Static, so every event draws from the same generator.
		/// </summary>
		static Random rnd = new Random();

		/// <summary>
		/// Picks one mobile banner at random on every read, so two reads can return different
		/// banners. With three mobile banners, rnd.Next(0, 3) yields index 0, 1 or 2. With none,
		/// Next(0, 0) returns 0 and indexing the empty list throws; a null EventBanners also
		/// throws. Check HasEventMobileBanners first.
		/// </summary>
		public EventBanner EventMobileBanner
		{
			get
			{
				var mobileBanners = EventBanners.Where(p => p.BannerType == EventBannerType.MobileBanner).ToList();
				var rndIndex = rnd.Next(0, mobileBanners.Count());
				return mobileBanners[rndIndex];

			}
		}

		/// <summary>
		/// Values match RelativeTimeID, so compare against casts such as (int)RelativeTime.Live.
		/// </summary>
		public enum RelativeTime
		{
			Past = -1,
			Live = 0,
			Future = 1
		}

		/// <summary>
		/// Inside Event this nested name hides System.Type. Its values match TypeID.
		/// </summary>
		public enum Type
		{
			Invitational = 1,
			Freedom = 2,
			Practice = 3			
		}

		/// <summary>
		/// Parse maps the secure_scoring_type text onto these values rather than reading a number.
		/// </summary>
		public enum ScoringType
		{
			None = 0,
			Golfer = 1,
			Scorer = 2,
            GolferScorer = 3
		}

		/// <summary>
		/// One entry of secure_golfers. Parse puts "" in any field whose key is missing.
		/// </summary>
		public class SecureGolfer
		{
			public string First { get; set; }
			public string Last { get; set; }
            public string Email { get; set; }
		}

		/// <summary>
		/// Upper-cases only the first character and keeps the rest as sent: "varsity" gives
		/// "Varsity", and "jV" gives "JV". Null or empty gives "".
		/// </summary>
		public string LevelDescription
		{
			get
			{
				if (string.IsNullOrEmpty(Level))
				{
					return "";
				}

				return Char.ToUpper(Level.First()) + String.Join("", Level.Skip(1));
			}
		}

		/// <summary>
		/// Any TypeID other than 1 or 2 reads as "Practice". That includes 0, left when Parse stops
		/// before event_type.
		/// </summary>
		public string TypeDescription
		{
			get
			{
				if (this.TypeID == (int)Type.Invitational)
				{
					return "Invitational";
				}
				else if (this.TypeID == (int)Type.Freedom)
				{
					return "Freedom";
				}

                return "Practice";
			}
		}

		/// <summary>
		/// Matches only the first letter, ignoring case. "B" or "M" give "Boys", "G" or "F" give
		/// "Girls", and any other non-empty value such as "C" gives "Coed".
		/// </summary>
		public string GenderDescription
		{
			get
			{
				if (string.IsNullOrEmpty(this.Gender))
				{
					return "";
				}

                if (this.Gender.ToLower().StartsWith("b"))
                {
                    return "Boys";
                }
				if (this.Gender.ToLower().StartsWith("m"))
				{
					return "Boys";
				}

                if (this.Gender.ToLower().StartsWith("g"))
                {
                    return "Girls";
                }
				if (this.Gender.ToLower().StartsWith("f"))
				{
					return "Girls";
				}

                return "Coed";
			}
		}

        /// <summary>
        /// Depends only on the app theme's ticketing flag, so it is the same for every event.
        /// </summary>
        public bool ShowThirdRow
        {
            get
            {
                if (App.CurrentApp.Theme.UseTicketing)
                {
                    return true;
                }
                return false;
            }
        }

		/// <summary>
		/// Joins the parts with single spaces even when a part is empty, so Gender "", Level "" and
		/// TypeID 1 give "  Invitational".
		/// </summary>
		public string ThirdRowDescription
		{
			get
			{
                return $"{GenderDescription} {LevelDescription} {TypeDescription}";
			}
		}

		/// <summary>
		/// DateTime.MaxValue marks "not parsed yet", and the first read of DateTime overwrites it.
		/// </summary>
		DateTime dateTime = DateTime.MaxValue;

        public DateTime DateTime
		{
			get
			{
				// Parsed only once, so a later change to Date is not reflected. A failed
				// TryParseExact sets dateTime to DateTime.MinValue, which is then returned on
				// every read without retrying. Date must not be null, since Regex.Replace rejects
				// null input.
				if (dateTime == DateTime.MaxValue)
				{
                    // Strips ordinal suffixes so "3rd" becomes "3" before parsing. Day and month
                    // names are the server's English ones, whatever the device's culture.
                    DateTime.TryParseExact(Regex.Replace(Date, @"\b(\d+)(?:st|nd|rd|th)\b", "$1"), "dddd, MMMM d, yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime);
                }
				return dateTime;
			}
		}

		/// <summary>
		/// Not set by Parse.
		/// </summary>
		public string LastEventRoundID { get; set; }

		/// <summary>
		/// Comma-and-space list in Courses order: courses "North" and "South" give "North, South".
		/// An empty list gives "", and a null Courses throws.
		/// </summary>
		public string CourseNames
		{
			get
			{
				return string.Join(", ", this.Courses.Select(c => c.Name).ToArray());
			}
		}

		/// <summary>
		/// Same joining as CourseNames, over Clubs.
		/// </summary>
		public string ClubNames
		{
			get
			{
				return string.Join(", ", this.Clubs.Select(c => c.Name).ToArray());
			}
		}


		/// <summary>
		/// Same joining as CourseNames, over Teams.
		/// </summary>
		public string TeamNames
		{
			get
			{
				return string.Join(", ", this.Teams.Select(t => t.Name).ToArray());
			}
		}

		/// <summary>
		/// Parse builds these as List instances from the JSON arrays, each element going through
		/// the item type's own Parse.
		/// </summary>
		public IReadOnlyList<Course> Courses { get; set; }
		public IReadOnlyList<Club> Clubs { get; set; }
		public IReadOnlyList<Team> Teams { get; set; }

		/// <summary>
		/// Without secure scoring, anyone may score. With it, the Golfer type defers to
		/// HasSecureGolfer, while Scorer and None defer to HasSecureScorer. GolferScorer matches no
		/// branch and keeps canScore false, so it returns false.
		/// </summary>
		public bool CanScore
		{
			get
			{
				var canScore = true;

				if (this.SecureScoring)
				{
					canScore = false;

					if (this.SecureScoringType == ScoringType.Golfer)
					{
						return this.HasSecureGolfer;
					}
					else if (this.SecureScoringType == ScoringType.Scorer)
					{
						return this.HasSecureScorer;
					}
                    else if (this.SecureScoringType == ScoringType.None)
                    {
                        return this.HasSecureScorer;
                    }
				}

				return canScore;
			}
		}


		/// <summary>
		/// Only users whose type is exactly Golfer qualify. GolferParent, Coach and GolferCoach,
		/// which HasSecureGolfer accepts, do not.
		/// </summary>
		public bool CanAttest
		{
			get
			{
				var ca = false;
				if (this.SecureScoring && this.SecureScoringType == ScoringType.Golfer && User.Current.UserType.UserTypeID == (int)UserType.Identifier.Golfer)
				{
					ca = true;
				}
				return ca;
			}
		}

        /// <summary>
        /// Requires Golfer-type secure scoring and the user's email among Officials or
        /// SecureManagers.
        /// </summary>
        public bool CanManagerAttest
        {
            get
            {
                var ca = false;
                if (this.SecureScoring && this.SecureScoringType == ScoringType.Golfer && this.IsManagerAttest)
                {
                    ca = true;
                }
                return ca;
            }
        }

        /// <summary>
        /// Compares first and last names, trimmed and lower-cased, with each secure golfer and
        /// stops at the first match. SecureGolfers and both user names must be non-null.
        /// </summary>
        public bool IsGolferAttest
        {
            get
            {
                var ia = false;
                var u_fn = User.Current.FirstName.ToLower().Trim();
                var u_ln = User.Current.LastName.ToLower().Trim();
                foreach (var sg in this.SecureGolfers)
                {
                    var fn = sg.First.ToLower().Trim();
                    var ln = sg.Last.ToLower().Trim();
                    if (fn.Equals(u_fn) && ln.Equals(u_ln))
                    {
                        ia = true;
                        break;
                    }
                }

                return ia;
            }
        }


        /// <summary>
        /// Checks Officials first, then SecureManagers, and a match in either list gives true. Both
        /// lists must be non-null, which Parse ensures once it gets past the points where it
        /// creates them.
        /// </summary>
        public bool IsManagerAttest
        {
            get
            {
                var ca = false;
                var u_em = User.Current.Email.ToLower().Trim();
                foreach (var sm in this.Officials)
                {
                    var em = sm.ToLower().Trim();
                    if (em.Equals(u_em))
                    {
                        ca = true;
                        break;
                    }
                }
                foreach (var sm in this.SecureManagers)
                {
                    var em = sm.ToLower().Trim();
                    if (em.Equals(u_em))
                    {
                        ca = true;
                    }
                }

                return ca;
            }
        }

        /// <summary>
        /// True exactly when SecureScoring is set, whatever the scoring type or user.
        /// </summary>
        public bool CanNeedRuling
        {
            get
            {
                var ca = false;
                if (this.SecureScoring)
                {
                    ca = true;
                }
                return ca;
            }
        }

        /// <summary>
        /// With extended registration, users of type Golfer, GolferParent, Coach or GolferCoach
        /// pass without any list check. Everyone else passes only if their trimmed, lower-cased
        /// email equals a secure golfer's email.
        /// </summary>
        public bool HasSecureGolfer
        {
            get
            {
                bool isGolfer = false;

                if (App.CurrentApp.Theme.UseExtendedRegistration)
                {
                    switch (User.Current.UserType.UserTypeID)
                    {
                        case (int)UserType.Identifier.Golfer:
                        case (int)UserType.Identifier.GolferParent:
                        case (int)UserType.Identifier.Coach:
                        case (int)UserType.Identifier.GolferCoach:
                            return true;
                    }
                }


                var u_em = User.Current.Email.ToLower().Trim();
                foreach (var sg in this.SecureGolfers)
                {
                    // Entries with no email are skipped so that a user with an empty email cannot
                    // match them.
                    if (!string.IsNullOrEmpty(sg.Email))
                    {
                        var em = sg.Email.ToLower().Trim();
                        if (u_em.Equals(em))
                        {
                            return true;
                        }
                    }
                }

                return isGolfer;
            }
        }

        /// <summary>
        /// Tries SecureScorers, then Officials, then falls back to HasSecureGolfer. Under
        /// ScoringType.Scorer, a user who passes HasSecureGolfer may therefore also score.
        /// </summary>
        public bool HasSecureScorer
		{
			get
			{
                var u_em = User.Current.Email.ToLower().Trim();
				foreach (var se in this.SecureScorers)
				{
				    var em = se.ToLower().Trim();
				    if (em.Equals(u_em))
					{
						return true;
					}
				}
                foreach (var se in Officials)
                {
                    var em = se.ToLower().Trim();
                    if (em.Equals(u_em))
                    {
                        return true;
                    }
                }

				return HasSecureGolfer;
			}
		}

		/// <summary>
		/// Keys read without a check are cast directly. Optional ones are guarded with ContainsKey
		/// and keep their defaults when absent.
		/// </summary>
		public static Event Parse(JsonValue json)
		{
			var e = new Event();
            try
            {
                e.EventID = (string)json["event_id"];
                e.Name = (string)json["event_name"];
                e.ImageUrl = (string)json["event_image"];
                e.RelativeTimeID = (int)json["event_reltime"];
                e.TypeID = (int)json["event_type"];
                e.Date = (string)json["event_date"];
                e.EventUseHandicap = (string)json["event_use_handicap"];
                e.HasPaceOfPlay = (bool)json["event_pace"];
                e.Courses = new List<Course>(from v in (JsonArray)json["event_courses"] select Course.Parse(v));
                e.Clubs = new List<Club>(from v in (JsonArray)json["event_clubs"] select Club.Parse(v));
                e.Teams = new List<Team>(from v in (JsonArray)json["event_teams"] select Team.Parse(v));
                e.Level = (string)json["event_level"];
                e.Gender = (string)json["event_gender"];
                e.ExchangeScorecard = (bool)json["exchange_scorecard"];
                // A missing has_seeds or hole_by_hole_attest leaves the flag false.
                if (json.ContainsKey("has_seeds"))
                {
                    e.IsSeeded = (bool)json["has_seeds"];
                }
                if (json.ContainsKey("hole_by_hole_attest"))
                {
                    e.HoleByHoleAttest = (bool)json["hole_by_hole_attest"];
                }
                // Created before reading, so IsManagerAttest sees an empty list rather than null
                // when the key is absent.
                e.SecureManagers = new List<string>();
                if (json.ContainsKey("secure_managers"))
                {
                    var sm = json["secure_managers"];
                    // Managers may arrive as an object, whose values are taken and keys ignored,
                    // or as a plain array.
                    if (sm is JsonObject)
                    {
                        var managersObject = (JsonObject)sm;
                        foreach (var key in managersObject.Keys.ToList())
                        {
                            e.SecureManagers.Add((string)managersObject[key]);
                        }
                    }
                    else
                    {
                        foreach (JsonValue se in sm)
                        {
                            e.SecureManagers.Add((string)se);
                        }
                    }
                }
                // When ticket_ticketed is present, the four other ticket keys are read as well.
                if (json.ContainsKey("ticket_ticketed"))
                {
                    e.IsTicketed = (bool)json["ticket_ticketed"];
                    e.TicketPrice = (float)json["ticket_price"];
                    e.DisableSeasonTicket = (bool)json["ticket_disable_season_ticket"];
                    e.DisableRevenueSharing = (bool)json["ticket_disable_revenue_sharing"];
                    e.IsFree = (bool)json["ticket_free"];
                }
                // Empty when officials is absent, so the permission loops can still run.
                e.Officials = new List<string>();
                if (json.ContainsKey("officials"))
                {
                    foreach (var t in (JsonArray)json["officials"])
                    {
                        e.Officials.Add((string)t);
                    }
                }

                if (json.ContainsKey("secure_scoring"))
                {
                    var secureScoring = (string)json["secure_scoring"];
                    // Only the exact string "1" turns secure scoring on. Any other value, such as
                    // "0", disables it.
                    if (secureScoring.Equals("1"))
                    {
                        e.SecureScoring = true;
                        e.SecureScorers = new List<string>();
                        e.SecureGolfers = new List<SecureGolfer>();

                        foreach (var secureScorer in (JsonArray)json["secure_scorers"])
                        {
                            e.SecureScorers.Add((string)secureScorer);
                        }
                        foreach (var secureGolfer in (JsonArray)json["secure_golfers"])
                        {
                            // A missing name or email becomes "" rather than null, so the ToLower
                            // calls in the permission checks have a string to work on.
                            var f = secureGolfer.ContainsKey("first") ? (string)secureGolfer["first"] : "";
                            var l = secureGolfer.ContainsKey("last") ? (string)secureGolfer["last"] : "";
                            var em = secureGolfer.ContainsKey("email") ? (string)secureGolfer["email"] : "";
                            e.SecureGolfers.Add(new SecureGolfer() { First = f, Last = l, Email = em });
                        }
                        // Only "", "golfer" and "scorer" are recognised. Any other text keeps the
                        // default None.
                        var ss_type = (string)json["secure_scoring_type"];
                        if (ss_type.Equals(""))
                        {
                            e.SecureScoringType = ScoringType.None;
                        }
                        else if (ss_type.Equals("golfer"))
                        {
                            e.SecureScoringType = ScoringType.Golfer;
                        }
                        else if (ss_type.Equals("scorer"))
                        {
                            e.SecureScoringType = ScoringType.Scorer;
                        }
                    }
                    else
                    {
                        // The lists are still created empty so the permission properties can
                        // iterate them.
                        e.SecureScoring = false;
                        e.SecureScoringType = ScoringType.None;
                        e.SecureScorers = new List<string>();
                        e.SecureGolfers = new List<SecureGolfer>();
                    }
                }
                else
                {
                    // Same defaults as when secure_scoring is not "1".
                    e.SecureScoring = false;
                    e.SecureScoringType = ScoringType.None;
                    e.SecureScorers = new List<string>();
                    e.SecureGolfers = new List<SecureGolfer>();
                }

                e.EventBanners = new List<EventBanner>();
                if (json.ContainsKey("event_banners"))
                {
                    foreach (var jvalue in (JsonArray)json["event_banners"])
                    {
                        var eventBanner = new EventBanner();
                        eventBanner.Id = (int)jvalue["id"];
                        eventBanner.Url = (string)jvalue["url"];
                        eventBanner.ImageUrl = (string)jvalue["image_url"];
                        // Every banner from this array is marked as a mobile banner, so all of
                        // them are candidates for EventMobileBanner.
                        eventBanner.BannerType = EventBannerType.MobileBanner;

                        e.EventBanners.Add(eventBanner);
                    }
                }
            }
            catch (Exception)
            {
                // Any parse error is swallowed and the partly filled event is returned. Fields
                // after the failing key keep their defaults, and lists not yet created stay null.
                return e;
            }
			return e;
		}
	}
}
