/*
 * Reads whether an email verification matched, from the reply's email_verification_matches
 * boolean.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class EmailVerification
	{
		public bool EmailVerificationMatches { get; set; }

		public static EmailVerification Parse(JsonValue json)
		{
			return new EmailVerification
			{
				EmailVerificationMatches = (bool)json["email_verification_matches"]
			};
		}
	}
}
