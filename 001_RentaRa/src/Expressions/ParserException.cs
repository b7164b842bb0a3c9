using System;

namespace RentaRa.Expressions
{
    /// <summary>
    /// An non-critical exception that occurred during processing of a scan.
    /// </summary>
    [Serializable]
    public class ParserException : ApplicationException
    {
        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="message">Message</param>
        public ParserException(string message) : base(message) { }

        /// <summary>
        /// Provides a convenient constructor for capturing info
        /// about the current scan.
        /// </summary>
        /// <param name="errorType">Type of error</param>
        /// <param name="line">Line number where error occurred (base 1)</param>
        /// <param name="column">Column number where error occurred (base 1)</param>
        /// <param name="read">Token text that caused error</param>
        public ParserException(string errorType, int line, int column, string read)
            : base(string.Format("{0}\n Position: {1} , {2} \nRead: {3}", errorType, line, column, read)) { }

        /// <summary>
        /// Provides a convenient constructor for capturing info
        /// about the current scan.
        /// </summary>
        /// <param name="errorType">Type of error</param>
        /// <param name="line">Line number where error occurred (base 1)</param>
        /// <param name="column">Column number where error occurred (base 1)</param>
        /// <param name="read">Token text that caused error</param>
        /// <param name="expected">Expected Values</param>
        public ParserException(string errorType, int line, int column, string read, string expected)
            : base(string.Format("{0}\n Position: {1} , {2} \nRead: {3}\nExpecting: {4}", errorType, line, column, read, expected)) { }

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="message">Message Thrown</param>
        /// <param name="innerException">Original Exception</param>
        public ParserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
