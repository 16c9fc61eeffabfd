/*
 * Downloads savings-group data in a single request, flattens it and stores it in the local
 * database. Each group contains cycles, each cycle contains data sets, and each data set holds
 * UDF, SDF and NDF field lists. ConvertResult takes the DTO that Download returns, marks every
 * item as synced, passes deleted status down from data sets to their cycles and fields, and
 * collects each level into its own list in a GroupsHolder. SaveDownloadResult takes that holder
 * and works inside one transaction. It first clears the session user's rows from the five tables,
 * then upserts groups, cycles, data sets and fields in that order, matching rows by IdOnServer.
 */
using System;
using System.Threading.Tasks;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.SavingsGroups;
using Alnetor.Core.InversionOfControl;
using RENNOTIA.Mobile.DatabaseLib.Models;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Enums;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public class GroupsDownloadHandler : DownloadHandler<SavingsGroupsDto>, IDownloadHandler<SavingsGroupsDto, GroupsHolder>
    {
        #region Properties
        /// <summary>
        /// Relative endpoint; GetGroups passes a query string starting with '?' to the base
        /// Download call.
        /// </summary>
        public override string EndPoint => "LegacyGroups/getGroupData/v2";

        /// <summary>
        /// Resolved from the container when the handler is constructed; being settable, it can be
        /// replaced before any download or save runs.
        /// </summary>
        public IDatabaseService DatabaseService { get; set; } = Ioc.Resolve<IDatabaseService>();
        #endregion

        /// <summary>
        /// Fetches everything in a single call starting at offset 0; the result code is checked
        /// through GetGroups.
        /// </summary>
        public async Task<SavingsGroupsDto> Download()
        {
            //These numbers are sent to the webservice to be used directly in a rownum <= query , around 1000 groups last time gave a valid response. So do not just set them to be purely arbitory high values.
            var rowCount = 20000;
            // With offset 0 and one call, no further pages are requested, so anything beyond
            // rowCount rows is not fetched.
            var offSet = 0;

            var response = await GetGroups(offSet, rowCount);

            return response;
        }

        private async Task<SavingsGroupsDto> GetGroups(int offSet, int rowCount)
        {
            var response = await Download($"?offSet={offSet}&rowCount={rowCount}");
            // Only result code 100 counts as success; any other code throws, so Download never
            // hands a failed DTO to ConvertResult.
            if (response.Result != 100) throw new DownloadServiceException(DownloadServiceException.ExceptionType.Download, "Groups fetch failed");
            return response;
        }

        /// <summary>
        /// The work is synchronous and is wrapped in Task.FromResult. The holder's lists share
        /// references with the DTO, so flags set below after AddRange are visible through the
        /// holder.
        /// </summary>
        public Task<GroupsHolder> ConvertResult(SavingsGroupsDto downloadDto)
        {
            var results = new GroupsHolder();

            // A DTO without groups gives an empty holder, and saving it then only runs the delete
            // step.
            if (downloadDto.Groups == null)
                return Task.FromResult(results);

            results.Groups.AddRange(downloadDto.Groups);

            foreach (var group in downloadDto.Groups)
            {
                group.IsSynced = true;
                // Deleted status from the server is turned into the local IsDeleted flag.
                if (group.SystemStatus == (int)SystemStatuses.Deleted)
                {
                    group.IsDeleted = true;
                }
                if (group.Cycles != null)
                {
                    foreach (var cycle in group.Cycles)
                    {
                        cycle.IsSynced = true;
                        if (cycle.GroupData != null)
                        {
                            foreach (var dataSet in cycle.GroupData)
                            {
                                dataSet.UtcConvertionsDone = true;
                                dataSet.IsSynced = true;
                                // A single deleted data set marks its whole cycle as deleted, even
                                // when other data sets in that cycle are live.
                                if (dataSet.SystemStatus == (int)SystemStatuses.Deleted)
                                {
                                    dataSet.IsDeleted = true;
                                    cycle.IsDeleted = true;
                                    cycle.SystemStatus = (int)SystemStatuses.Deleted;
                                }
                                if (dataSet.UdfData != null)
                                {
                                    foreach (var standardDefinedField in dataSet.UdfData)
                                    {
                                        standardDefinedField.IsSynced = true;
                                        // A UDF takes the status of its data set, but IsDeleted is
                                        // copied only for deleted data sets; otherwise the
                                        // received value stays.
                                        standardDefinedField.SystemStatus = dataSet.SystemStatus;
                                        if (dataSet.SystemStatus == (int)SystemStatuses.Deleted)
                                        {
                                            standardDefinedField.IsDeleted = dataSet.IsDeleted;
                                        }
                                        standardDefinedField.ScreenTypeEnum = Enums.Screens.ScreenType.Udf;
                                    }
                                    results.Udfs.AddRange(dataSet.UdfData);
                                }
                                if (dataSet.SdfData != null)
                                {
                                    foreach (var standardDefinedField in dataSet.SdfData)
                                    {
                                        standardDefinedField.IsSynced = true;
                                        standardDefinedField.SystemStatus = dataSet.SystemStatus;
                                        // The SDF is linked to its parent through the data set's
                                        // server id, and its own IdOnServer comes from
                                        // GroupDataDataFieldId. SaveDownloadResult upserts on that
                                        // value without a lookup.
                                        standardDefinedField.GroupDataId = dataSet.IdOnServer;
                                        standardDefinedField.IdOnServer = standardDefinedField.GroupDataDataFieldId;
                                        standardDefinedField.GroupDataDataFieldId = standardDefinedField.GroupDataDataFieldId;
                                        standardDefinedField.IsDeleted = dataSet.IsDeleted;
                                        standardDefinedField.ScreenTypeEnum = Enums.Screens.ScreenType.Sdf;
                                    }
                                    results.Sdfs.AddRange(dataSet.SdfData);
                                }
                                if (dataSet.NdfData != null)
                                {
                                    foreach (var networkDefinedField in dataSet.NdfData)
                                    {
                                        networkDefinedField.IsSynced = true;
                                        networkDefinedField.SystemStatus = dataSet.SystemStatus;
                                        // Unlike UDFs, NDFs copy IsDeleted from the data set in
                                        // every case.
                                        networkDefinedField.IsDeleted = dataSet.IsDeleted;
                                    }
                                    results.Ndfs.AddRange(dataSet.NdfData);
                                }
                            }
                            // A cycle's data sets are added only after their field lists have been
                            // processed and collected.
                            results.DataSets.AddRange(cycle.GroupData);
                        }
                    }
                    // Cycles with a null Cycles list are skipped, so such a group adds no cycles.
                    results.Cycles.AddRange(group.Cycles);
                }
            }

            return Task.FromResult(results);
        }

        public async Task SaveDownloadResult(GroupsHolder results)
        {
            await DatabaseService.RunInTransactionAsync(async () =>
            {
                try
                {
                    // The exception from any step is logged and rethrown as a GroupsSave
                    // DownloadServiceException, so a failure leaves the transaction callback
                    // through an exception.
                    var userSession = Ioc.Resolve<ISessionProvider>().UserSession;
                    // Rows are cleared only for a session with a non-empty LocalUserId. Without
                    // one, incoming records are upserted over whatever rows already exist.
                    if (userSession != null && userSession.LocalUserId != default(Guid))
                    {
                        // One filter, with the user id quoted and the project id unquoted, is used
                        // for all five tables.
                        var extraWhere = $" WHERE LocalUserId = '{userSession.LocalUserId}' AND ProjectId = {userSession.ProjectId}";
                        await DatabaseService.RunQueryAsync("DELETE FROM " + new SavingsGroup().TableName + " " + extraWhere);
                        await DatabaseService.RunQueryAsync("DELETE FROM " + new Cycle().TableName + " " + extraWhere);
                        await DatabaseService.RunQueryAsync("DELETE FROM " + new CycleGroupData().TableName + " " + extraWhere);
                        await DatabaseService.RunQueryAsync("DELETE FROM " + new StandardDefinedField().TableName + " " + extraWhere);
                        await DatabaseService.RunQueryAsync("DELETE FROM " + new NetworkDefinedFields().TableName + " " + extraWhere);
                    }

                    // Parents are saved before children: groups, then cycles, then data sets, then
                    // the field tables.
                    foreach (var groupDto in results.Groups)
                    {
                        await Upsert("IdOnServer", groupDto.IdOnServer, groupDto);
                    }
                    foreach (var cycleDto in results.Cycles)
                    {
                        await Upsert("IdOnServer", cycleDto.IdOnServer, cycleDto);
                    }
                    foreach (var cycleGroupDataDto in results.DataSets)
                    {
                        await Upsert("IdOnServer", cycleGroupDataDto.IdOnServer, cycleGroupDataDto);
                    }

                    foreach (var standardDefinedField in results.Udfs)
                    {
                        //Because server fields still have the old intermediary table of Id entries, we need to fetch them directly from the database to see if they do not already exist.
                        //We need to do this because we cannot save the Id of the intermediary table, but we need to save the ID of the Defined Field itself.
                        await SetIdOnServerForExistingStandardDefinedField(standardDefinedField);

                        // IdOnServer has just been set by the lookup, so the upsert key matches
                        // the reused or newly assigned value.
                        await Upsert("IdOnServer", standardDefinedField.IdOnServer, standardDefinedField);
                    }

                    foreach (var standardDefinedField in results.Sdfs)
                    {
                        // SDFs are keyed on the IdOnServer set in ConvertResult, with no extra
                        // lookup.
                        await Upsert("IdOnServer", standardDefinedField.IdOnServer, standardDefinedField);
                    }

                    foreach (var networkDefinedField in results.Ndfs)
                    {
                        // As with UDFs, the NDF's IdOnServer is resolved from FieldId and
                        // GroupDataId before the upsert.
                        await SetIdOnServerrForExistingNetworkDefinedFields(networkDefinedField);
                        await Upsert("IdOnServer", networkDefinedField.IdOnServer, networkDefinedField);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Exception(exception);
                    throw new DownloadServiceException(DownloadServiceException.ExceptionType.GroupsSave, "Exception Saving downloaded data", exception);
                }
            });
        }

        /// <summary>
        /// Looks up one row where the key column equals the value. On a match, the local Id, owner,
        /// project, sync id and DontUpdateModifiedDate are copied onto the incoming record so
        /// SaveAsync writes over that row. With no match, the record is saved as it is.
        /// </summary>
        private async Task Upsert<T>(string key, object value, T record) where T : ModelBase, IDbModelsBase, new()
        {
            var potentialExisting = await DatabaseService.GetSingleAsync<T>(CriteriaBuilder.New().Add(key, value));
            if (potentialExisting != null)
            {
                record.Id = potentialExisting.Id;
                record.LocalUserId = potentialExisting.LocalUserId;
                record.ProjectId = potentialExisting.ProjectId;
                record.SyncId = potentialExisting.SyncId;
                record.DontUpdateModifiedDate = potentialExisting.DontUpdateModifiedDate;

            }
            await DatabaseService.SaveAsync(record);
        }

        /// <summary>
        /// Matches an existing local field by FieldId and GroupDataId and reuses its IdOnServer;
        /// with no match, the next negative number from the table's IdOnServer column is
        /// assigned.
        /// </summary>
        private async Task SetIdOnServerForExistingStandardDefinedField(StandardDefinedField screenField)
        {
            try
            {
                // The lookup runs after the delete step in the same transaction, so it can match
                // only rows that survived that step or fields saved earlier in this loop.
                var dbRecord = await DatabaseService.GetSingleAsync<StandardDefinedField>(CriteriaBuilder.New().Add("FieldId", screenField.FieldId).Add("GroupDataId", screenField.GroupDataId));
                if (dbRecord == null)
                    screenField.IdOnServer = await DatabaseService.GetNextNegativeNumber(screenField.TableName, "IdOnServer"); //Note: Negative Id Strategy
                else
                    screenField.IdOnServer = dbRecord.IdOnServer;
            }
            catch (Exception exception)
            {
                Logger.Exception(exception);
                // The wrapped exception is caught again by SaveDownloadResult's handler, which
                // logs it and wraps it a second time.
                throw new DownloadServiceException(DownloadServiceException.ExceptionType.GroupsSave, "Exception SetIdOnServerForExistingStandardDefinedField", exception);
            }
        }

        /// <summary>
        /// Does the same as the standard-field version, but against the NetworkDefinedFields table.
        /// </summary>
        private async Task SetIdOnServerrForExistingNetworkDefinedFields(NetworkDefinedFields screenField)
        {
            try
            {
                var dbRecord = await DatabaseService.GetSingleAsync<NetworkDefinedFields>(CriteriaBuilder.New().Add("FieldId", screenField.FieldId).Add("GroupDataId", screenField.GroupDataId));
                if (dbRecord == null)
                    screenField.IdOnServer = await DatabaseService.GetNextNegativeNumber(screenField.TableName, "IdOnServer"); //Note: Negative Id Strategy
                else
                    screenField.IdOnServer = dbRecord.IdOnServer;
            }
            catch (Exception exception)
            {
                Logger.Exception(exception);
                throw new DownloadServiceException(DownloadServiceException.ExceptionType.GroupsSave, "Exception SetIdOnServerForExistingStandardDefinedField", exception);
            }
        }
    }
}
