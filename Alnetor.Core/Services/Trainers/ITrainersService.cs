/*
 * Declares the trainers service, which is itself an IDownSyncProvider. Besides downloading the
 * trainer list into the local database, it offers lookups by id, by type and for active field
 * officers.
 */
using RENNOTIA.Mobile.HttpLib;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries;
using Alnetor.Core.DataTransferObjects.Trainers;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.Services.Syncing.DownSync;

namespace Alnetor.Core.Services.Trainers
{
    internal interface ITrainersService : IDownSyncProvider
    {
        /// <summary>
        /// Both methods return an ITrainersService, which lets listener registrations be chained.
        /// </summary>
        ITrainersService RegisterListener(ISyncStateListener listener);
        ITrainersService UnRegisterListener(ISyncStateListener listener);
        Task<ServerResponse<TrainerListDto>> DownloadListToLocalDbAsync();
        bool NoTrainersExist { get; }
        Task<bool> GetTrainersAvailabilityAsync();
        /// <summary>
        /// showOnlyActive defaults to false, so callers get every trainer unless they ask
        /// otherwise.
        /// </summary>
        Task<List<Trainer>> GetAllTrainersByProjectAndUserId(bool showOnlyActive = false);
        Task<Trainer> GetTrainerById(int trainerId);
        /// <summary>
        /// These helpers work on lists the caller passes in and return results synchronously.
        /// </summary>
        int GetSpontaneousTrainerId(List<Trainer> trainersList);
        List<Trainer> GetTrainersByTrainerTypeId(int typeId, List<Trainer> trainers);
        TrainerType GetTrainerTypeIdByName(string trainerTypeName, List<TrainerType> trainerTypeList);
        Task<List<Trainer>> GetAllActiveFieldOfficers();
    }
}
