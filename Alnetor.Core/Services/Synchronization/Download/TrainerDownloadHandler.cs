/*
 * Downloads the trainer list from the trainer fetch endpoint, unwraps it into trainer entities and
 * stores them locally in one database transaction. The output of Download feeds ConvertResult, and
 * its output feeds SaveDownloadResult. Saving reads the current user session to decide which
 * stored rows to clear first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.Config;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.DataTransferObjects.Trainers;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.OnBoarding.Users;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public class TrainerDownloadHandler : DownloadHandler<TrainerListDto>, IDownloadHandler<TrainerListDto, List<Trainer>>
    {
        public override string EndPoint => BuildSpecificVars.FetchTrainers;

        public async Task<TrainerListDto> Download()
        {
            var result = await base.Download();
            return result;
        }

        public async Task<List<Trainer>> ConvertResult(TrainerListDto downloadDto)
        {
            // The DTO's list is returned as is, with no mapping, so the saved entities are the
            // same objects the DTO holds.
            return downloadDto.TrainerList;
        }

        public IDatabaseService DatabaseService { get; set; } = Ioc.Resolve<IDatabaseService>();

        public async Task SaveDownloadResult(List<Trainer> trainers)
        {
            await DatabaseService.RunInTransactionAsync(async () =>
            {
                try
                {
                    var session = Ioc.Resolve<ISessionProvider>().UserSession;
                    // Old rows are deleted only when there is a session with a non-empty local
                    // user id; otherwise the new trainers are saved over whatever is already
                    // stored.
                    if (session != null && session.LocalUserId != Guid.Empty)
                    {
                        // Both deletes are limited to the session's user and project, so trainers
                        // of other users or projects stay in place.
                        var trainerQuery = $"DELETE FROM {new Trainer().TableName} WHERE LocalUserId = '{session.LocalUserId}' AND ProjectId = {session.ProjectId}";
                        await DatabaseService.RunQueryAsync(trainerQuery);
                        var trainerExtraQuery = $"DELETE FROM {new TrainerExtras().TableName} WHERE LocalUserId = '{session.LocalUserId}' AND ProjectId = {session.ProjectId}";
                        await DatabaseService.RunQueryAsync(trainerExtraQuery);
                    }
                    foreach (var trainer in trainers)
                    {
                        await DatabaseService.SaveAsync(trainer);
                        // The extras are linked to their trainer by the trainer's server id, set
                        // just before the extras are saved.
                        trainer.Extras.TrainerId = trainer.IdOnServer;
                        await DatabaseService.SaveAsync(trainer.Extras);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged, then rethrown inside a DownloadServiceException that
                    // keeps the original exception as its inner exception.
                    Logger.Error(ex);
                    throw new DownloadServiceException(DownloadServiceException.ExceptionType.AppDictionariesSave,
                        "Exception when saving List<AppDictionary> to database", ex);
                }
            });
        }
    }
}
