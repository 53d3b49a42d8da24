using System.Json;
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
    }
}
