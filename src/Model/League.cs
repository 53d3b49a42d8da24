/*
 * Describes a league by a numeric ID and three display names, all fixed at construction from an
 * Identifier value. The constructor looks the value up in three parallel switch tables, one per
 * name, and stores the results in properties with private setters. A League therefore never
 * changes after it is built. ToJson writes only the ID, and the names stay on the object.
 */
using System.Json;

namespace CYDEVEX.Model
{
	public class League
	{
	       /// <summary>
	       /// Each member's value becomes LeagueID and the league_id written by ToJson. Members are
	       /// listed out of numeric order, so their order here means nothing. A new member needs a
	       /// case in all three name switches, or its names come back empty without any error.
	       /// </summary>
	       public enum Identifier
        {
	        DORVIVIO = 3155170,
	        BRARANIA = 3157401,
	        DORTERIO = 3168205,
	        RALTAZA = 4950537,
	        ALRILIA = 3162405,
	        ALVEZA = 3180835,
	        ZENVEVIK = 3616071,
	        MIREREX = 5578830,
	        CYVIREN = 5445483,
	        ALRENEX = 3168827,
	        BRABETIX = 5532011,
	        RALNONIA = 5531586,
	        CALTATO = 4064071,
	        UIL = 3168754,
	        EVSADEX = 3161255,
	        PRIBERIX = 5531927,
	        PRIVIREL = 5531959,
	        MELLAFEN = 5651828,
	        VELDAVAN = 6296554,
	        TELTEVIK = 3162869,
	        SELMELIN = 3678275,
	        CALVATRO = 6321366,
	        BRASANIA = 3153304,
	        CYVIDEX = 6516620,
	        BRANONOR = 7321679,
	        LANLETEC = 7346247,
	        WELDETEC = 3168246,
	        SYLANEX = 7925923,
	        /// <summary>
	        /// An ordinary member with its own case in every name switch, not an end marker.
	        /// </summary>
	        LAST = 7932311,
	        NORREVAN = 7344442,
	        SYNONIA = 7344454,
	        SYREMEX = 7344453,
	        /// <summary>
	        /// The only negative value. Its three names are all "quaraVex".
	        /// </summary>
	        QuaraVex = -1,

        }

		/// <summary>
		/// The Identifier value as an int, and the only value ToJson writes.
		/// </summary>
		public int LeagueID { get; private set; }
		/// <summary>
		/// Comes from GetAppName and is empty for a value outside the enum.
		/// </summary>
		public string AppName { get; private set; }
		/// <summary>
		/// Comes from GetShortName and often matches the member spelling, though not always.
		/// </summary>
		public string ShortName { get; private set; }
		/// <summary>
		/// Comes from GetLongName and is the full text shown to users.
		/// </summary>
		public string LongName { get; private set; }

        /// <summary>
        /// LeagueID is the enum's numeric value, e.g. BRARANIA gives 3157401.
        /// </summary>
        static int GetID(Identifier identifier)
        {
            return (int)identifier;
        }

		/// <summary>
		/// The app name matches the short name for every league except DORVIVIO. Several names do
		/// not follow the enum member, e.g. UIL shows "TX HS", so Identifier.ToString() cannot
		/// stand in for them.
		/// </summary>
		static string GetAppName(Identifier identifier)
		{
			// Every Identifier member has a case here, so string.Empty comes back only for an int
			// cast to Identifier that is not a member, such as (Identifier)42.
			switch (identifier)
			{
				case Identifier.DORVIVIO: return "DRADADEX";
				case Identifier.BRARANIA: return "BRARANIA";
				case Identifier.QuaraVex: return "quaraVex";
				case Identifier.DORTERIO: return "DORTERIO";
				case Identifier.RALTAZA: return "RALTAZA";
				case Identifier.ALRILIA: return "ALRILIA";
				case Identifier.ALVEZA: return "ALVEZA";
				case Identifier.ZENVEVIK: return "ZENVEVIK";
				case Identifier.MIREREX: return "MIREREX";
				case Identifier.CYVIREN: return "CYVIREN";
				case Identifier.ALRENEX: return "CA HS";
				case Identifier.BRABETIX: return "HI HS";
				case Identifier.RALNONIA: return "RALNONIA";
				case Identifier.CALTATO: return "CALTATO";
				case Identifier.UIL: return "TX HS";
				case Identifier.EVSADEX: return "UT HS";
				case Identifier.PRIBERIX: return "GCAW";
				case Identifier.PRIVIREL: return "PRIVIREL";
				case Identifier.MELLAFEN: return "PA HS";
				case Identifier.VELDAVAN: return "VELDAVAN";
				case Identifier.TELTEVIK: return "IA BOYS";
				case Identifier.SELMELIN: return "IA GIRLS";
				case Identifier.CALVATRO: return "CALVATRO";
				case Identifier.BRASANIA: return "BRASANIA";
				case Identifier.CYVIDEX: return "CYVIDEX";
				case Identifier.BRANONOR: return "BRANONOR";
				case Identifier.LANLETEC: return "LANLETEC";
				case Identifier.WELDETEC: return "WELDETEC";
				case Identifier.SYLANEX: return "SYLANEX";
				case Identifier.LAST: return "LAST";
				case Identifier.NORREVAN: return "NORREVAN";
                case Identifier.SYNONIA: return "SYNONIA";
                case Identifier.SYREMEX: return "SYREMEX";
            }
			return string.Empty;
		}

