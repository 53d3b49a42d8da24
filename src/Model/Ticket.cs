/*
 * Holds a purchased ticket. Parse reads its amount and IDs. ToJson sends the ticket ID and Token
 * together with the league and event taken from its Package.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class Ticket
	{
		public int TicketID { get; set; }
		public decimal Amount { get; set; }
		public int WePayClientID { get; set; }
		public string MerchantID { get; set; }
		public string Token { get; set; }
		public Package Package { get; set; }

		public static Ticket Parse(JsonValue json)
		{
			return new Ticket
			{
				Amount = (decimal)json["ticket_amount"],
				TicketID = (int)json["ticket_id"],
				WePayClientID = (int)json["wepay_client_id"],
				MerchantID = (string)json["merchant_id"]
			};
		}

		public JsonObject ToJson()
		{
            var json = new JsonObject();
			// Package and Package.League must be set first. Parse never sets Token, so the caller
			// supplies it.
			json["league_id"] = Package.League.LeagueID;
			json["event_id"] = Package.Event?.EventID;
			json["ticket_id"] = TicketID;
			json["token"] = Token;
			return json;
		}

		public static string TicketTitle(int? packageId = null)
		{
			var name = "";

			// Builds a label from the current user's first and last name. Silver and gold add
			// "Season Ticket", single event adds "Event Ticket" and scorer adds "Scorer Ticket". A
			// null or unmatched ID gives the bare name.
			if (packageId == null)
				name = $"{User.Current.FirstName} {User.Current.LastName}";
			else
				switch (packageId.Value)
				{
					case (int)Package.Identifer.SilverSeasonTicket:
						name = $"{User.Current.FirstName} {User.Current.LastName} Season Ticket";
						break;
					case (int)Package.Identifer.GoldSeasonTicket:
						name = $"{User.Current.FirstName} {User.Current.LastName} Season Ticket";
						break;
					case (int)Package.Identifer.SingleEventTicket:
						name = $"{User.Current.FirstName} {User.Current.LastName} Event Ticket";
						break;
					case (int)Package.Identifer.ScorerTicket:
						name = $"{User.Current.FirstName} {User.Current.LastName} Scorer Ticket";
						break;
					default:
						name = $"{User.Current.FirstName} {User.Current.LastName}";
						break;
				}

			return name;
		}
	}
}
