/*
 * Loads screen field definitions grouped in string-keyed lists, either standard fields for a
 * ScreenType or private-network fields for every network or one, plus the options of a field. It
 * also acts as an IDownSyncProvider, with sync record info, parent and descendant types and
 * UploadAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Services.Syncing.DownSync;
using Alnetor.Core.Services.Syncing.UpSync;
using Alnetor.Core.Database;
using Alnetor.Core.Enums.Screens;
using Alnetor.Core.InversionOfControl;

namespace Alnetor.Core.Services.SavingsGroups.DataFieldScreens
{
    public interface IDataFieldScreensService : IDownSyncProvider
    {
        List<SyncRecordInfo> GetSyncRecords(List<IDbModelsBase> recordsToSync);
        System.Type[] DescendantTypes { get; }
        System.Type ParentType { get; }
        IIocWrapper Resolver { get; set; }
        Task UploadAsync();



        Task<Dictionary<string, List<IScreenField>>> GetStandardScreenFieldsAsync(ScreenType screenFieldsType);

        Task<Dictionary<string, List<IScreenField>>> GetPrivateNetworkScreenFieldsAsync();

        Task<Dictionary<string, List<IScreenField>>> GetPrivateNetworkScreenFieldsAsync(int networkId);

        Task<List<string>> GetOptionListAsync(ScreenType screenType, int screenFieldId);

        /// <summary>
        /// Unlike GetOptionListAsync, which returns the option values alone, this keys each value
        /// by an int.
        /// </summary>
        Task<Dictionary<int, string>> GetFieldOptionListAsync(ScreenType screenType, int screenFieldId);
    }
}
