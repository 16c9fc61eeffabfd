/*
 * Sends one GET or POST request per CallArguments and wraps the reply in a ServerResponse. CallApi
 * builds a new HttpClient with the call's timeout, cookies and headers, then dispatches on
 * CallType. ProcessServerResponse runs the optional status-code and empty-data checks, packages
 * the body and headers, and invokes the success callback. Any exception on that path goes to
 * ApiErrorHandler together with a delegate that repeats the same call. The caller then gets a
 * failed ServerResponse carrying the exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.ErrorHandling;
using RENNOTIA.Mobile.HttpLib.Helpers;

namespace RENNOTIA.Mobile.HttpLib
{
    public class ApiCaller
    {
        /// <summary>
        /// Serializes POST payloads and deserializes response bodies for the empty-data check.
        /// </summary>
        private readonly IJsonConverter _jsonConverter;

        public ApiCaller(string baseUrl, IJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
            BaseUrl = baseUrl;
        }

        /// <summary>
        /// Redirects are not followed, so 3xx responses reach ProcessServerResponse as they are,
        /// and the cookie container scopes this call's cookies.
        /// </summary>
        private HttpClient GetClient(int timeout, CookieContainer cookieContainer)
        {
            var handler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                UseProxy = true,
                Proxy = WebRequest.DefaultWebProxy,
                CookieContainer = cookieContainer
            };

            // The timeout is read as milliseconds.
            HttpClient httpClient = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(timeout) };
            return httpClient;
        }

        public string BaseUrl { get; private set; }

        private string GetApiPath(string apiRelativePath)
        {
            return BaseUrl + apiRelativePath;
        }

        private string GetCallsBasePath(string apiRelativePath)
        {
            // The trailing "{0}" is the slot that GetAsync fills with QueryParams.
            return GetApiPath(apiRelativePath) + "{0}";
        }

        private async Task<HttpResponseMessage> GetAsync(HttpClient client, CallArguments args)
        {
            // QueryParams is appended verbatim, so it must carry its own "?"; for example, base
            // "B", path "/users" and query "?id=5" give "B/users?id=5".
            var uri = String.Format(GetCallsBasePath(args.RelativePath), args.QueryParams);
            var response = await client.GetAsync(uri);
            return response;
        }

        private async Task<HttpResponseMessage> PostAsync(HttpClient client, CallArguments args)
        {
            // POST ignores QueryParams and sends only the serialized Payload as a UTF-8 JSON body.
            var uri = BaseUrl + args.RelativePath;

            var content = new StringContent(_jsonConverter.Serialize(args.Payload), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(uri, content);

            return response;
        }

        /// <summary>
        /// Returns an empty container when there are no cookies.
        /// </summary>
        private CookieContainer AddCookies(CallArguments args)
        {
            if (args.Cookies.Count == 0)
            {
                return new CookieContainer();
            }

            var cookieContainer = new CookieContainer();
            // BaseUrl must parse as an absolute URI, otherwise this throws, and CallApi's catch
            // block handles it.
            var baseUri = new Uri(this.BaseUrl);
            foreach (var cookie in args.Cookies)
            {
                cookieContainer.Add(baseUri, new Cookie(cookie.Key, cookie.Value));
            }

            return cookieContainer;
        }

        public async Task<ServerResponse<TR>> CallApi<TR>(CallArguments args)
            where TR : class, new()
        {
            HttpResponseMessage responseMessage = null;
            try
            {
                // An explicit millisecond timeout wins over the enum; otherwise the
                // ApiTimeoutEnum's underlying integer is used as milliseconds.
                var client = this.GetClient(args.TimeOutInMilliseconds ?? (int)args.TimeOut, AddCookies(args));

                //Attach any header specified
                foreach (var header in args.Headers)
                {
                    // Each call gets a fresh client, so these headers never carry over to later
                    // calls.
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }

                switch (args.CallType)
                {
                    case HttpCallType.GET:
                        responseMessage = await this.GetAsync(client, args);
                        break;
                    case HttpCallType.POST:
                        responseMessage = await this.PostAsync(client, args);
                        break;
                    default:
                        // Thrown inside the try, so it reaches the error handler with status 0
                        // because no response exists yet.
                        throw new Exception("Unknown api call type requested. Only 'GET' and 'POST' are supported.");
                }

                // Exceptions raised while processing, such as those from the error checks, are
                // also caught below.
                return await this.ProcessServerResponse<TR>(responseMessage, args);
            }
            catch (Exception ex)
            {
                // The status passed is 0 when no response was received; the delegate lets the
                // handler re-issue the identical call with the same args.
                ApiErrorHandler.ExceptionOccured<ServerResponse<TR>>(
                    this, ex, responseMessage != null ? (uint)responseMessage.StatusCode : 0, args.FilteredErrors,
                    async x =>
                    {
                        return await CallApi<TR>(args);
                    },
                    args.SuccessCallback,
                    "");

                // A failed response is returned regardless of what the handler does with the retry
                // delegate.
                return new ServerResponse<TR>()
                {
                    IsSuccessStatus = false,
                    RequestException = ex
                };
            }
        }

        private async Task<ServerResponse<TR>> GetServerResponsePackaged<TR>(HttpResponseMessage responseMessage)
            where TR : class, new()
        {
            // The body is read as a raw string and deserialization is deferred; IsSuccessStatus
            // mirrors the HTTP 2xx check.
            var response = new ServerResponse<TR>()
            {
                RawResponse = await responseMessage.Content.ReadAsStringAsync(),
                StatusCode = responseMessage.StatusCode,
                IsSuccessStatus = responseMessage.IsSuccessStatusCode,
            };

            // Only the message headers are copied, not the content headers.
            foreach (var header in responseMessage.Headers)
            {
                response.ResponseHeaders.Add(header.Key, header.Value);
            }
            return response;
        }

        private async Task<ServerResponse<TR>> ProcessServerResponse<TR>(HttpResponseMessage responseMsg, CallArguments args)
            where TR : class, new()
        {
            var exhelper = new ExceptionsHelper();

            // The status-code check runs unless DisableStatusCodeErrorHandling is set in the
            // call's flags.
            if ((ErrorFilterFlags.DisableStatusCodeErrorHandling & args.FilteredErrors) !=
                ErrorFilterFlags.DisableStatusCodeErrorHandling)
            {
                exhelper.NotifyIfErrorStatusCode((uint)responseMsg.StatusCode);
            }

            var server_response = await this.GetServerResponsePackaged<TR>(responseMsg);

            // The empty-data check runs only when neither disable flag is set, so disabling
            // status-code handling also disables it.
            if ((ErrorFilterFlags.DisableStatusCodeErrorHandling & args.FilteredErrors) !=
                ErrorFilterFlags.DisableStatusCodeErrorHandling
                && (ErrorFilterFlags.DisableEmptyDataErrorHandling & args.FilteredErrors) !=
                ErrorFilterFlags.DisableEmptyDataErrorHandling)
            {
                exhelper.NotifyIfEmptyResponse(
                    server_response.RawResponse,
                    server_response.GetObject(this._jsonConverter));
            }

            // The callback receives the packaged response as object, after the checks have passed
            // without throwing.
            args.SuccessCallback?.Invoke(server_response);

            return server_response;
        }
    }
}
