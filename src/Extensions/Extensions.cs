/*
 * Extension helpers: loose string checks for email and phone input, title-casing with a fixed US
 * English culture, and one-by-one bulk adding to an ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;

namespace CYDEVEX.Extensions
{
	public static class StringExtensions
	{
		public static Boolean IsEmailAddress (this string value)
		{
			if (string.IsNullOrEmpty (value)) {
				return false;
			}

			// Only requires non-whitespace text on both sides of an "@". "a@b" passes, and "a b@c"
			// fails because of the space.
			return Regex.IsMatch (value, @"^\S+@\S+$");
		}

		public static Boolean IsPhoneNumber (this string value)
		{
			if (string.IsNullOrEmpty (value)) {
				return false;
			}

			// Ensure there are at least 10 digits in the number.

			MatchCollection digits = Regex.Matches (value, @"\d");
			// Separators are ignored, so "(555) 123-4567" passes with exactly 10 digits.
			if (digits.Count < 10) {
				return false;
			}

			return true;
		}

		public static string ToUppercaseFirstLetter (this string value)
		{
			CultureInfo provider = new CultureInfo ("en-us");
			// ToTitleCase capitalizes every word, not just the first letter of the string.
			return provider.TextInfo.ToTitleCase (value);
		}
	}

	public static class ObservableCollectionExtension
	{
		public static void AddRange <T> (this ObservableCollection <T> collection, List <T> items)
		{
			foreach (T item in items) {
				// Each Add raises its own collection-changed notification.
				collection.Add (item);
			}
		}
	}
}
