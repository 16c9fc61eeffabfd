/*
 * After an upload, replaces the id a record had on the server with the id the server returned, and
 * points its child rows at the new id. UpdateIdsAsync calls DoTransactedAsync, logs any exception
 * and rethrows it. DoTransactedAsync uses GetRecordFetcherAsync to find the record whose
 * IdOnServer still equals the old id. It then calls UpdateChildIds, which finds child tables by
 * reflection and rewrites their foreign key from the old id to the new one. Only after that does
 * it store the new id on the record and save it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Syncing;

namespace Alnetor.Core.Services.Syncing
{
    internal class IdUpdaterService : ServicesBase, IIdUpdaterService
    {
        private async Task DoTransactedAsync(UploadResult uploadResult)
        {
            // Matches the record by the id it held before the upload, so this lookup must run
            // before the record is saved with the new id.
            var cb = CriteriaBuilder.New().Add("IdOnServer", uploadResult.OldId, ConjunctionsEnum.And, Operators.Equals);
            var record = await GetRecordFetcherAsync(uploadResult.EntityType, cb);
            // A missing record is logged and skipped, so no child rows are touched and nothing is
            // thrown.
            if (record == null)
            {
                Logger.Error(string.Format("Couldn't find record of type {0} with 'OldId' {1}. Could it be you are returning the wrong RecordFetcher?", uploadResult.EntityType, uploadResult.OldId));
                return;
            }
            if (!UpdateChildIds(record.GetType(), uploadResult))
            {
                return;
            }
            record.IdOnServer = uploadResult.NewId;
            // NewId 57 stores 57 and sets IsSynced; NewId 0 stores 0 and leaves IsSynced as it
            // was.
            if (uploadResult.NewId > 0)
            {
                record.IsSynced = true;
            }
            DatabaseService.Save(record);
        }

        public async Task UpdateIdsAsync(UploadResult uploadResult)
        {
            try
            {
                await DoTransactedAsync(uploadResult);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Rethrowing after logging lets the caller still see the failure, with its
                // original stack trace.
                throw;
            }
        }

        private bool UpdateChildIds(Type parentType, UploadResult uploadResult)
        {
            // Takes the first generic type argument of each generic property, so a List<Cycle>
            // property yields Cycle; only types carrying ForeignKeyAttribute are used further.
            var childTypes = parentType.GetProperties()
                .Where(prop => prop.PropertyType.GetTypeInfo().IsGenericType)
                .Select(a => a.PropertyType.GetTypeInfo().GenericTypeArguments[0])
                .Where(v => v != null && v != typeof (string)).ToList();
            foreach (var childType in childTypes)
            {
                // The attribute is read from the child class itself and names the child column
                // that holds the parent's server id.
                var foreignKey = childType.GetCustomAttributes(typeof(ForeignKeyAttribute), false).Select(a => a as ForeignKeyAttribute).FirstOrDefault();
                if (foreignKey == null)
                {
                    continue;
                }
                var cb = CriteriaBuilder.New();
                cb.Add(foreignKey.ForeignKeyField, uploadResult.OldId, ConjunctionsEnum.And, Operators.Equals);
                Logger.Debug($"Getting child '{childType.Name}' of synced entity '{parentType.Name}'");
                // Both deleted and not-deleted rows are fetched, so soft-deleted children also
                // receive the new id.
                var childRecords = DatabaseService.GetMany(childType, cb, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
                if (childRecords != null && childRecords.Count > 0)
                {
                    foreach (var childRecord in childRecords)
                    {
                        Logger.Debug($"Child record is not null");
                        // The property named by the attribute must exist on the child and accept
                        // NewId; otherwise the exception reaches UpdateIdsAsync, which logs and
                        // rethrows it.
                        childRecord.GetType().GetProperty(foreignKey.ForeignKeyField).SetValue(childRecord, uploadResult.NewId);
                        Logger.Debug($"Updating id for {childRecord.TableName}");
                        DatabaseService.Save(childRecord);
                        Logger.Debug($"finished updating record for ${childRecord.TableName}");
                    }
                    continue;
                }
                Logger.Debug($"No child records found");
            }
            return true;
        }

        /// <summary>
        /// Maps the entity type string to a model: "Group" to SavingsGroup, "cycle" to Cycle,
        /// "group-data" to CycleGroupData. The match is exact and case-sensitive, and any other
        /// value throws.
        /// </summary>
        private async Task<DbModelsBase> GetRecordFetcherAsync(string recordType, CriteriaBuilder cb)
        {
            if (recordType == "Group")
            {
                return await DatabaseService.GetSingleAsync<SavingsGroup>(cb);
            }
            if (recordType == "cycle")
            {
                return await DatabaseService.GetSingleAsync<Cycle>(cb);
            }
            if (recordType == "group-data")
            {
                return await DatabaseService.GetSingleAsync<CycleGroupData>(cb);
            }
            throw new Exception($"Couldn't establish record fetcher for record type ${recordType}");
        }
    }
}