		/// <summary>
		/// Short label per league. Several labels are abbreviations rather than the member name:
		/// ALRENEX gives "CA HS", and PRIBERIX gives "GCAW". An undefined value gives string.Empty.
		/// </summary>
		static string GetShortName(Identifier identifier)
		{
			switch (identifier)
			{
				case Identifier.DORVIVIO: return "DORVIVIO";
				case Identifier.BRARANIA: return "BRARANIA";
				case Identifier.QuaraVex: return "quaraVex";
				case Identifier.DORTERIO: return "DORTERIO";
				case Identifier.RALTAZA: return "RALTAZA";
				case Identifier.ALRILIA: return "ALRILIA";
				case Identifier.ALVEZA: return "ALVEZA";
				case Identifier.ZENVEVIK: return "ZENVEVIK";
				case Identifier.MIREREX: return "MIREREX";
				case Identifier.CYVIREN: return "CYVIREN";
				case Identifier.ALRENEX: return "CA HS";
				case Identifier.BRABETIX: return "HI HS";
				case Identifier.RALNONIA: return "RALNONIA";
				case Identifier.CALTATO: return "CALTATO";
				case Identifier.UIL: return "TX HS";
				case Identifier.EVSADEX: return "UT HS";
				case Identifier.PRIBERIX: return "GCAW";
				case Identifier.PRIVIREL: return "PRIVIREL";
				case Identifier.MELLAFEN: return "PA HS";
				case Identifier.VELDAVAN: return "VELDAVAN";
				case Identifier.TELTEVIK: return "IA BOYS";
				case Identifier.SELMELIN: return "IA GIRLS";
				case Identifier.CALVATRO: return "CALVATRO";
				case Identifier.BRASANIA: return "BRASANIA";
				case Identifier.CYVIDEX: return "CYVIDEX";
				case Identifier.BRANONOR: return "BRANONOR";
				case Identifier.LANLETEC: return "LANLETEC";
				case Identifier.WELDETEC: return "WELDETEC";
				case Identifier.SYLANEX: return "SYLANEX";
				case Identifier.LAST: return "LAST";
				case Identifier.NORREVAN: return "NORREVAN";
                case Identifier.SYNONIA: return "SYNONIA";
                case Identifier.SYREMEX: return "SYREMEX";
            }
			return string.Empty;
		}

		/// <summary>
		/// Full names shown to users. PRIBERIX and LANLETEC map to names unrelated to their member names, so
		/// keep these cases in step with the server's leagues, not the enum spelling.
		/// </summary>
		static string GetLongName(Identifier identifier)
		{
			// The switch has no default, so a member without a case here would get an empty
			// LongName rather than an error.
			switch (identifier)
			{
				case Identifier.DORVIVIO: return "Canyon State Schools League";
				case Identifier.BRARANIA: return "Colorado High School Activities Association";
				case Identifier.QuaraVex: return "quaraVex";
				case Identifier.DORTERIO: return "North Dakota High School Activities Association";
				case Identifier.RALTAZA: return "New York State Public High School Athletics Association";
				case Identifier.ALRILIA: return "Florida High School Athletic Association";
				case Identifier.ALVEZA: return "Michigan High School Athletic Association";
				case Identifier.ZENVEVIK: return "Traverse City Junior Golf Association";
				case Identifier.MIREREX: return "College Golf Live";
				case Identifier.CYVIREN: return "Minnesota State High School League";
				case Identifier.ALRENEX: return "California High School";
				case Identifier.BRABETIX: return "Hawaii High School";
				case Identifier.RALNONIA: return "Illinois High School";
				case Identifier.CALTATO: return "New Mexico Activities Association";
				case Identifier.UIL: return "Texas High School";
				case Identifier.EVSADEX: return "Utah High School";
				case Identifier.PRIBERIX: return "Golf Coaches Association of Wisconsin";
				case Identifier.PRIVIREL: return "Wyoming High School Activities Association";
				case Identifier.MELLAFEN: return "Pennsylvania High School";
				case Identifier.VELDAVAN: return "Eagle Junior Golfers Club";
				case Identifier.TELTEVIK: return "Iowa Boys Golf";
				case Identifier.SELMELIN: return "Iowa Girls Golf";
				case Identifier.CALVATRO: return "Highlander Junior Tour";
				case Identifier.BRASANIA: return "Pikes Peak Junior Golf";
				case Identifier.CYVIDEX: return "Colorado Golf Association";
				case Identifier.BRANONOR: return "Arizona Golf Coaches Association";
				case Identifier.LANLETEC: return "Ridgeview Links School";
				case Identifier.WELDETEC: return "South Dakota High School Activities Association";
				case Identifier.SYLANEX: return "Kensington Junior Golf Tour";
				case Identifier.LAST: return "Lansing Area Summer Tour";
				case Identifier.NORREVAN: return "Indiana High School Athletic Association";
                case Identifier.SYNONIA: return "Ohio High School Athletic Association";
                case Identifier.SYREMEX: return "Nevada Interscholastic Activites Association";
            }
			return string.Empty;
		}

		/// <summary>
		/// Runs the three lookups with the same identifier. A value outside the enum still builds a
		/// League, with its int as LeagueID and all three names empty.
		/// </summary>
		public League(Identifier identifier)
		{
			LeagueID = GetID(identifier);
			AppName = GetAppName(identifier);
			ShortName = GetShortName(identifier);
			LongName = GetLongName(identifier);
		}

		/// <summary>
		/// Writes only league_id. BRARANIA gives {"league_id": 3157401}, and no name is included.
		/// </summary>
		public JsonObject ToJson()
		{
			var json = new JsonObject();

			json["league_id"] = LeagueID;
			
			return json;
		}
	}
}
