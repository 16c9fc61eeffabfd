/*
 * Wraps one record queued for upload together with what the UI shows about it. That covers
 * key/value display entries, a grouping text picked from three status texts, and any failure
 * details. The identifier and type are read from the wrapped record, so they change when Record is
 * replaced. AddDisplayInfo returns the same instance so calls can be chained.
 */
using System;
using System.Collections.Generic;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Database;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Synchronization.Upload;

namespace Alnetor.Core.Services.Syncing.UpSync
{
    public class SyncRecordInfo
    {
        public class SyncStatusGroupingTexts
        {
            public string UnSyncedGroupingText{ get; set; }
            public string SuccessfullySyncedGroupingText { get; set; }
            public string FailedSyncGroupingText { get; set; }
        }

        public UpsyncResult UploadResult { get; set; }

        public string RecordIdentifier
        {
            // The full type name is joined directly to IdOnServer with no separator: a record of
            // type X with IdOnServer 5 gives "X5". A missing record gives an empty string.
            get => Record == null
                ? string.Empty
                : $"{Record.GetType().FullName}{Record.IdOnServer}";
        }

        public string ActiveGroupingText { get; set; }

        public Type TypeOfRecord => Record?.GetType();
        public Dictionary<string, string> DisplayInfo { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// UploadService copies one of the texts from statusGroupingTexts into ActiveGroupingText
        /// after each upload attempt.
        /// </summary>
        public SyncRecordInfo(IDbModelsBase record, Type errorResolverViewModel = null, SyncStatusGroupingTexts statusGroupingTexts = null)
        {
            Record = record;
            ErrorResolverViewModel = errorResolverViewModel;
            StatusGroupingTexts = statusGroupingTexts;
        }

        public List<RecordUploadMessage> FailureMessages { get; set; }
        public SyncRecordInfo()
        {

        }

        public IDbModelsBase Record { get; set; }

        /// <summary>
        /// A null value is ignored and leaves any earlier entry for the key unchanged. An existing
        /// key is overwritten rather than duplicated. The value is stored through ToString.
        /// </summary>
        public SyncRecordInfo AddDisplayInfo(string key, object value)
        {
            if (value == null)
            {
                return this;
            }

            if (DisplayInfo.ContainsKey(key))
            {
                DisplayInfo[key] = value.ToString();
                return this;
            }

            DisplayInfo.Add(key, value.ToString());
            return this;
        }

        public Type ErrorResolverViewModel { get; set; }

        public SyncStatusGroupingTexts StatusGroupingTexts { get; set; }

        public string ErrorText { get; set; }
    }
}
