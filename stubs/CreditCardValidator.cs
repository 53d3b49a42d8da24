// Stand-in for CreditCardValidator (CardIssuer, CreditCardBrandIgnoreLength, Luhn.CheckLuhn): brand from the number's prefix and the Luhn check.
using System.Linq;

namespace CreditCardValidator
{
	/// <summary>
	/// This stub knows only these four brands and gives Unknown for any other number, whereas the
	/// library also recognizes brands such as JCB and Diners Club.
	/// </summary>
	public enum CardIssuer { Unknown, AMEX, Discover, Mastercard, VISA }

	public static class CreditCardDetector
	{
		public static CardIssuer CreditCardBrandIgnoreLength(this string cardNumber)
		{
			string n = cardNumber ?? "";
			int Prefix(int digits) => n.Length >= digits && n.Take(digits).All(char.IsDigit) ? int.Parse(n.Substring(0, digits)) : -1;

			if (n.StartsWith("34") || n.StartsWith("37")) return CardIssuer.AMEX;
			if (n.StartsWith("4")) return CardIssuer.VISA;
			int p2 = Prefix(2), p3 = Prefix(3), p4 = Prefix(4), p6 = Prefix(6);
			if ((p2 >= 51 && p2 <= 55) || (p4 >= 2221 && p4 <= 2720)) return CardIssuer.Mastercard;
			if (p4 == 6011 || p2 == 65 || (p3 >= 644 && p3 <= 649) || (p6 >= 622126 && p6 <= 622925)) return CardIssuer.Discover;
			return CardIssuer.Unknown;
		}
	}

	public static class Luhn
	{
		public static bool CheckLuhn(string number)
		{
			number = (number ?? "").Replace(" ", "");
			if (number.Length == 0 || !number.All(char.IsDigit)) return false;
			int sum = 0;
			for (int i = 0; i < number.Length; i++)
			{
				int d = number[number.Length - 1 - i] - '0';
				if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
				sum += d;
			}
			return sum % 10 == 0;
		}
	}
}
