/*
 * Maps a two-value gender Identifier to a one-letter code and a word, and maps a code back to its
 * word.
 */
using System;
using System.Net.Cache;
using System.Json;

namespace CYDEVEX.Model
{
	public class Gender
	{
	    public enum Identifier
	    {
	        Male    =   1,
            Female  =   2
	    }

	    public string  Code { get; set; }
	    public string  Description { get; set; }
        public Identifier  Id { get; set; }

		/// <summary>
		/// Fills Code and Description from the same identifier, so Female gives "F" and "Female".
		/// </summary>
		public Gender(Identifier identifier)
		{
			Code = GetCode(identifier);
            Description = GetDescription(identifier);
			Id = identifier;
		}

		public static string GetCode(Identifier identifier)
		{
		    switch (identifier)
		    {
		        case Identifier.Male:
		            return "M";
                case Identifier.Female:
                    return "F";
		    }

		    // Reached only for values outside the enum, such as (Identifier)0.
		    return string.Empty;
		}
        
		public static string GetDescription(Identifier identifier)
		{
			switch (identifier)
			{
				case Identifier.Male: return "Male";
				case Identifier.Female: return "Female";
			}
			return string.Empty;
		}

		public static string GetDescription(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return "";
			}

			// Upper-casing lets "m" and "f" match. Any other code, such as "X", gives
			// string.Empty.
			code = code.ToUpper();

			switch (code) {
				case "M": return "Male"; 
				case "F": return "Female";
			}

			return string.Empty;
		}
	}
}
