/*
 * Development-only helpers that start downloads from the server through ISyncService. There is one
 * method each for trainers, savings groups and screen field options, plus one that runs the full
 * download. Each typed download pairs a DTO type with the model type it fills, and passes the
 * matching resolved service with null as the second argument.
 */
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.DataTransferObjects.DataFieldScreens;
using Alnetor.Core.DataTransferObjects.SavingsGroups;
using Alnetor.Core.DataTransferObjects.Trainers;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups.DataFieldScreens;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.Services.Trainers;
using Alnetor.Core.Services.TestHelpers;

namespace Alnetor.Core.Services.TestHelpers.Syncing
{
    internal class SyncServiceTestHelper : TestHelperBase, ISyncServiceTestHelper
    {
        private ISyncService _syncService;
        /// <summary>
        /// The service is resolved on first use and the same instance is reused on every later call
        /// from this helper.
        /// </summary>
        private ISyncService SyncService => _syncService ?? (_syncService = Resolver.Resolve<ISyncService>());

        public async Task DownloadTrainersAsync()
        {
            await SyncService.DownloadAsync<TrainerListDto, Trainer>(Resolver.Resolve<ITrainersService>(), null);
        }

        public async Task DownloadGroupsAsync()
        {
            await SyncService.DownloadAsync<SavingsGroupsDto,SavingsGroup>(Resolver.Resolve<ISavingsGroupService>(), null);
        }

        public async Task DownloadScreensAsync()
        {
            await SyncService.DownloadAsync<ScreensDto,ScreenFieldOptions>(Resolver.Resolve<IDataFieldScreensService>(), null);
        }
        public async Task DownloadAllAsync()
        {
            await SyncService.DownloadAllAsync();
        }
    }
}
