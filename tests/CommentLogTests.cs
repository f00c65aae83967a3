using CommentViewerCommon;
using System;
using System.IO;
using Xunit;
using YouTubeLiveCommentViewer;
using YouTubeLiveCommentViewer.ViewModel;

namespace CommentViewer.Tests
{
    public class CommentLogTests
    {
        [Fact]
        public void SavedLogReadsBackWithTabsAndLineBreaksKept()
        {
            // The time is UTC because the read-back PostTime is UTC. A local time would differ by
            // the offset.
            var time = new DateTime(2026, 12, 13, 1, 2, 3, DateTimeKind.Utc);
            var first = new YouTubeLiveCommentLogData("http://t/1", new[] { new MessageText("a\tb") }, new[] { new MessageText("line1\r\nline2\tend") }, "u1", "c1", time) { ThumbnailBase64 = "iVBORw0=" };
            // 1_000_000 µs is one second past the epoch, which is checked below.
            var second = new YouTubeLiveCommentLogData("http://t/2", "n2", "m2", "u2", "c2", 1_000_000) { ThumbnailBase64 = null };
            var path = Path.GetTempFileName();
            try
            {
                CommentLogger.Save(path, new IYouTubeLiveCommentLogData[] { first, second });
                var read = CommentLogger.Load(path);

                Assert.Equal(2, read.Count);
                Assert.Equal("a\tb", read[0].NameItems.ToText());
                Assert.Equal("line1\r\nline2\tend", read[0].MessageItems.ToText());
                Assert.Equal(("http://t/1", "u1", "c1", time, "iVBORw0="), (read[0].ThumbnailUrl, read[0].UserId, read[0].Id, read[0].PostTime, read[0].ThumbnailBase64));
                Assert.Equal(("n2", "m2", new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc)), (read[1].NameItems.ToText(), read[1].MessageItems.ToText(), read[1].PostTime));
                // A null thumbnail is saved as an empty attribute, so it reads back as empty and
                // not null.
                Assert.True(string.IsNullOrEmpty(read[1].ThumbnailBase64));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
