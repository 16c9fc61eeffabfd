using System;
using System.Runtime.CompilerServices;

namespace Alnetor.Core.Services.Logging
{
    /// <summary>
    /// Logging with caller line and path filled in by the compiler.
    /// </summary>
    public interface ILoggingService
    {        
        /// <summary>
        /// Generates a debug statement.
        /// </summary>
        /// <param name="message">An exception message or object that you want outputted to the debug log.</param>
        /// <param name="sourceLineNumber">Optional line number where the event log occured.</param>
        /// <param name="sourceFilePath">Optional project source file where the event log occured.</param>
        void Debug(object message, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");

        /// <summary>
        /// Generates an error statement.
        /// </summary>
        /// <param name="message">An exception message.</param>
        /// <param name="sourceLineNumber">Optional line number where the event log occured.</param>
        /// <param name="sourceFilePath">Optional project source file where the event log occured.</param>
        void Error(object message, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "", bool logToInsights = true);

        /// <summary>
        /// Generates an exception error statement.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="throwException">Boolean to indicate whether or not we want to throw the exception.</param>
        /// <param name="sourceLineNumber">Optional line number where the event log occured.</param>
        /// <param name="sourceFilePath">Optional project source file where the event log occured.</param>
        [Obsolete("Do NOT use this logger, it will rethrow the exception, use: Exception(exception, sourceLineNumber, sourceFilePath) instead")]
        void Error(Exception exception, bool throwException = true, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");

        /// <summary>
        /// Generates an exception error statement that will log and eat the exception. It will not rethrow the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="sourceLineNumber">Optional line number where the event log occured.</param>
        /// <param name="sourceFilePath">Optional project source file where the event log occured.</param>
        void Exception(Exception exception, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");
    }
}
