/*
 * Internal store for Mis records: saves one from an institution name and server id, fetches by
 * server id, deletes by Guid, lists all, and downloads the server list into the local database.
 */
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.Database.Models.OnBoarding;
using RENNOTIA.Mobile.HttpLib;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.OnBoarding
{
    internal interface IMisService
    {
        Task SaveAsync(string institutionName, int idOnServer);

        Task<Mis> GetByIdAsync(long idOnServer);

        Task DeleteAsync(Guid guid);

        Task<ServerResponse<MisListDto>> DownloadListToLocalDbAsync();

        Task<List<Mis>> GetAllAsync();
    }
}
