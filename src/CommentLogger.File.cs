using CommentViewerCommon;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using YouTubeLiveCommentProvider;
using YouTubeLiveCommentViewer.ViewModel;

namespace YouTubeLiveCommentViewer
{
    /// <summary>
    /// The comment log file: one XML element a comment, its fields as attributes, which keep tabs
    /// and line breaks.
    /// </summary>
    public static partial class CommentLogger
    {
        /// <summary>
        /// Null strings are written as empty attributes, so Load gives them back as "" and not
        /// null. Only MessageText parts reach the file, because ToText drops every other kind of
        /// part.
        /// </summary>
        public static void Save(string path, IEnumerable<IYouTubeLiveCommentLogData> comments)
        {
            new XElement("log", comments.Select(c => new XElement("comment",
                new XAttribute("thumbnailUrl", c.ThumbnailUrl ?? ""),
                new XAttribute("name", c.NameItems.ToText()),
                new XAttribute("message", c.MessageItems.ToText()),
                new XAttribute("userId", c.UserId ?? ""),
                new XAttribute("id", c.Id ?? ""),
                new XAttribute("timestampUsec", YouTubeLiveCommentData.ToTimestampUsec(c.PostTime)),
                new XAttribute("thumbnail", c.ThumbnailBase64 ?? "")))).Save(path);
        }

        public static List<YouTubeLiveCommentLogData> Load(string path)
        {
            // A missing string attribute gives null. The long cast throws when timestampUsec is
            // missing or not a number. The name and the message each come back as a single
            // MessageText.
            return XElement.Load(path).Elements("comment").Select(e => new YouTubeLiveCommentLogData(
                (string)e.Attribute("thumbnailUrl"), (string)e.Attribute("name"), (string)e.Attribute("message"),
                (string)e.Attribute("userId"), (string)e.Attribute("id"), (long)e.Attribute("timestampUsec"))
            {
                ThumbnailBase64 = (string)e.Attribute("thumbnail")
            }).ToList();
        }
    }
}
