using System;
using System.Collections.Generic;
using System.Linq;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Syncing.UpSync;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    /// <summary>
    /// This class is responsible for using the response object from a web method call
    /// to update the sync record with upload info
    /// </summary>
    internal class SyncRecordUpdater : ISyncRecordUpdater
    {
        public UpsyncResult UpdateSyncRecord(SyncRecordInfo syncRecordInfo, ISyncingDto responseObj, Exception exception)
        {
            // Neither the record nor the response is touched when either one is missing.
            if (syncRecordInfo == null || responseObj == null)
            {
                return UpsyncResult.Unknown;
            }

            // get the single error message, that is displayed at the top of the sync error screen
            var errorMessage = GetErrorMessage(responseObj, exception);

            // default to success, unless we get a fail status or failed upload results
            syncRecordInfo.UploadResult = UpsyncResult.Success;
            if (!ApiService.IsSuccessStatus(responseObj.Result))
            {
                syncRecordInfo.UploadResult = UpsyncResult.Error;
            }

            // if any of the records has a failure level of error it's a fail, otherwise it's a success
            if (responseObj.UploadResults != null && responseObj != null)
            {
                // The messages of every upload result are gathered into the record's messages,
                // and the error check looks at every result.
                List<RecordUploadMessage> gatheredMessages = null;
                bool hasUploadResults = false;
                foreach (var uploadResult in responseObj.UploadResults)
                {
                    hasUploadResults = true;
                    if (uploadResult.FailureMessages != null)
                    {
                        if (gatheredMessages == null)
                        {
                            gatheredMessages = new List<RecordUploadMessage>();
                        }
                        gatheredMessages.AddRange(uploadResult.FailureMessages);
                        if (uploadResult.FailureMessages.Any(a => a.FailureLevel == RecordFailureLevels.Error))
                        {
                            syncRecordInfo.UploadResult = UpsyncResult.Error;
                        }
                    }
                }
                if (hasUploadResults)
                {
                    syncRecordInfo.FailureMessages = gatheredMessages;
                }
            }

            // Any result other than success, including one set elsewhere, takes the failed display
            // path.
            if (syncRecordInfo.UploadResult != UpsyncResult.Success)
            {
                // if there's an error message, insert it at the front of the list
                // The screen that displays this has hardcoded properties to grab the first item in the list
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    if (syncRecordInfo.FailureMessages == null)
                    {
                        syncRecordInfo.FailureMessages = new List<RecordUploadMessage>();
                    }

                    // Rank -1 and index 0 keep the summary first, where the error screen reads it.
                    syncRecordInfo.FailureMessages.Insert(0, new RecordUploadMessage
                    {
                        FailureLevel = RecordFailureLevels.Error,
                        Message = errorMessage,
                        Rank = -1
                    });
                }

                // Grouping text may be absent, which leaves the active grouping text null.
                syncRecordInfo.ActiveGroupingText = syncRecordInfo?.StatusGroupingTexts?.FailedSyncGroupingText;

                syncRecordInfo.AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncInfoSyncStatusNotSynced);

                return syncRecordInfo.UploadResult;
            }

            syncRecordInfo.ActiveGroupingText = syncRecordInfo.StatusGroupingTexts?.SuccessfullySyncedGroupingText;

            syncRecordInfo.AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncStatusCompleted);

            return syncRecordInfo.UploadResult;
        }

        private string GetErrorMessage(ISyncingDto responseObj, Exception exception)
        {
            // Only a non-success status counts as an HTTP error; a successful status with an
            // exception falls back to the exception message.
            bool isHttpError = false;
            if (responseObj != null)
            {
                isHttpError = !ApiService.IsSuccessStatus(responseObj.Result);
            }

            // if it's an http error, build the error message using as much information as we can get, otherwise just use
            // the record upload results, they'll already have the error message
            bool requireMessage = isHttpError || exception != null;
            // default to empty string, not null
            string message = string.Empty;
            if (isHttpError)
            {
                message = GetErrorMessageFromResponseObject(responseObj);
            }


            // The server's message is preferred, and the exception message is used only when that
            // is empty.
            if (string.IsNullOrEmpty(message) && exception != null)
            {
                message = exception.Message;
            }

            // clean up the required error message
            message = message?.Trim();

            // Only HTTP errors or exceptions get the generic fallback text; otherwise the empty
            // string is returned so no summary line is inserted.
            if (requireMessage && string.IsNullOrEmpty(message))
            {
                message = AppResources.HttpErrorUnknownSyncText;
            }

            return message;
        }

        private string GetErrorMessageFromResponseObject(ISyncingDto responseObj)
        {
            string message = responseObj.Message;


            // clean up the required error message
            if (!string.IsNullOrEmpty(message))
            {
                message = message.Trim();
            }

            return message;
        }
    }
}
