// Stand-in for the YouTube Live comment source, which can't be reached here. Where the real one
// takes a stream's address, this one takes the path of a local UTF-8 text file and reads the lines
// added to it, one comment a line:
// user id<TAB>name<TAB>message<TAB>thumbnail URL[<TAB>paid amount]
using CommentViewerCommon;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace YouTubeLiveCommentProvider
{
    public class CommentProvider
    {
        private CancellationTokenSource _cts;

        public event EventHandler<IYouTubeLiveCommentData> CommentReceived;
        public event EventHandler<string> ErrorOccurred;

        /// <summary>
        /// Reads the file every interval (ms) until Stop, or until the file can't be read, which is
        /// reported through ErrorOccurred. Events are raised on the caller's context.
        /// </summary>
        public async Task RunAsync(string path, int interval)
        {
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            long position = 0;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    position = ReadNewLines(path, position);
                }
                catch (Exception ex)
                {
                    ErrorOccurred?.Invoke(this, ex.Message);
                    return;
                }
                try
                {
                    await Task.Delay(interval, token);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        public void Stop()
        {
            _cts?.Cancel();
        }

        /// <summary>
        /// Hands on each whole line after position; returns where the next read starts.
        /// </summary>
        private long ReadNewLines(string path, long position)
        {
            byte[] bytes;
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Position = position;
                bytes = new BinaryReader(fs).ReadBytes((int)(fs.Length - position));
            }
            // A line still being written (no line break yet) is left for the next read.
            var end = Array.LastIndexOf(bytes, (byte)'\n') + 1;
            foreach (var line in Encoding.UTF8.GetString(bytes, 0, end).Split('\n'))
            {
                var fields = line.TrimEnd('\r').Split('\t');
                if (fields.Length < 4)
                {
                    if (line.Trim() != "") ErrorOccurred?.Invoke(this, "Invalid comment line: " + line);
                    continue;
                }
                var now = YouTubeLiveCommentData.ToTimestampUsec(DateTime.Now);
                var data = new YouTubeLiveCommentData(fields[3], fields[1], fields[2], fields[0], Guid.NewGuid().ToString(), now);
                if (fields.Length > 4 && fields[4] != "")
                {
                    data.IsPaid = true;
                    data.PurchaseAmount = fields[4];
                }
                CommentReceived?.Invoke(this, data);
            }
            return position + end;
        }
    }
}
