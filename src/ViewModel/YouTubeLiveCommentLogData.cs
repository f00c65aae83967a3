using CommentViewerCommon;
using System;
using System.Collections.Generic;

namespace YouTubeLiveCommentViewer.ViewModel
{
    /// <summary>
    /// ログ
    /// </summary>
    public class YouTubeLiveCommentLogData : YouTubeLiveCommentProvider.YouTubeLiveCommentData, IYouTubeLiveCommentLogData
    {
        /// <summary>
        /// This constructor takes the time as Unix microseconds, as the log file stores it.
        /// </summary>
        public YouTubeLiveCommentLogData(string thumbnailUrl, string name, string message, string user_id, string id, long timestampUsec) : base(thumbnailUrl, name, message, user_id, id, timestampUsec)
        {
        }
        public YouTubeLiveCommentLogData(string thumbnailUrl, IEnumerable<IMessagePart> nameItems, IEnumerable<IMessagePart> messageItems, string user_id, string id, DateTime postDate) : base(thumbnailUrl, nameItems, messageItems, user_id, id, postDate)
        {
        }
        /// <summary>
        /// Neither constructor sets this property, so it stays null until it is assigned.
        /// </summary>
        public string ThumbnailBase64 { get; set; }
    }
}
