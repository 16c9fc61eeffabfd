/*
 * Formats log messages with a severity prefix and the caller's source location, and writes them
 * through MvvmCross tracing. Each public method has optional line and file parameters marked with
 * caller-info attributes, so callers usually leave them out and the caller's own location is
 * filled in. Every path builds its text through CreateMessage. The error and exception paths also
 * call LogExceptionToInsights before writing, and the obsolete overload can rethrow the exception
 * it logged.
 */
using System.Diagnostics;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform;
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace Alnetor.Core.Services.Logging
{
    class LoggingService : ILoggingService
    {
        private string CreateMessage(
            MvxTraceLevel level,
            object message,
            int sourceLineNumber,
            string sourceFilePath)
        {
            // Only Error gets the ERROR prefix. Every other level, including the Diagnostic level
            // used by Debug, is written as INFO.
            string p = level == MvxTraceLevel.Error ? "ERROR" : "INFO";

			return string.Format("{0}:, {1}, Line: {2}, File: {3}, Fullpath: {4}", 
                p,
                message.ToString(),
				sourceLineNumber,
				Path.GetFileName(sourceFilePath),
                sourceFilePath);
        }

        private void Log(
            MvxTraceLevel level,
            object message,
            int sourceLineNumber,
            string sourceFilePath)
        {
            Mvx.Trace(this.CreateMessage(level, message, sourceLineNumber, sourceFilePath));
        }

        public void Debug(
            object message,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = "")
        {
            this.Log(MvxTraceLevel.Diagnostic, message, sourceLineNumber, sourceFilePath);
        }

        public void Error(
            object message,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = "",
            bool logToInsights = true)
        {
            // The message text is wrapped in a new Exception because LogExceptionToInsights takes
            // an exception. Pass false to write to the trace only.
            if (logToInsights)
            {
                LogExceptionToInsights(new Exception(message.ToString()));
            }
            Mvx.Error(CreateMessage(MvxTraceLevel.Error, message, 
                sourceLineNumber, sourceFilePath));
        }

        [Obsolete("Do NOT use this logger, it will rethrow the exception, use: Exception(exception, sourceLineNumber, sourceFilePath) instead")]
        public void Error(
            Exception exception,
            bool throwException = true,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = "")
        {
            LogExceptionToInsights(exception);
            Mvx.Exception(exception, CreateMessage(MvxTraceLevel.Error, exception.Message,
                sourceLineNumber, sourceFilePath));

            // throwException defaults to true, so a call that leaves it out rethrows after
            // logging, and the caller must catch the exception.
            if (throwException)
                throw exception;
        }

        public void Exception(
            Exception exception,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = "")
        {
            LogExceptionToInsights(exception);
            Mvx.Exception(exception, CreateMessage(MvxTraceLevel.Error, exception.Message,
                sourceLineNumber, sourceFilePath));
        }

        private void LogExceptionToInsights(Exception ex)
        {
        }
    }
}
