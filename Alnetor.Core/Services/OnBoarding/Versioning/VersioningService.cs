/*
 * Saves and lists AppVersion records through the database service and queries a versioning
 * endpoint. VerifyVersion builds a GET call with the app name and version as query values and
 * picks a debug or release base address. It deserialises the reply with the core JSON service and
 * accepts only a result code of 100.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Config;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.OnBoarding.Versioning;

namespace Alnetor.Core.Services.OnBoarding.Versioning
{
    internal class VersioningService : ServicesBase, IVersioningService
    {
        public async Task<AppVersion> WriteAsync(string newVersion, int flag)
        {
            var appVersion = new AppVersion { NewVersion = newVersion, Flag= flag };
            // Returns whatever SaveAsync gives back for the new record.
            return await DatabaseService.SaveAsync(appVersion);
        }

        public async Task<List<AppVersion>> GetAllAsync()
        {
            return await DatabaseService.GetAllAsync<AppVersion>();
        }

        public async Task<VersioningResponse> VerifyVersion(string appName, string appVersion)
        {

            try
            {
                var args = new HttpCallArgsBuilder(BuildSpecificVars.Verify, HttpCallType.Get);
                args.SetQueryParams("?appName=" + appName + "&appVersion=" + appVersion);

                ServerResponse<VersioningResponse> response;

                // Debug builds use a fixed address; release builds read ALNETOR_VERSIONING_URL and
                // fall back to the built-in address when it is unset.
                if (BuildSpecificVars.IsDebug)
                {
                    response = await Resolver.Resolve<IApiService>().CallAsync<VersioningResponse>(
                                                    "http://10.0.254.222:14723/v2/", args);
                }
                else
                {
                    response = await Resolver.Resolve<IApiService>().CallAsync<VersioningResponse>(
                                   System.Environment.GetEnvironmentVariable("ALNETOR_VERSIONING_URL") ?? "http://mis.versioning.example:9004/versioning/v2/", args);
                }

                var newVers = response.GetObject(Resolver.Resolve<ICoreJsonService>());

                // Any other result code becomes an exception, so callers receive only accepted
                // replies.
                if (newVers.Result != 100)
                {
                    throw new Exception("Error occured on the server");
                }
                return newVers;
            }
            catch (Exception exception)
            {
                // Rethrows unchanged, so call, parse and result-code failures all reach the
                // caller.
                throw;
            }
        }

        
    }
}
