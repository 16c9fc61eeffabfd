using System.Linq;

namespace Alnetor.Core.Enums.Syncing
{
    /// <summary>
    /// Numbered from 1. Succeeded and Completed differ in whether all incremental data had arrived
    /// before the sync finished.
    /// </summary>
    public enum SynchronizationStates
    {
        //there is no sync operation in progress
        NotSyncing = 1,

        //The system is in the process of syncing
        SyncingInProgress,

        //There was an error during the syncing operation, sync could not complete
        SyncingFailed,

        //The system finished its syncing operation before all data that needed syncing 
        // had arrived from the server                
        SyncingSucceeded,

        //The system finished its syncing operation after ALL data that needed syncing
        // had arrived from the server (If the syncing was incremental)
        SyncingCompleted,

        Syncing = SyncingInProgress,

        Success = SyncingSucceeded
    }
}
