/*
 * Decides whether a record should replace the local copy during synchronization. It answers true
 * when the record is not from the server or there is no local copy. It also answers true when the
 * server deleted a SavingsGroup or CycleGroupData record that is still undeleted locally.
 * Otherwise, six screen-definition category and field types win regardless of timestamps.
 */
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen;

namespace Alnetor.Core
{
    public class SyncRulesService : ISyncRulesService
    {
        public bool RecordIsNewer(IDbModelsBase serverRecord, IDbModelsBase localRecord, bool isServerRecord)
        {
            if (!isServerRecord || localRecord == null)
            {
                return true;
            }

            var statusDeleted = false;

            if (localRecord != null && localRecord.GetType() == typeof(SavingsGroup) || localRecord.GetType() == typeof(CycleGroupData))
            {
                if (serverRecord.SystemStatus == (int)DbEnumerators.SystemStatus.DELETED && localRecord.SystemStatus != (int)DbEnumerators.SystemStatus.DELETED)
                {
                    statusDeleted = true;
                }
            }

            // A newer server copy wins, for example a local record modified at 10:00 UTC against a
            // server timestamp of 10:05.
            return (localRecord == null || localRecord.Modified.ToUniversalTime() < serverRecord.ServerTimeStamp) || statusDeleted || AllwayRestetTypes(localRecord);
        }

        private bool AllwayRestetTypes(IDbModelsBase localRecords)
        {
            return localRecords.GetType() == typeof(StandardScreenCategory) ||
                localRecords.GetType() == typeof(PrivateNetworkCategory) ||
                localRecords.GetType() == typeof(StandardScreenDataField) ||
                localRecords.GetType() == typeof(PrivateNetworkScreenField) ||
                localRecords.GetType() == typeof(StandardDefinedField) ||
                localRecords.GetType() == typeof(NetworkDefinedFields);
        }
    }
}
