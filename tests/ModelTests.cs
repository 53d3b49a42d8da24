using System.Json;
using CYDEVEX.API;
using CYDEVEX.Model;
using Xunit;

namespace CYDEVEX.Tests
{
    public class ModelTests
    {
        [Fact]
        public void EventRoundIsOpenOnlyForTheString1AndSkipsAbsentOptionalKeys()
        {
            var open = EventRound.Parse(JsonValue.Parse("{\"EVENTROUNDID\":\"7\",\"ROUNDNUMBER\":\"2\",\"DATE\":\"May 1\",\"ISOPEN\":\"1\",\"RFORMAT\":\"foursomes\"}"));
            var closed = EventRound.Parse(JsonValue.Parse("{\"EVENTROUNDID\":\"8\",\"ROUNDNUMBER\":\"3\",\"DATE\":\"May 2\",\"ISOPEN\":\"0\"}"));

            Assert.True(open.IsOpen);
            Assert.Equal("foursomes", open.Format);
            Assert.Equal("Round 2", open.Title);
            Assert.False(closed.IsOpen);
            Assert.Null(closed.Format);
        }
            [Fact]
        public void PairingTakesOneGolferObjectOrAnArrayAndBlanksAPlaceholderThru()
        {
            var one = EventRoundPairing.Parse(JsonValue.Parse("{\"PAIRINGID\":\"1\",\"TIME\":\"8:00\",\"HOLE\":\"1\",\"THRU\":\"&nbsp;\",\"GOLFERS\":{\"GOLFER\":{\"NAME\":\"Sam Ortiz\"}}}"));
            var two = EventRoundPairing.Parse(JsonValue.Parse("{\"PAIRINGID\":\"2\",\"TIME\":\"8:10\",\"HOLE\":\"10\",\"AVERAGESECONDS\":75,\"GOLFERS\":{\"GOLFER\":[{\"NAME\":\"Ada Cole\"},{\"NAME\":\"Ben Moss\"}]}}"));
            var none = EventRoundPairing.Parse(JsonValue.Parse("{\"PAIRINGID\":\"3\",\"TIME\":\"8:20\",\"HOLE\":\"1\",\"GOLFERS\":{}}"));

            Assert.Equal(new[] { "Sam Ortiz" }, one.Golfers);
            Assert.Equal("", one.Thru);
            Assert.Equal(new[] { "Ada Cole", "Ben Moss" }, two.Golfers);
            Assert.Equal("1:15", two.GroupPace);
            Assert.True(two.Matches("moss"));
            Assert.Empty(none.Golfers);
        }

        [Fact]
        public void AFailedReplyCarriesTheServersMessageAndMayAskToResetThePassword()
        {
            var wrong = WebResponse.FromRequest(new WebRequest(WebRequest.Type.Login), "{\"success\":false,\"message\":\"The email address or password is incorrect.\"}");
            var forgot = WebResponse.FromRequest(new WebRequest(WebRequest.Type.Login), "{\"success\":false,\"message\":\"Too many tries.\",\"forgot\":true}");
            var declined = WebResponse.FromWePayRequest(new WebRequest(WebRequest.Type.CreateCard), "{\"error\":\"invalid_request\",\"error_description\":\"Card declined\"}");

            Assert.False(wrong.Success);
            Assert.Equal("The email address or password is incorrect.", wrong.FailureDescription);
            Assert.Equal(WebResponse.WebResponseFailureReason.Default, wrong.FailureReason);
            Assert.Equal(WebResponse.WebResponseFailureReason.Forgot, forgot.FailureReason);
            Assert.False(declined.Success);
            Assert.Equal("Card declined", declined.FailureDescription);
        }
    }
}
