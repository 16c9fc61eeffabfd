/*
 * Holds everything ApiCaller needs for one request. The defaults leave Headers and Cookies as
 * empty, non-null dictionaries, which ApiCaller iterates without null checks; QueryParams defaults
 * to empty text; and the timeout is the Normal enum unless a millisecond value is set.
 */
using System;
using System.Collections.Generic;
using RENNOTIA.Mobile.HttpLib.Enums;

namespace RENNOTIA.Mobile.HttpLib.CallBuilders
{
    public class CallArguments
    {
        public CallArguments()
        {
        }

        public string RelativePath { get; set; }

        public Action<object> SuccessCallback { get; set; } = null;

        public ErrorFilterFlags FilteredErrors { get; set; } = ErrorFilterFlags.EnableErrorHandling;

        public HttpCallType CallType { get; set; }

        public ApiTimeoutEnum TimeOut { get; set; } = ApiTimeoutEnum.Normal;

        /// <summary>
        /// When set, this takes precedence over TimeOut in ApiCaller.
        /// </summary>
        public int? TimeOutInMilliseconds { get; set; } = null;

        /// <summary>
        /// Used only for POST, where it is JSON-serialized as the body.
        /// </summary>
        public object Payload { get; set; } = null;

        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

        public string QueryParams { get; set; } = "";

        public Dictionary<string, string> Cookies { get; set; } = new Dictionary<string, string>();
    }
}
