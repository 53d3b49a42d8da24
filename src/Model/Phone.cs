using System.Text.RegularExpressions;

namespace CYDEVEX.Model
{
	/// <summary>
	/// US phone numbers: stored as ten digits ("5551234567"), shown as "(555) 123-4567".
	/// </summary>
	public static class Phone
	{
		/// <summary>
		/// Keeps the digits only and drops a leading country code 1; null or empty comes back as is.
		/// </summary>
		public static string FormatValue(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			var digits = Regex.Replace(value, @"\D", "");
			return digits.Length == 11 && digits.StartsWith("1") ? digits.Substring(1) : digits;
		}

		/// <summary>
		/// Anything that is not ten digits once formatted is shown as given.
		/// </summary>
		public static string FormatDisplay(string value)
		{
			var digits = FormatValue(value);
			if (!IsValid(digits))
				return value;

			return $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";
		}

		public static bool IsValid(string value)
		{
			var digits = FormatValue(value);
			return digits != null && digits.Length == 10;
		}
	}
}
