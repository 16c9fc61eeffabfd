/*
 * Tags a failure with a value that names the data category and the stage that failed, so callers
 * can branch on Type instead of parsing the message. The three constructors mirror the standard
 * Exception forms, and each one sets Type.
 */
using System;

namespace Alnetor.Core.Services.Synchronization.Download
{
    /// <summary>
    /// Exception to use for malfunctions within the download service.
    /// </summary>
    public class DownloadServiceException : Exception
    {
        /// <summary>
        /// Most values pair a category with a stage (download, convert or save); Download names no
        /// category, and groups have only a save value.
        /// </summary>
        public enum ExceptionType
        {
            Download,
            AppDictionariesDownload,
            AppDictionariesConvert,
            AppDictionariesSave,
            TrainerDownload,
            TrainerConvert,
            TrainerSave,
            ScreenDefinitionDownload,
            ScreenDefinitionConvert,
            ScreenDefinitionSave,
            GroupsSave,
        }

        /// <summary>
        /// Only the constructors assign this, so it stays fixed once the exception is created.
        /// </summary>
        public ExceptionType Type { get; private set; }

        public DownloadServiceException(ExceptionType type) : base()
        {
            Type = type;
        }

        public DownloadServiceException(ExceptionType type, string message) : base(message)
        {
            Type = type;
        }

        public DownloadServiceException(ExceptionType type, string message, Exception inner) : base(message, inner)
        {
            Type = type;
        }

    }
}
