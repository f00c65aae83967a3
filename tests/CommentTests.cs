using CommentViewerCommon;
using System;
using System.Linq;
using Xunit;
using YouTubeLiveCommentProvider;

namespace CommentViewer.Tests
{
    public class CommentTests
    {
        [Fact]
        public void ExtractUrlFindsEveryWebUrlInOrderAndNoneInPlainText()
        {
            // "です" follows the URL with no space and is not taken in, because only ASCII URL
            // characters match.
            var urls = Tools.ExtractUrl("見てhttps://example.com/a?b=1です と http://example.org/x");

            Assert.Equal(new[] { "https://example.com/a?b=1", "http://example.org/x" }, urls);
            // Neither ftp nor a www address without a scheme counts.
            Assert.Empty(Tools.ExtractUrl("ftp://example.com www.example.com こんにちは"));
        }

        [Fact]
        public void ToTextJoinsTheTextPartsInOrder()
        {
            IMessagePart[] parts = { new MessageText("¥500\n"), new MessageText("hello") };

            Assert.Equal("¥500\nhello", parts.ToText());
        }

        [Fact]
        public void CommentDataTakesItsTimeFromUnixMicrosecondsAndEachStringAsOnePart()
        {
            var data = new YouTubeLiveCommentData("thumb", "name", "message", "user", "id", 1_500_000_000_123_456);

            // The last 123_456 µs become 1_234_560 ticks past the whole second.
            Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, DateTimeKind.Utc).AddTicks(1_234_560), data.PostTime);
            Assert.Equal(DateTimeKind.Utc, data.PostTime.Kind);
            Assert.Equal("name", Assert.IsType<MessageText>(Assert.Single(data.NameItems)).Text);
            Assert.Equal("message", Assert.IsType<MessageText>(Assert.Single(data.MessageItems)).Text);
        }
    }
}
