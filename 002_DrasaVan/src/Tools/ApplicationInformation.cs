using System;
using System.IO;

namespace DrasaVan.Tools
{
    /// <summary>
    /// Folders of the running program; each path ends with a separator.
    /// </summary>
    public static class ApplicationInformation
    {
        public static string ApplicationPath()
        {
            return WithSeparator(AppContext.BaseDirectory);
        }

        public static string TempPath()
        {
            return WithSeparator(Path.GetTempPath());
        }

        private static string WithSeparator(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }
    }

    /// <summary>
    /// Text of an exception for the user and the log.
    /// </summary>
    public static class ExceptionInfo
    {
        /// <summary>
        /// The messages of the exception and its inner exceptions, one a line.
        /// </summary>
        public static string ExtractMessage(Exception exception)
        {
            var message = string.Empty;
            for (var e = exception; e != null; e = e.InnerException)
            {
                message += (message.Length > 0 ? Environment.NewLine : string.Empty) + e.Message;
            }
            return message;
        }
    }
}
