using System.Json;

namespace CYDEVEX.Model
{
	public class PasswordResetCodeResponse
	{
		public bool Success { get; set; }
		/// <summary>
		/// 1 means the code is wrong; any other value that it has expired.
		/// </summary>
		public int FailureReason { get; set; }

		/// <summary>
		/// failure_reason is optional (a successful reply has none).
		/// </summary>
		public static PasswordResetCodeResponse Parse(JsonValue json)
		{
			var response = new PasswordResetCodeResponse
			{
				Success = (bool)json["success"]
			};

			if (json.ContainsKey("failure_reason"))
				response.FailureReason = (int)json["failure_reason"];

			return response;
		}
	}
}
