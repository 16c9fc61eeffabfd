/*
 * Keeps a local database table of Mis records and refreshes it from the server.
 * DownloadListToLocalDbAsync fetches the list through the API service. Only on a successful
 * response does it pass the parsed list to SaveDownloadListAsync, which empties the table and
 * saves each downloaded record inside one transaction callback. The other methods read, save or
 * delete single local rows through the shared DatabaseService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using Alnetor.Core.Config;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.Logging;

namespace Alnetor.Core.Services.OnBoarding
{
    internal class MisService : ServicesBase, IMisService
    {
        public async Task SaveAsync(string institutionName, int idOnServer)
        {
            var mis = new Mis
            {
                InstitutionName = institutionName,
                IdOnServer = idOnServer
            };

            await DatabaseService.SaveAsync(mis);
        }

        /// <summary>
        /// Matches on the idOnServer column and skips rows flagged as deleted. The id is a long
        /// here, while SaveAsync takes an int.
        /// </summary>
        public async Task<Mis> GetByIdAsync(long idOnServer)
        {
            var criteriaBuilder = CriteriaBuilder.New()
                .Add("idOnServer", idOnServer);

            return await DatabaseService.GetSingleAsync<Mis>(criteriaBuilder, DatabaseQueryFlags.NotDeleted);
        }

        public async Task DeleteAsync(Guid guid)
        {
            await DatabaseService.DeleteAsync<Mis>(guid);
        }

        public async Task<List<Mis>> GetAllAsync()
        {
            return await DatabaseService.GetAllAsync<Mis>();
        }

        /// <summary>
        /// The server response goes back to the caller whether or not it succeeded, so callers must
        /// check its status. Local data changes only on success.
        /// </summary>
        public async Task<ServerResponse<MisListDto>> DownloadListToLocalDbAsync()
        {
            try
            {
                var reponse = await Ioc
                    .Resolve<IApiService>()
                    .CallAsync<MisListDto>(new HttpCallArgsBuilder(BuildSpecificVars.MisSync, HttpCallType.Get));

                // A success status alone is not enough; a request exception also blocks the save,
                // so a failed call never wipes the local table.
                if (reponse.IsSuccessStatus && reponse.RequestException == null)
                {
                    await SaveDownloadListAsync(reponse.GetObject(Ioc.Resolve<ICoreJsonService>()));
                }
                return reponse;
            }
            catch (Exception e)
            {
                Mvx.Resolve<ILoggingService>().Exception(e);
                throw;
            }
        }

        private async Task SaveDownloadListAsync(MisListDto misList)
        {
            // If clearing or any save throws, the error is logged and rethrown out of the
            // callback. DownloadListToLocalDbAsync then logs it again and rethrows it to its
            // caller.
            await DatabaseService.RunInTransactionAsync(async () =>
            {
                try
                {
                    // Every row is removed, not just those in the new list, so an empty download
                    // leaves the table empty.
                    await DatabaseService.RunQueryAsync(string.Concat("DELETE FROM ", new Mis().TableName));

                    foreach (var m in misList.MisList)
                    {
                        await DatabaseService.SaveAsync(m);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, true);
                    throw;
                }
            });
        }
    }
}
