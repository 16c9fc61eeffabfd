/*
 * Sends a request through an ApiCaller after adding the session token, a locale header and a
 * timeout, and turns each outcome into a ServerResponse. When the device is offline or the call
 * itself fails, it returns an unsuccessful response instead of throwing. A reply that cannot be
 * turned into a DTO, or any failure outside the call, is logged and rethrown. Success is judged by
 * the DTO's Result field against SuccessStatusRange, not by the HTTP status code.
 */
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.ErrorHandling.Exceptions;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.Config;

namespace Alnetor.Core.Services.Api
{
    internal class ApiService : ServicesBase, IApiService
    {
        private const string AuthTokenName = "x-access-token";
        private const string LocaleHeaderName = "locale";

        /// <summary>
        /// Bounds are inclusive; a new array is built on each read, and IsSuccessStatus takes its
        /// smallest and largest entries.
        /// </summary>
        public static int[] SuccessStatusRange { get { return new[] { 100, 199 }; } }
        public static bool IsSuccessStatus(int status)
        {
            // For example Result 150 passes, while 200, or the -1 set on failed calls, does not.
            return status >= SuccessStatusRange.Min() && status <= SuccessStatusRange.Max();
        }

        public async Task<ServerResponse<TResponse>> CallAsync<TResponse>(HttpCallArgsBuilder argsBuilder) where TResponse : class, IDtoBase, new()
        {
            var res = await CallAsync<TResponse>(BuildSpecificVars.RootUrl, argsBuilder);
            return res;
        }

        public async Task<ServerResponse<TResponse>> CallAsync<TResponse>(string rootUrl, HttpCallArgsBuilder argsBuilder) where TResponse : class, IDtoBase, new()
        {

            try
            {
                var userSession = Resolver.Resolve<IUserService>().UserSession;

                // Requests go out without the token header when there is no session or the token
                // is empty.
                if (!string.IsNullOrEmpty(userSession?.Token))
                {
                    argsBuilder.AddHeader(AuthTokenName, userSession.Token);

                }

                // A culture name such as "en-US" is sent as "en_US".
                var locale = CultureInfo.CurrentCulture.Name.Replace("-", "_");
                
                argsBuilder.AddHeader(LocaleHeaderName, locale);
                argsBuilder.SetTimeout(3 * 60 * 1000);

                var pfService = Resolver.Resolve<IPlatformFunctionalityService>();
                
                // The headers are already on the builder at this point, so the builder is changed
                // even when no request is sent.
                if (!pfService.ConnectionExists)
                {
                    return new ServerResponse<TResponse>
                    {
                        RawResponse = "{}",
                        IsSuccessStatus = false,
                        RequestException = new NotConnectedToInternetException()
                    };
                }

                var converter = Resolver.Resolve<ICoreJsonService>();
                var caller = new ApiCaller(rootUrl, converter);
                ServerResponse<TResponse> response = null;

                try
                {
                    response = await caller.CallApi<TResponse>(argsBuilder.Build());
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);

                    // A failed call gets a made-up DTO with Result -1, serialized with the
                    // inherited JsonConverter, so callers can still read a body.
                    var dto = new TResponse()
                    {
                        Message = AppResources.GenericError,
                        Result = -1
                    };

                    return new ServerResponse<TResponse>
                    {
                        RequestException = ex,
                        IsSuccessStatus = false,
                        RawResponse = this.JsonConverter.Serialize(dto),
                        StatusCode = default(HttpStatusCode),
                    };
                }

                var responseDto = response.GetObject(converter);

                if (responseDto == null)
                {
                    // The outer handler catches this, logs it and rethrows it.
                    throw new Exception("Could not resolve server response");
                }

                if (!IsSuccessStatus(responseDto.Result))
                {
                    // Keeps the raw body and HTTP status, but puts the DTO's Message into the
                    // exception.
                    return new ServerResponse<TResponse>
                    {
                        RequestException = new Exception(responseDto.Message),
                        RawResponse = response.RawResponse,
                        IsSuccessStatus = false,
                        StatusCode = response.StatusCode
                    };
                }

                return response;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
        }
    }
}
