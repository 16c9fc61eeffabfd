/*
 * Internal versioning: writes a version string with an integer flag, lists stored AppVersion rows,
 * and checks an app name and version, returning a VersioningResponse.
 */
using Alnetor.Core.Database.Models.OnBoarding.Versioning;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.OnBoarding.Versioning
{
    internal interface IVersioningService
    {
        Task<AppVersion> WriteAsync(string newVersion, int flag);
       
        Task<List<AppVersion>> GetAllAsync();

        Task<VersioningResponse> VerifyVersion(string appName, string appVersion);
    }
}
