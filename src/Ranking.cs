/*
 * Ranking row for a golfer or a school, built from JSON. Parse copies one object's fields, passes
 * the names through ToUppercaseFirstLetter and accepts rank either as a string or as any other
 * JSON value. ParseList builds an ObservableCollection and flags odd rows for striping.
 * Description and Description2 build the two display lines and pick the golfer or school form from
 * Type; the parser sets neither IsCutline nor CutlineDescription.
 */
using System;
using System.Collections.ObjectModel;
using System.Json;
using CYDEVEX.Extensions;
using CYDEVEX.Images;
using CYDEVEX.Theme;
using Xamarin.Forms;

namespace CYDEVEX
{
    public class Ranking
    {
        public string Type { get; set; }
        public string Rank { get; set; }
        public int Rounds { get; set; }

        private double iwr;
        
        /// <summary>
        /// Stored as a double. The setter parses with the invariant culture, so "12.5" is always
        /// 12.5, and a null string gives 0. The getter formats three decimals with the current
        /// culture, e.g. "12.500".
        /// </summary>
        public string IWR
		{
            get { return string.Format ("{0:0.000}", iwr); }
            set { iwr = Convert.ToDouble (value, System.Globalization.CultureInfo.InvariantCulture); }
		}

        public int GolferId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public string Year { get; set; }
        public int SchoolId { get; set; }
        public string SchoolName { get; set; }
        public int RosterId { get; set; }
        public string Level1 { get; set; }
        public string Level2 { get; set; }
        public string IconUrl { get; set; }
        public string SchoolIconUrl { get; set; }
        public string GolferIconUrl { get; set; }
        public bool IsOddRow { get; set; }
        public string SchoolMascot { get; set; }
        public bool IsCutline { get; set; }
        public string CutlineDescription { get; set; }

        /// <summary>
        /// Type "Individual" gives "First Last (Year)"; any other Type, including null, shows only
        /// the school name.
        /// </summary>
        public string Description
        {
            get
            {
                if (Type == "Individual")
                {
                    return $"{FirstName} {LastName} ({Year})";
                } else
                {
                    return $"{SchoolName}";
                }
            }
        }
        public string Description2
        {
            get
            {
                if (Type == "Individual")
                {
                    return $"{SchoolName} ({Level2})";
                }
                else
                {
                    // Mascot and a space are added only when set: mascot "Tigers" with level "D1"
                    // gives "Tigers (D1)"; no mascot gives "(D1)".
                    return $"{(String.IsNullOrEmpty(SchoolMascot) ? "" : SchoolMascot + " ")}({Level2})";
                }
            }
        }

        public static Ranking Parse(JsonValue json)
        {
            String rank = "";
            String firstName = "";
            String lastName = "";
            // Strings are cast directly because JsonValue.ToString would keep the JSON quotes;
            // other values use ToString, so number 3 becomes "3".
            if (json["rank"].JsonType == JsonType.String)
            {
                rank = (string)json["rank"];
            } else
            {
                rank = json["rank"].ToString();
            }


            firstName = ((string)json["first_name"]).ToUppercaseFirstLetter();
            lastName = ((string)json["last_name"]).ToUppercaseFirstLetter();
            

            // IWR goes through its property setter, so the rating string is parsed into the double
            // here.
            return new Ranking
            {
                Type = (string)json["type"],
                Rank = rank,
                Rounds = (int)json["rounds"],
                IWR = (string)json["iwr"],
                GolferId = (int)json["golfer_id"],
                FirstName = firstName,
                LastName = lastName,
                Gender = (string)json["gender"],
                Year = (string)json["year"],
                SchoolId = (int)json["school_id"],
                SchoolName = (string)json["school_name"],
                RosterId = (int)json["roster_id"],
                Level1 = (string)json["level1"],
                Level2 = (string)json["level2"],
                IconUrl = (string)json["icon_url"],
                SchoolIconUrl = (string)json["school_icon_url"],
                GolferIconUrl = (string)json["golfer_icon_url"],
                SchoolMascot = (string)json["school_mascot"]
            };
        }

        public static ObservableCollection<Ranking> ParseList(JsonValue list)
        {
            ObservableCollection<Ranking> rankingList = new ObservableCollection<Ranking>();

            for (int x = 0; x < list.Count; x++)
            {
                Ranking rankInfo = Ranking.Parse(list[x]);
                // Indexes are zero-based, so the second, fourth and later even-numbered items are
                // marked odd, e.g. index 1 gives true.
                rankInfo.IsOddRow = (x % 2 != 0);
                rankingList.Add(rankInfo);
            }
            return rankingList;
        }
    }
}
