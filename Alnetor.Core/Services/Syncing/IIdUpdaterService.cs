/*
 * Declares one async step that updates ids from a single UploadResult.
 */
using Alnetor.Core.DataTransferObjects.Syncing;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Syncing
{
    internal interface IIdUpdaterService
    {
        Task UpdateIdsAsync(UploadResult uploadResults);
    }
}
