/*
 * Analytics hooks: named events with optional numeric parameters, and timers started and stopped
 * by a matching tag.
 */
using System.Collections.Generic;

namespace Alnetor.Core.Services.Analytics
{
    public interface IAnalyticsProvider
    {
        void LogEvent(string name, Dictionary<string, double> parameters = null);
        void StartTimer(string tag);
        void StopTimer(string tag, string parameter);
    }
}
