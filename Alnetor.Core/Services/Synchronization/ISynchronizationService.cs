/*
 * Declares a synchronization entry point that reports whether a run is in progress and returns a
 * list of SyncRecordInfo entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Syncing.UpSync;

namespace Alnetor.Core.Services.Synchronization
{
    public interface ISynchronizationService
    {
        bool SynchronizationInProgress { get; }
        /// <summary>
        /// doUpload is true when the caller omits it.
        /// </summary>
        Task<List<SyncRecordInfo>> SynchronizeAsync(bool doUpload = true);
    }
}
