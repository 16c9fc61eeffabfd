/*
 * Collects locally stored cycles and datasets that still need uploading, and turns each cycle into
 * a sync record with display text. After an upload, it writes the ids returned by the server back
 * into the local records. GetUnsyncedAsync merges the cycles and datasets returned for upload. It
 * loads each dataset's sdf, udf and ndf rows and hangs the dataset on its parent cycle's
 * GroupData. SaveAsync expects a record built that way, because it finds datasets and field rows
 * by walking that in-memory graph. It then persists each change through the database service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Extensions;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles;
using Alnetor.Core.Services.Syncing.UpSync;
using Alnetor.Core.ViewModels.SavingsGroups;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public class DataSetUploadDataHandler : IUploadDataHandler
    {
        /// <summary>
        /// Each service is resolved from the Ioc container when the handler is constructed; only
        /// DatabaseService has a public setter, so it can be replaced afterwards.
        /// </summary>
        internal ICyclesService CycleService { get; } = Ioc.Resolve<ICyclesService>();
        internal IDataSetService DataSetService { get; } = Ioc.Resolve<IDataSetService>();
        internal ISavingsGroupService SavingGroupService { get; } = Ioc.Resolve<ISavingsGroupService>();
        public ILoggingService Logger = Ioc.Resolve<ILoggingService>();

        public IDatabaseService DatabaseService { get; set; } = Ioc.Resolve<IDatabaseService>();

        public async Task<List<SyncRecordInfo>> GetUnsyncedAsync()
        {
            List<SyncRecordInfo> syncRecords = new List<SyncRecordInfo>();
            List<Cycle> cyclesInError = await DataSetService.GetCyclesForUpload();

            List<CycleGroupData> datasets = await DataSetService.GetDataSetsForUpload();

            // When both sources are null, nothing is gathered; when only one is null, it is
            // treated as an empty list below.
            if (cyclesInError == null && datasets == null)
            {
                return syncRecords;
            }

            cyclesInError = cyclesInError ?? new List<Cycle>();
            datasets = datasets ?? new List<CycleGroupData>();

            foreach (var dataSet in datasets)
            {
                // A dataset belongs to the cycle whose IdOnServer equals its CycleId, e.g. a
                // dataset with CycleId 42 joins the cycle with IdOnServer 42.
                var cycle = cyclesInError.FirstOrDefault(a => a.IdOnServer == dataSet.CycleId);
                if (cycle == null)
                {
                    // If the parent is not among the cycles returned for upload, it is fetched and
                    // added to the list. Later datasets with the same CycleId then reuse it, and
                    // it still gets a sync record below.
                    var parent = await CycleService.GetCycleAsync(dataSet.CycleId);
                    cycle = parent as Cycle;
                    if (cycle == null)
                    {
                        // A single dataset without a parent cycle aborts the whole gather, so no
                        // records are returned.
                        throw new Exception("Orphaned dataset, there is no cycle record for this dataset!");
                    }

                    cyclesInError.Add(cycle);
                }
                // The field rows are looked up by the dataset's IdOnServer and attached to the
                // dataset. The sdf rows pass through the transcriber before the udf and ndf rows
                // are loaded.
                dataSet.SdfData = await DataSetService.GetSdfsForUpload(dataSet.IdOnServer);
                await new SdfMultiSelectTranscriber().Transcribe(dataSet.SdfData);
                dataSet.UdfData = await DataSetService.GetUdfsForUpload(dataSet.IdOnServer);
                dataSet.NdfData = await DataSetService.GetNdfsForUpload(dataSet.IdOnServer);

                // A lazily created list means cycles that had no datasets keep GroupData as it
                // was.
                if (cycle.GroupData == null)
                {
                    cycle.GroupData = new List<CycleGroupData>();
                }

                cycle.GroupData.Add(dataSet);
            }

            // One record is produced per cycle, including cycles that gained no datasets in the
            // loop above.
            foreach (var cycle in cyclesInError)
            {
                // The group name falls back to empty when no not-deleted group matches the cycle's
                // GroupId.
                string groupName = (await SavingGroupService.GetGroupById(cycle.GroupId, DatabaseQueryFlags.NotDeleted))?.GroupName ?? string.Empty;
                // The collection date comes from the cycle's first dataset, formatted
                // day/month/year; it is empty when there is none.
                string collectionDate = cycle.GetFirstDataSet()?.CollectionDate.ToString("dd/MM/yyyy") ?? string.Empty;

                // Every record starts in the ready-for-upload grouping with a not-synced status
                // line; SyncRecordInfo holds the texts for the failed and completed groupings.
                syncRecords.Add(new SyncRecordInfo
                {
                    Record = cycle,
                    ErrorResolverViewModel = typeof(SavingsGroupListingViewModel),
                    StatusGroupingTexts = new SyncRecordInfo.SyncStatusGroupingTexts
                    {
                       UnSyncedGroupingText = AppResources.SyncDatasetsReadyForUploadTitle,
                       FailedSyncGroupingText = AppResources.SyncDatasetsFailedTitle,
                       SuccessfullySyncedGroupingText = AppResources.SyncDatasetsCompletedTitle
                    },
                    ActiveGroupingText = AppResources.SyncDatasetsReadyForUploadTitle
                }
                        .AddDisplayInfo(AppResources.GroupName, groupName)
                        .AddDisplayInfo(AppResources.SyncInfoCollectionDate, collectionDate)
                        .AddDisplayInfo(AppResources.SyncInfoSyncStatus, AppResources.SyncInfoSyncStatusNotSynced));
            }

            return syncRecords;
        }

        public async Task SaveAsync(SyncRecordInfo syncRecordInfo, List<UploadResult> uploadResults)
        {
            // All four checks throw before anything is saved, so bad input never causes a partial
            // write.
            if (syncRecordInfo == null)
            {
                throw new InvalidOperationException("syncRecordInfo cannot be null");
            }

            if (syncRecordInfo.Record == null)
            {
                throw new InvalidOperationException("syncRecordInfo.Record cannot be null");
            }

            Cycle cycleRecord = syncRecordInfo.Record as Cycle;

            if (cycleRecord == null)
            {
                throw new InvalidOperationException("syncRecordInfo.Record cast to Cycle is null, wrong type passed");
            }

            if (uploadResults == null)
            {
                throw new InvalidOperationException("uploadResult cannot be null");
            }

            // Each save is a separate call, so saves completed before an exception are not undone
            // here; the exception is logged and rethrown.
            try
            {
                // Results are handled in list order, and any entity type not listed below is
                // ignored. Order matters: the group-data, udf and ndf branches match on the old
                // id, so each must run before anything else changes that id.
                foreach (var result in uploadResults)
                {
                    // For example, a cycle result with NewId 900 sets the cycle's IdOnServer to
                    // 900, re-points every attached dataset's CycleId to 900, and marks all of
                    // them synced.
                    if (result.EntityType == "cycle")
                    {
                        cycleRecord.IdOnServer = result.NewId;
                        cycleRecord.IsSynced = true;

                        if (cycleRecord.GroupData != null)
                        {
                            foreach (var dset in cycleRecord.GroupData)
                            {
                                dset.CycleId = result.NewId;
                                dset.IsSynced = true;
                                // Datasets are saved before their cycle, one call per dataset.
                                await DatabaseService.SaveAsync(dset);
                            }
                        }

                        await DatabaseService.SaveAsync(cycleRecord);
                    }
                    else if (result.EntityType == "group-data")
                    {
                        // The dataset is found by its current IdOnServer equal to the result's
                        // OldId; if none matches, the result is skipped.
                        var dset = cycleRecord.GroupData?.Where(ds => ds.IdOnServer == result.OldId).FirstOrDefault();
                        if (dset != null) 
                        {
                            dset.IdOnServer = result.NewId;
                            dset.IsSynced = true;

                            // Child field rows are re-pointed to the dataset's new id and saved
                            // before the dataset itself.
                            if (dset.UdfData != null)
                            {
                                foreach (var udf in dset.UdfData)
                                {
                                    udf.GroupDataId = result.NewId;
                                    await DatabaseService.SaveAsync(udf);
                                }
                            }

                            if (dset.SdfData != null)
                            {
                                foreach (var sdf in dset.SdfData)
                                {
                                    sdf.GroupDataId = result.NewId;
                                    await DatabaseService.SaveAsync(sdf);
                                }
                            }

                            if (dset.NdfData != null)
                            {
                                foreach (var ndf in dset.NdfData)
                                {
                                    ndf.GroupDataId = result.NewId;
                                    await DatabaseService.SaveAsync(ndf);
                                }
                            }

                            await DatabaseService.SaveAsync(dset);
                        }
                    }
                    else if (result.EntityType == "sdf")
                    {
                        // Only the first dataset's sdf rows are searched, and matching is on
                        // GroupDataDataFieldId rather than IdOnServer.
                        var dset = cycleRecord.GroupData;
                        if (dset != null && dset.Count > 0)
                        {
                            var sdfs = dset[0].SdfData;
                            if (sdfs != null && sdfs.Count > 0) {
                                foreach(var sdf in sdfs)
                                {
                                    // Null entries are passed over. After the first row matching
                                    // OldId is updated and saved, the loop stops, so only one row
                                    // is changed.
                                    if (sdf == null) continue;
                                    if (sdf.GroupDataDataFieldId == result.OldId)
                                    {
                                        sdf.GroupDataDataFieldId = result.NewId;
                                        sdf.IsSynced = true;
                                        await DatabaseService.SaveAsync(sdf);
                                        break;
                                    }
                                }

                            }
                        }
                    }
                    else if (result.EntityType == "udf")
                    {
                        // Udf rows are searched across every attached dataset, skipping datasets
                        // with no udf list, and only the first match is updated.
                        var udf = cycleRecord.GroupData?.Where(ds => ds.UdfData != null).SelectMany(ds => ds.UdfData)
                                                       .Where(u => u.IdOnServer == result.OldId)
                                                       .FirstOrDefault();
                        if (udf != null)
                        {
                            udf.IdOnServer = result.NewId;
                            udf.IsSynced = true;
                            await DatabaseService.SaveAsync(udf);
                        }
                    }
                    else if (result.EntityType == "ndf")
                    {
                        // Ndf rows are searched and updated the same way as udf rows.
                        var ndf = cycleRecord.GroupData?.Where(ds => ds.NdfData != null).SelectMany(ds => ds.NdfData)
                                                       .Where(n => n.IdOnServer == result.OldId)
                                                       .FirstOrDefault();
                        if (ndf != null)
                        {
                            ndf.IdOnServer = result.NewId;
                            ndf.IsSynced = true;
                            await DatabaseService.SaveAsync(ndf);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, then rethrown with its original stack trace so callers
                // still see the failure.
                Logger.Exception(ex);
                throw;
            }
        }
    }
}
