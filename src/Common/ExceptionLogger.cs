using System;
using System.IO;

namespace pelreria.Common
{
    public enum LogLevel
    {
        Error,
    }

    /// <summary>
    /// Appends errors to error.txt beside the program.
    /// </summary>
    public static class ExceptionLogger
    {
        private static readonly object _lock = new object();

        public static void Logging(LogLevel level, Exception ex)
        {
            Logging(level, ex, "", "");
        }

        /// <param name="message">What was being handled, such as the comment text.</param>
        /// <param name="detail">Anything more the caller knows.</param>
        public static void Logging(LogLevel level, Exception ex, string message, string detail)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.txt");
            var entry = $"{DateTime.Now:yyyy/MM/dd HH:mm:ss} [{level}] {message} {detail}{Environment.NewLine}{ex}{Environment.NewLine}";
            lock (_lock)
            {
                File.AppendAllText(path, entry);
            }
        }
    }
}
