/*
 * Base for download handlers: it sends a GET request to EndPoint plus an optional query string,
 * with the normal timeout, through ApiService, and deserializes a successful response into
 * TDownloadDto. Transport errors and non-success statuses both become a DownloadServiceException
 * of type Download, and each exception is logged before it leaves.
 */
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Logging;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.Helpers;
using System;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public abstract class DownloadHandler<TDownloadDto>
        where TDownloadDto : class, IDtoBase, new()
    {
        public ILoggingService Logger = Ioc.Resolve<ILoggingService>();
        public IApiService ApiService { get; set; } = Ioc.Resolve<IApiService>();
        public IJsonConverter JsonConverter { get; set; } = Ioc.Resolve<IJsonConverter>();

        public abstract string EndPoint { get; }

        /// <summary>
        /// The query string is appended verbatim right after EndPoint, so any separator must
        /// already be part of it.
        /// </summary>
        protected async Task<TDownloadDto> Download(string queryString = null)
        {
            try
            {
                var response = await ApiService.CallAsync<TDownloadDto>(
                    new HttpCallArgsBuilder($@"{EndPoint}{queryString}", HttpCallType.GET)
                    .SetTimeout(ApiTimeoutEnum.NORMAL));

                // A transport-level exception is checked before the status, because a failed
                // request has no usable status.
                if (response.RequestException != null)
                {
                    Logger.Error(response.RequestException, true);
                    throw new DownloadServiceException(DownloadServiceException.ExceptionType.Download, "Api download failed", response.RequestException);
                }

                if (response.IsSuccessStatus)
                {
                    return response.GetObject(JsonConverter);
                }

                // The raw response body is put into the message so the server's reply shows up in
                // logs.
                throw new DownloadServiceException(DownloadServiceException.ExceptionType.Download, $"Something went wrong: {response.RawResponse}");
            }
            catch (Exception e)
            {
                // The exceptions thrown above also pass through here, so they are logged once with
                // Error and again with Exception.
                Logger.Exception(e);
                throw e;
            }
        }
    }
}
