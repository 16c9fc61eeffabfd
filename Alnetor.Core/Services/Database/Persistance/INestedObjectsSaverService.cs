/*
 * Internal contract for saving a non-generic list of child records under an optional parent,
 * judging whether an incoming record is newer, and deleting a model's nested records, optionally
 * for a given sync id.
 */
using Alnetor.Core.Database;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.InversionOfControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Database.Persistance
{
    internal interface INestedObjectsSaverService
    {
        /// <summary>
        /// Every option has a default, so a bare SaveAsync(list) has no parent or preSaving
        /// callback, an empty Guid, isServerRecord true and SyncTypes.Up.
        /// </summary>
        Task<List<IDbModelsBase>> SaveAsync(IEnumerable list,
            DbModelsBase parent = null
            , bool dontUpdateModifiedDate = false,
                Guid syncId = default(Guid),
                Action<DbModelsBase> preSaving = null,
                bool isServerRecord = true, SyncTypes syncType = SyncTypes.Up);
        IIocWrapper Resolver { get; set; }
        bool InComingRecordIsNewer(IDbModelsBase serverRecord, bool isServerRecord = true, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");
        void DeleteNested(IDbModelsBase model);
        void DeleteNested(IDbModelsBase model, Guid currentSyncId);
    }
}
