/*
 * Internal service for savings groups: downloads related data, reads groups by group number or
 * server id, deletes and persists groups, lists and checks a group's datasets, and reads and
 * writes GPS-related settings. As an IDownSyncProvider it also takes part in down-sync, and
 * Resolver is settable for service lookups.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.Services.Syncing.DownSync;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Database.Models.Settings;
using System.Collections.ObjectModel;
using Alnetor.Core.Enums;

namespace Alnetor.Core.Services.SavingsGroups
{
    internal interface ISavingsGroupService : IDownSyncProvider
    {
        /// <summary>
        /// Performs the downloading and saving of data that corresponds to relationships 
        /// between savings groups and other entities; the listener follows the download's state
        /// </summary>
        Task DownloadDataAsync(ISyncStateListener syncStateListener);

        [Obsolete("Bad, no good, buggy code.")]
        Task SaveAsync(SavingsGroup group, bool isServerecoord = false);

        Task<List<ISavingsGroup>> GetAllProjectGroupsAsync();
        Task<bool> GroupsExistInDb();
        IIocWrapper Resolver { get; set; }

        ValidState GroupValidState();
        Task<bool> DeleteAsync(int groupNo, List<ISavingsGroup> group);
        Task<SavingsGroup> GetGroupByGroupNumber(int groupNo);
        /// <summary>
        /// flags defaults to NotDeleted like the database reads, whereas GetGroupByGroupNumber
        /// takes no flags.
        /// </summary>
        Task<SavingsGroup> GetGroupById(int idOnServer, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted);
        void HideOlderDatasets(int groupId);
        /// <summary>
        /// The value is typed object, so any type compiles; GetLocationAllowedSetting and
        /// AllowGroupLocation both return a Setting.
        /// </summary>
        void AddGpsSettings(string settingName, object value);
        Setting GetLocationAllowedSetting();
        Task PersistAsync(SavingsGroup group);

        bool SystemVersionAllowRuntimePermission();

        void UpdateDatasetsCycleWithNewGroupId(SavingsGroup group, int newGroupId);
        Setting AllowGroupLocation();

        /// <summary>
        /// GetDatasets is async and returns an ObservableCollection, while HasDatasets answers
        /// synchronously for the same group number.
        /// </summary>
        Task<ObservableCollection<ICycleGroupData>> GetDatasets(int grpNo);

        bool HasDatasets(int grpNo);
    }
}
