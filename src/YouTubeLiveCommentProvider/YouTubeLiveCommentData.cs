using CommentViewerCommon;
using System;
using System.Collections.Generic;

namespace YouTubeLiveCommentProvider
{
    /// <summary>
    /// One comment of a YouTube Live chat.
    /// </summary>
    public class YouTubeLiveCommentData : IYouTubeLiveCommentData
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public bool IsPaid { get; set; }
        public string PurchaseAmount { get; set; }
        public IEnumerable<IMessagePart> NameItems { get; }
        public IEnumerable<IMessagePart> MessageItems { get; }
        public DateTime PostTime { get; }
        public string UserId { get; }
        public string Id { get; }
        public string ThumbnailUrl { get; }

        /// <param name="timestampUsec">The post time in microseconds since the Unix epoch (UTC).</param>
        public YouTubeLiveCommentData(string thumbnailUrl, string name, string message, string user_id, string id, long timestampUsec)
            : this(thumbnailUrl, new[] { new MessageText(name) }, new[] { new MessageText(message) }, user_id, id, UnixEpoch.AddTicks(timestampUsec * 10))
        {
        }

        public YouTubeLiveCommentData(string thumbnailUrl, IEnumerable<IMessagePart> nameItems, IEnumerable<IMessagePart> messageItems, string user_id, string id, DateTime postDate)
        {
            ThumbnailUrl = thumbnailUrl;
            NameItems = nameItems;
            MessageItems = messageItems;
            UserId = user_id;
            Id = id;
            PostTime = postDate;
        }

        /// <summary>
        /// The post time in microseconds since the Unix epoch, as the first constructor takes it.
        /// </summary>
        public static long ToTimestampUsec(DateTime time)
        {
            return (time.ToUniversalTime() - UnixEpoch).Ticks / 10;
        }
    }
}
