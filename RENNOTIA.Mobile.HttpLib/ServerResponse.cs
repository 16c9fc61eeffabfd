using System;
using System.Collections.Generic;
using System.Net;
using RENNOTIA.Mobile.HttpLib.Helpers;

namespace RENNOTIA.Mobile.HttpLib
{
    /// <summary>
    /// The reply of one call: the raw body, status and headers, or the exception that stopped it.
    /// </summary>
    public class ServerResponse<T> where T : class, new()
    {
        public string RawResponse { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public bool IsSuccessStatus { get; set; }

        public Exception RequestException { get; set; }

        public Dictionary<string, IEnumerable<string>> ResponseHeaders { get; } = new Dictionary<string, IEnumerable<string>>();

        /// <summary>
        /// Deserializes RawResponse; null when there is no body.
        /// </summary>
        public T GetObject(IJsonConverter jsonConverter)
        {
            return string.IsNullOrEmpty(RawResponse) ? null : jsonConverter.Deserialize<T>(RawResponse);
        }
    }
}
