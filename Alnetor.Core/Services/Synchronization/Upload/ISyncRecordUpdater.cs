/*
 * Declares one step that turns a sync record, the server's response object and any exception
 * raised into an UpsyncResult.
 */
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Syncing.UpSync;
using System;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    internal interface ISyncRecordUpdater
    {
        UpsyncResult UpdateSyncRecord(SyncRecordInfo syncRecordInfo, ISyncingDto responseObj, Exception exception);
    }
}
