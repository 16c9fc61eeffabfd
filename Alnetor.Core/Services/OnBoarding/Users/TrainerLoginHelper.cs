using System.Net;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.DataTransferObjects.Onboarding.Login;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.PlatformFunctionality;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.ErrorHandling.Exceptions;
using RENNOTIA.Mobile.HttpLib.Enums;

namespace Alnetor.Core.Services.OnBoarding.Users
{
    /// <summary>
    /// Chooses between server and local-db trainer login by connectivity.
    /// </summary>
    internal class TrainerLoginHelper : ServicesBase
    {
        /// <summary>
        /// Logs a trainer user in against the server.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <param name="misId">Mis Identifier.</param>
        /// <param name="password">Password.</param>
        /// <param name="trainerId">Trainer Identifier.</param>
        /// <returns>Server Response.</returns>
        private async Task<ServerResponse<TrainerLoginDto>> LoginOnlineAsync(string username, int misId, string password, int trainerId)
        {
            var httpArgs = new HttpCallArgsBuilder("Authentication/UnlinkedTrainerLogin/v2", HttpCallType.POST);
            httpArgs.SetPayload(new { username, password, misId, trainerId });

            var serverResponse = await Resolver.Resolve<IApiService>().CallAsync<TrainerLoginDto>(httpArgs);

            return serverResponse;
        }

        /// <summary>
        /// Login a trainer user against the server when connected, otherwise against the local db.
        /// </summary>
        /// <param name="user">The user information.</param>
        /// <param name="username">Username.</param>
        /// <param name="misId">Mis Identifier.</param>
        /// <param name="password">Password.</param>
        /// <param name="trainerId">Trainer Identifier.</param>
        /// <returns>Server Response.</returns>
        public async Task<ServerResponse<TrainerLoginDto>> LoginAsync(User user, string username, int misId, string password, int trainerId)
        {
            if (Resolver.Resolve<IPlatformFunctionalityService>().ConnectionExists)
            {
                return await LoginOnlineAsync(username, misId, password, trainerId);
            }

            // This path runs synchronously, so its result is returned without awaiting.
            return LoginOfflineAsync(user, trainerId);
        }

        /// <summary>
        /// Login a trainer user against the local db.
        /// </summary>
        /// <param name="user">The user information.</param>
        /// <param name="trainerId">Trainer Identifier.</param>
        /// <returns>Server Response.</returns>
        private ServerResponse<TrainerLoginDto> LoginOfflineAsync(User user, int trainerId)
        {
            System.Exception exception = null;
            // A null user fails the offline login even when trainerId is positive.
            if (user == null)
            {
                exception = new System.Exception(AppResources.LoginOfflineFailed);
            }

            // A non-positive trainerId needs a stored trainer on the user. Otherwise this replaces
            // any earlier exception, so a null user with no trainer id reports "not connected"
            // rather than LoginOfflineFailed.
            if (trainerId <= 0)
            {
                if (user == null || user.TrainerId <= 0)
                {
                    exception = new NotConnectedToInternetException();
                }
            }

            if (exception != null)
            {
                return new ServerResponse<TrainerLoginDto>
                {
                    RequestException = exception,
                    IsSuccessStatus = false
                };
            }

            // Only the stored user goes into the DTO; trainerId is used just for the check above.
            var responseDto = new TrainerLoginDto
            {
                User = user
            };

            // The offline result carries only the serialized DTO in RawResponse with an OK status,
            // shaped like a successful server reply.
            var response = Resolver.Resolve<ICoreJsonService>().Serialize(responseDto);

            return new ServerResponse<TrainerLoginDto>
            {
                RawResponse = response,
                IsSuccessStatus = true,
                StatusCode = HttpStatusCode.OK,
            };
        }
    }
}
