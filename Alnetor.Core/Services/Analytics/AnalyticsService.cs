/*
 * Holds the analytics provider to use; reading it before one is set throws.
 */
using System;

namespace Alnetor.Core.Services.Analytics
{
    public class AnalyticsService
    {
        private IAnalyticsProvider _analyticsProvider;

        public IAnalyticsProvider AnalyticsProvider
        {
            get {
                if (_analyticsProvider == null)
                {
                    throw new Exception("Analytics provider not set.");
                }

                return _analyticsProvider;
            }
            // Null may be assigned, but the next read then throws.
            set { _analyticsProvider = value; }
        }
    }
}
