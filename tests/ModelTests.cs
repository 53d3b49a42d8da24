/*
 * Unit tests for the app's model parsers and a few view classes, fed inline JSON instead of server
 * replies. Each test parses a hand-made reply with a type's Parse or FromRequest-style method and
 * checks the resulting properties. The cases cover optional keys, JSON that holds either one
 * object or an array, failure replies, a leaderboard row that fails to parse, and
 * culture-dependent parsing. The last test starts the app so that Xamarin.Forms is set up, and
 * listens to its internal log for warnings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Json;
using System.Linq;
using CYDEVEX.API;
using CYDEVEX.Model;
using CYDEVEX.View;
using Xamarin.Forms;
using Xunit;

namespace CYDEVEX.Tests
{
    public class ModelTests
    {
        [Fact]
        public void EventRoundIsOpenOnlyForTheString1AndSkipsAbsentOptionalKeys()
        {
            // Only the string "1" marks a round open. The second round has "0" and no RFORMAT key,
            // which must give a null Format instead of an exception.
            var open = EventRound.Parse(JsonValue.Parse("{\"EVENTROUNDID\":\"7\",\"ROUNDNUMBER\":\"2\",\"DATE\":\"May 1\",\"ISOPEN\":\"1\",\"RFORMAT\":\"foursomes\"}"));
            var closed = EventRound.Parse(JsonValue.Parse("{\"EVENTROUNDID\":\"8\",\"ROUNDNUMBER\":\"3\",\"DATE\":\"May 2\",\"ISOPEN\":\"0\"}"));

            Assert.True(open.IsOpen);
            Assert.Equal("foursomes", open.Format);
            // Title is built from ROUNDNUMBER, so round number 2 reads Round 2.
            Assert.Equal("Round 2", open.Title);
            Assert.False(closed.IsOpen);
            Assert.Null(closed.Format);
        }
            [Fact]
        public void PairingTakesOneGolferObjectOrAnArrayAndBlanksAPlaceholderThru()
        {
            // GOLFERS.GOLFER may be a single object or an array, and the placeholder &nbsp; in
            // THRU parses to an empty string.
            var one = EventRoundPairing.Parse(JsonValue.Parse("{\"PAIRINGID\":\"1\",\"TIME\":\"8:00\",\"HOLE\":\"1\",\"THRU\":\"&nbsp;\",\"GOLFERS\":{\"GOLFER\":{\"NAME\":\"Sam Ortiz\"}}}"));
            var two = EventRoundPairing.Parse(JsonValue.Parse("{\"PAIRINGID\":\"2\",\"TIME\":\"8:10\",\"HOLE\":\"10\",\"AVERAGESECONDS\":75,\"GOLFERS\":{\"GOLFER\":[{\"NAME\":\"Ada Cole\"},{\"NAME\":\"Ben Moss\"}]}}"));
            var none = EventRoundPairing.Parse(JsonValue.Parse("{\"PAIRINGID\":\"3\",\"TIME\":\"8:20\",\"HOLE\":\"1\",\"GOLFERS\":{}}"));

            Assert.Equal(new[] { "Sam Ortiz" }, one.Golfers);
            Assert.Equal("", one.Thru);
            Assert.Equal(new[] { "Ada Cole", "Ben Moss" }, two.Golfers);
            // AVERAGESECONDS of 75 gives a pace of 1:15, minutes then seconds.
            Assert.Equal("1:15", two.GroupPace);
            // Matches finds a golfer by part of a name regardless of case, so moss matches Moss.
            Assert.True(two.Matches("moss"));
            // An empty GOLFERS object gives an empty list, not null.
            Assert.Empty(none.Golfers);
        }

        [Fact]
        public void AFailedReplyCarriesTheServersMessageAndMayAskToResetThePassword()
        {
            var wrong = WebResponse.FromRequest(new WebRequest(WebRequest.Type.Login), "{\"success\":false,\"message\":\"The email address or password is incorrect.\"}");
            var forgot = WebResponse.FromRequest(new WebRequest(WebRequest.Type.Login), "{\"success\":false,\"message\":\"Too many tries.\",\"forgot\":true}");
            // The card reply parser takes its message from error_description rather than from
            // message.
            var declined = WebResponse.FromWePayRequest(new WebRequest(WebRequest.Type.CreateCard), "{\"error\":\"invalid_request\",\"error_description\":\"Card declined\"}");

            Assert.False(wrong.Success);
            Assert.Equal("The email address or password is incorrect.", wrong.FailureDescription);
            Assert.Equal(WebResponse.WebResponseFailureReason.Default, wrong.FailureReason);
            // The forgot flag sets the Forgot reason; without it, the reason stays Default.
            Assert.Equal(WebResponse.WebResponseFailureReason.Forgot, forgot.FailureReason);
            Assert.False(declined.Success);
            Assert.Equal("Card declined", declined.FailureDescription);
        }

        [Fact]
        public void ALeaderboardRowThatFailsToParseLeavesTheLaterRowsTheirOwnIds()
        {
            // The first leaderboard_html entry is the header and takes no id. Ids are paired with
            // rows by position, and the row with an unreadable golfer id is dropped. The third row
            // therefore keeps 13 instead of shifting to 12.
            var board = EventLeaderboardHtml.Parse(JsonValue.Parse("{\"lbgoto\":\"\",\"ids\":[\"11\",\"12\",\"13\"],\"leaderboard_html\":[{\"Pos\":\"Pos\"},{\"Pos\":\"1\"},{\"Pos\":\"2\",\"EventGolfer1Ids\":[\"x\"]},{\"Pos\":\"3\"}]}"), null);

            Assert.Equal(new[] { "11", "13" }, board.LeaderboardRows.Select(r => r.ID));
        }

        [Fact]
        public void AnEventsManagersArrayEnglishDateAndADottedRatingReadRightInAFrenchCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // French culture uses a decimal comma and French month names, so parsing that followed
            // the current culture would misread the English date and the dotted rating.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var e = Event.Parse(JsonValue.Parse("{\"event_id\":\"1\",\"event_name\":\"Spring Open\",\"event_image\":\"\",\"event_reltime\":1,\"event_type\":1,\"event_date\":\"Monday, May 4th, 2026\",\"event_use_handicap\":\"0\",\"event_pace\":false,\"event_courses\":[],\"event_clubs\":[],\"event_teams\":[],\"event_level\":\"Varsity\",\"event_gender\":\"b\",\"exchange_scorecard\":false,\"secure_managers\":[\"manager@example.com\"]}"));

                Assert.Equal(new[] { "manager@example.com" }, e.SecureManagers);
                Assert.Equal(new DateTime(2026, 5, 4), e.DateTime);
                // The rating is read with a decimal point but shown in the current culture, so
                // 71.5 comes out as 71,500.
                Assert.Equal("71,500", new Ranking { IWR = "71.5" }.IWR);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        /// <summary>
        /// Collects Xamarin.Forms log warnings so the test can check that none were raised.
        /// </summary>
        class Warnings : Xamarin.Forms.Internals.LogListener
        {
            public readonly List<string> Messages = new List<string>();
            public override void Warning(string category, string message) => Messages.Add(message);
        }

        [Fact]
        public void ABorderlessPickerStartsWithNoBorderColorAndASortChangeIsNamedSort()
        {
            // Starting the app sets up Xamarin.Forms, which the view objects below need.
            using (TestApp.Start())
            {
                var warnings = new Warnings();
                Xamarin.Forms.Internals.Log.Listeners.Add(warnings);
                // The listener list is global, so the listener is removed in finally to stop it
                // collecting from later tests.
                try { Assert.Equal(Color.Default, new BorderlessPicker().BorderColor); }
                finally { Xamarin.Forms.Internals.Log.Listeners.Remove(warnings); }
                Assert.Empty(warnings.Messages);
                var sort = new EventPairingSortBy();
                var changed = new List<string>();
                sort.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                sort.Sort = EventPairingSortBy.SortBy.Pace;
                // Contains is used because setting Sort may raise other property names besides
                // Sort.
                Assert.Contains("Sort", changed);
            }
        }
    }
}
