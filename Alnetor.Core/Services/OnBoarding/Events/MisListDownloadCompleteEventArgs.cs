/*
 * Event data that hands a list of Mis records to event handlers.
 */
using System;
using System.Collections.Generic;
using Alnetor.Core.Database.Models.OnBoarding;

namespace Alnetor.Core.Services.OnBoarding.Events
{
    class MisListDownloadCompleteEventArgs : EventArgs
    {
        public MisListDownloadCompleteEventArgs(List<Mis> misList)
        {
            // Holds the caller's list reference rather than a copy, and accepts null.
            MisList = misList;
        }

        public List<Mis> MisList { get; set; }
    }
}
