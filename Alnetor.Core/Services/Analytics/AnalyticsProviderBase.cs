/*
 * Base analytics provider that checks event names and times tagged operations. StartTimer creates
 * a running stopwatch per tag. StopTimer stops it, logs the elapsed milliseconds as an event named
 * by the tag, then discards the stopwatch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Logging;

namespace Alnetor.Core.Services.Analytics
{
    public abstract class AnalyticsProviderBase : IAnalyticsProvider
    {
        /// <summary>
        /// Holds an entry only between StartTimer and StopTimer for the same tag; a null tag makes
        /// the lookups throw.
        /// </summary>
        private readonly Dictionary<string, Stopwatch> _watches = new Dictionary<string, Stopwatch>();

        public virtual void LogEvent(string name, Dictionary<string, double> parameters)
        {
            // Derived providers override this; the base only rejects a null or empty name.
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Cannot perform analytics for unnamed events");
            }
        }

        public void StartTimer(string tag)
        {
            // A second start on a running tag is ignored, so the first start time is kept.
            if (WatchExists(tag))
            {
                return;
            }

            var watch = new Stopwatch();
            watch.Start();
            _watches.Add(tag, watch);
        }

        public void StopTimer(string tag, string parameter)
        {
            if (!WatchExists(tag))
            {
                // Stopping a tag that is not running does nothing.
                return;
            }

            _watches[tag].Stop();
            // Maps the parameter name to elapsed milliseconds, e.g. 1500 for a 1.5 second run.
            var parameters = new Dictionary<string, double> {{parameter, _watches[tag].ElapsedMilliseconds}};
            LogEvent(tag, parameters);

            // If LogEvent throws first, as it does for an empty tag, the stopped watch stays in
            // the dictionary.
            RemoveWatch(tag);
        }

        private bool WatchExists(string tag)
        {
            return _watches.ContainsKey(tag);
        }

        private void RemoveWatch(string tag)
        {
            if (!WatchExists(tag))
            {
                throw new Exception("Cannot find a timer with tag '" + tag + "'. Unable to remove");
            }

            var watch = _watches[tag];
            _watches.Remove(tag);
        }

    }
}
