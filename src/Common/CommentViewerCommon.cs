using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CommentViewerCommon
{
    /// <summary>
    /// One piece of a name or a message.
    /// </summary>
    public interface IMessagePart
    {
    }

    public class MessageText : IMessagePart
    {
        public string Text { get; }
        public MessageText(string text)
        {
            Text = text;
        }
    }

    public static class MessagePartExtensions
    {
        /// <summary>
        /// The text parts joined in order, as the comment is copied and searched for URLs.
        /// </summary>
        public static string ToText(this IEnumerable<IMessagePart> parts)
        {
            return string.Concat(parts.OfType<MessageText>().Select(p => p.Text));
        }
    }

    public static class Tools
    {
        // Only the ASCII characters a URL may hold, so text written straight after it is not taken in.
        private static readonly Regex UrlRegex = new Regex(@"https?://[A-Za-z0-9\-._~:/?#\[\]@!$&'()*+,;=%]+", RegexOptions.Compiled);

        /// <summary>
        /// Every http or https URL in the text, in order.
        /// </summary>
        public static IList<string> ExtractUrl(string text)
        {
            return UrlRegex.Matches(text).Cast<Match>().Select(m => m.Value).ToList();
        }
    }

    public interface IYouTubeLiveCommentData
    {
        bool IsPaid { get; }
        string PurchaseAmount { get; }
        IEnumerable<IMessagePart> NameItems { get; }
        IEnumerable<IMessagePart> MessageItems { get; }
        DateTime PostTime { get; }
        string UserId { get; }
        string Id { get; }
        string ThumbnailUrl { get; }
    }

    public interface IYouTubeLiveCommentLogData : IYouTubeLiveCommentData
    {
        string ThumbnailBase64 { get; }
    }
}
