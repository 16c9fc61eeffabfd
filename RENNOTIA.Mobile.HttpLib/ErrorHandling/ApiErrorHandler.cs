using System;
using System.Diagnostics;
using System.Threading.Tasks;
using RENNOTIA.Mobile.HttpLib.Enums;

namespace RENNOTIA.Mobile.HttpLib.ErrorHandling
{
    /// <summary>
    /// The place every failed call is reported to; it traces the failure.
    /// </summary>
    public static class ApiErrorHandler
    {
        public static void ExceptionOccured<TResp>(object sender, Exception exception, uint statusCode, ErrorFilterFlags filteredErrors,
            Func<object, Task<TResp>> retry, Action<object> successCallback, string message)
        {
            Trace.TraceError("{0}: call failed (status {1}): {2} {3}", sender?.GetType().Name, statusCode, exception.Message, message);
        }
    }
}
