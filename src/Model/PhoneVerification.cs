using System.Json;

namespace CYDEVEX.Model
{
	public class PhoneVerification
	{
		public bool PhoneVerified { get; set; }
		public bool PhoneVerificationMatches { get; set; }
		public bool SmsSent { get; set; }
		public string Email { get; set; }

		/// <summary>
		/// One endpoint answers the status check, the send and the code check, so every key is
		/// optional: a reply carries the ones its request asked about.
		/// </summary>
		public static PhoneVerification Parse(JsonValue json)
		{
			var verification = new PhoneVerification();

			if (json.ContainsKey("phone_verified"))
				verification.PhoneVerified = (bool)json["phone_verified"];
			if (json.ContainsKey("phone_verification_matches"))
				verification.PhoneVerificationMatches = (bool)json["phone_verification_matches"];
			if (json.ContainsKey("sms_sent"))
				verification.SmsSent = (bool)json["sms_sent"];
			if (json.ContainsKey("email"))
				verification.Email = (string)json["email"];

			return verification;
		}
	}
}
