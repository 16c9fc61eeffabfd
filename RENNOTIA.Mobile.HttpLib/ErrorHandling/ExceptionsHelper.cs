/*
 * Each check throws rather than returns, so the caller goes on only when the reply passed.
 */
using System;
using RENNOTIA.Mobile.HttpLib.ErrorHandling.Exceptions;

namespace RENNOTIA.Mobile.HttpLib.ErrorHandling
{
    /// <summary>
    /// Turns error status codes and empty replies into exceptions.
    /// </summary>
    public class ExceptionsHelper
    {
        public void NotifyIfErrorStatusCode(uint statusCode)
        {
            // 5xx is tested first because the 400 bound also covers it: 503 throws the 500 type,
            // 404 the 400 type.
            if (statusCode >= 500)
                throw new HttpResponse500Exception();
            if (statusCode >= 400)
                throw new HttpResponse400Exception();
        }

        public void NotifyIfEmptyResponse(string rawResponse, object parsed)
        {
            if (string.IsNullOrWhiteSpace(rawResponse) || parsed == null)
                throw new Exception("The server returned no data.");
        }
    }
}
