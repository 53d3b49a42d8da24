/*
 * Describes a ticket package for sale. PackageID, compared against Identifer, picks the text for
 * Name, Title, PriceLabel, Subtitle and Subsubtitle. Type 10 packages take their title and
 * description from extra JSON fields instead. Parse reads a package, and ToJson builds a request
 * from it, its League and Event, and the members added through AddMember.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Json;

namespace CYDEVEX.Model
{
	public class Package
	{
		/// <summary>
		/// Private and exposed read-only through Members. Within this class, AddMember and
		/// ClearMembers are the only ways to change it.
		/// </summary>
		List<Member> members = new List<Member>();

		/// <summary>
		/// Each value is compared against PackageID, so the numbers matter, not their order.
		/// </summary>
		public enum Identifer
		{
			ScorerTicket = 4,
			SingleEventTicket = 1,
			SilverSeasonTicket = 2,
			GoldSeasonTicket = 3,
			TicketPackage = 10,
            ExploreOther = 999
		}

		public int PackageID { set; get; }
		public decimal Price { set; get; }
		public int TypeID { get; set; }
		public League League { set; get; }
		public Event Event { set; get; }

		public int SchoolId { get; set; }

		public int GolferId { get; set; }

		public int TaxonomyId { get; set; }

		public bool IncludesRankings { get; set; }

		public string ExtendedTitle { get; set; }

		public string ExtendedDescription { get; set; }

		public string StartDate { get; set; }
		public string EndDate { get; set; }
		public int? SeasonId { get; set; }
		public string Group { get; set; }

		public IReadOnlyList<Member> Members => members;
		public void AddMember(Member member) => members.Add(member);
		public void ClearMembers() => members.Clear();

		/// <summary>
		/// TicketPackage has no case here and gets an empty Name. Title uses ExtendedTitle for it
		/// instead.
		/// </summary>
		public string Name
		{
			get
			{
				switch (PackageID)
				{
					case (int)Identifer.SingleEventTicket:
						return "Single Event Ticket (1 person)";
					case (int)Identifer.SilverSeasonTicket:
						return "Single Season Ticket (1 person)";
					case (int)Identifer.GoldSeasonTicket:
						return "Family Season Ticket (4 People)";
					case (int)Identifer.ScorerTicket:
						return "I want to be a scorer.";
					case (int)Identifer.ExploreOther:
						return "Explore other Ticket Packages";
					default:
						return string.Empty;
				}
			}
		}

		public string Title
		{
			get
			{
				if (PackageID == (int)Identifer.ScorerTicket)
					return Name;

				if (PackageID == (int)Identifer.TicketPackage)
					return ExtendedTitle;

				return string.Format("{0}", Name);
			}
		}

		public string PriceLabel
		{
			get
			{
				if (PackageID == (int)Identifer.ScorerTicket)
					return "";

				if (PackageID == (int)Identifer.ExploreOther)
					return "";
				
				// hasCents is true when Price has no fractional part, and true selects the
				// whole-currency format. In an en-US culture, 25.00 shows as "$25" and 25.50 as
				// "$25.50".
				var hasCents = (Price % 1) == 0;
				return hasCents ? string.Format("{0:C0}", Price) : string.Format("{0:C2}", Price);
			}
		}

		public string Subtitle
		{
			get
			{
				switch (PackageID)
				{
					case (int)Identifer.SingleEventTicket:
						return "Access to the event Leaderboards, Pairings,";
					case (int)Identifer.SilverSeasonTicket:
						return "Access to all regular season events";
					case (int)Identifer.GoldSeasonTicket:
						return "Access to all regular season events";
					case (int)Identifer.ScorerTicket:
						return "Access event as scorer";
					case (int)Identifer.TicketPackage:
						return ExtendedDescription;
					default:
						return string.Empty;
				}
			}
		}

		public string Subsubtitle
		{
			get
			{
                // Checks run in order. Scorer, single-event and ticket packages show "Scorecards &
                // Statistics", and Explore Other shows nothing. Every other ID, including both
                // season tickets, gets the rankings line.
                if (PackageID == (int)Identifer.ScorerTicket || PackageID == (int)Identifer.SingleEventTicket)
                    return "Scorecards & Statistics";

				if (PackageID == (int)Identifer.ExploreOther)
					return "";
				
				if (PackageID == (int)Identifer.TicketPackage)
					return "Scorecards & Statistics";
				

				return "Plus League Rankings & Statistics";
			}
		}

		public int RequiredMemberCount
		{
			get
			{
				// Only the family season ticket requires a member to be added.
				if (PackageID == (int)Identifer.GoldSeasonTicket)
					return 1;

				return 0;
			}
		}

		public static Package Parse(JsonValue json)
		{
			var package = new Package
			{
				PackageID = (int)json["package_id"],
				Price = (decimal)json["package_price"],
				TypeID = (int)json["package_type"]
			};

			// The extended fields are read together, and only when package_tid is present. Group
			// is then set to an empty string if it is still null.
			if (json.ContainsKey("package_tid"))
			{
				package.TaxonomyId = (int)json["package_tid"];
				package.ExtendedTitle = (string)json["package_title"];
				package.ExtendedDescription = (string)json["package_description"];
				package.IncludesRankings = (bool)json["package_includes_rankings"];
				package.StartDate = (string)json["package_start"];
				package.EndDate = (string)json["package_end"];
				package.SeasonId = (int)json["package_season_id"];
				package.Group = (string)json["package_group"];
			}

			if (package.Group == null)
				package.Group = "";

			return package;
		}



		public JsonObject ToJson()
		{
			var json = new JsonObject();
			// League must be set before calling ToJson. A null Event sends a null event_id.
			json["league_id"] = League.LeagueID;
			json["event_id"] = Event?.EventID;
			json["package_id"] = PackageID;
			// Member emails and full names go into two arrays in the same order, so a position
			// links each email to its name. With no members, both arrays are empty.
			json["members"] = new JsonArray(
				(Members.Count > 0 ? Members.Select(m => (JsonValue)m.Email) : new List<JsonValue>())
			);
			json["members_names"] = new JsonArray(
				(Members.Count > 0 ? Members.Select(m => (JsonValue)m.FullName) : new List<JsonValue>())
			);
			// School, golfer and taxonomy IDs are sent only when non-zero.
			if (SchoolId != default(int))
				json["school_id"] = SchoolId;
			if (GolferId != default(int))
				json["golfer_id"] = GolferId;
			if (TaxonomyId != default(int))
				json["taxonomy_id"] = TaxonomyId;
			return json;
		}
	}
}
