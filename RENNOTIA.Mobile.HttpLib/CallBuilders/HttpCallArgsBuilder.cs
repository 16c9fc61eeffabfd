/*
 * Fluent builder that fills one CallArguments instance, created with the endpoint and call type,
 * and returns the builder from each setter so calls can be chained. Build hands back that same
 * instance rather than a copy, so setters called after Build still change the object already
 * returned.
 */
using System;
using System.Collections.Generic;
using RENNOTIA.Mobile.HttpLib.Enums;

namespace RENNOTIA.Mobile.HttpLib.CallBuilders
{
    public class HttpCallArgsBuilder
    {
        public HttpCallArgsBuilder(string endpoint,
            HttpCallType callType)
        {
            Arguments = new CallArguments()
            {
                RelativePath = endpoint,
                CallType = callType
            };
        }

        private CallArguments Arguments { get; }

        public HttpCallArgsBuilder SetSuccessCallback(Action<object> successCallback)
        {
            this.Arguments.SuccessCallback = successCallback;
            return this;
        }

        public HttpCallArgsBuilder SetErrorFilterFlags(ErrorFilterFlags filteredErrors)
        {
            this.Arguments.FilteredErrors = filteredErrors;
            return this;
        }

        public HttpCallArgsBuilder SetTimeout(ApiTimeoutEnum timeout)
        {
            this.Arguments.TimeOut = timeout;
            return this;
        }

        /// <summary>
        /// Stores a millisecond value that overrides any enum timeout, whichever order the two
        /// overloads are called in.
        /// </summary>
        public HttpCallArgsBuilder SetTimeout(int timeout)
        {
            this.Arguments.TimeOutInMilliseconds = timeout;
            return this;
        }

        public HttpCallArgsBuilder SetPayload(object payload)
        {
            this.Arguments.Payload = payload;
            return this;
        }

        public HttpCallArgsBuilder AddHeader(string key, string value)
        {
            // Restores the dictionary if a caller set Headers to null on the CallArguments.
            if (this.Arguments.Headers == null)
                this.Arguments.Headers = new Dictionary<string, string>();

            // Setting an existing key replaces its value, so the last value wins instead of Add
            // throwing on a duplicate.
            if (this.Arguments.Headers.ContainsKey(key))
            {
                this.Arguments.Headers[key] = value;
            }
            else
            {
                this.Arguments.Headers.Add(key, value);
            }

            return this;
        }

        /// <summary>
        /// Cookies follow the same upsert rule as headers; ApiCaller later binds each cookie to the
        /// base URL.
        /// </summary>
        public HttpCallArgsBuilder AddCookie(string key, string value)
        {
            if (this.Arguments.Cookies == null)
                this.Arguments.Cookies = new Dictionary<string, string>();

            if (this.Arguments.Cookies.ContainsKey(key))
            {
                this.Arguments.Cookies[key] = value;
            }
            else
            {
                this.Arguments.Cookies.Add(key, value);
            }

            return this;
        }

        public HttpCallArgsBuilder SetQueryParams(string queryParams)
        {
            // Replaces any earlier query string; it is appended verbatim to GET paths and ignored
            // for POST.
            this.Arguments.QueryParams = queryParams;
            return this;
        }

        public CallArguments Build()
        {
            return this.Arguments;
        }
    }
}
