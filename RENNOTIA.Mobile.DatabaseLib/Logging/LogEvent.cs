/*
 * Event arguments carrying one read-only text, raised by DataAccess.Report through EventOccured.
 */
using System;

namespace RENNOTIA.Mobile.DatabaseLib.Logging
{
    public class LogEvent : EventArgs
    {
        public LogEvent(string information)
        {
            Information = information;
        }

        public string Information { get; }
    }
}
