/*
 * Maps a payment card to and from JSON. Parse reads back only the card's ID and state. ToJson
 * writes the client ID, holder name, email, number, CVV and expiry as flat fields, and nests
 * country and postal code under "address". Because the two directions use different keys, a parsed
 * Card cannot be sent back as is.
 */
using System.Collections.Generic;
using System.Json;

namespace CYDEVEX.Model
{
	public class Card
	{
		public long CardID { get; set; }
		public string CardState { get; set; }
		public int ClientID { get; set; }
		public string Name { get; set; }
		public string Email { get; set; }
		public string Number { get; set; }
		public string CVV { get; set; }
		public int ExpirationMonth { get; set; }
		public int ExpirationYear { get; set; }
		public string Zip { get; set; }
		public string Country { get; set; }

		public static Card Parse(JsonValue json)
		{
			return new Card
			{
				CardID = (long)json["credit_card_id"],
				CardState = (string)json["state"]
			};
		}

		public JsonObject ToJson()
		{
			var json = new JsonObject();
			json["client_id"] = ClientID;
			json["user_name"] = Name;
			json["email"] = Email;
			json["cc_number"] = Number;
			json["cvv"] = CVV;
			json["expiration_month"] = ExpirationMonth;
			json["expiration_year"] = ExpirationYear;
			json["address"] = new JsonObject(
				new KeyValuePair<string, JsonValue>("country", Country),
				new KeyValuePair<string, JsonValue>("postal_code", Zip)
			);
			return json;
		}
	}
}
