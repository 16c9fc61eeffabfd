/*
 * Sets up a database, either from a file path and SQLite platform or from an open async
 * connection, by handing DatabaseDefinition a function that maps a version number to its script.
 * Scripts come from resource strings, and a missing resource manifest yields null. Log events
 * raised by DataAccess.Instance are passed on through this service's EventOccured.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using RENNOTIA.Mobile.DatabaseLib.Logging;
using RENNOTIA.Mobile.DatabaseLib.Services.Database;
using SQLite.Net.Async;
using SQLite.Net.Interop;

namespace Alnetor.Core.Services.Database.Setup
{
    internal class DatabaseSetupService : ServicesBase, IDatabaseSetupService
    {
        private Alnetor.Core.Services.Logging.ILoggingService _logger;
        public event EventHandler<LogEvent> EventOccured;

        public async Task InitializeDatabase(string dbPath, ISQLitePlatform platform)
        {
            await new DatabaseDefinition().InitializeDatabase(ScriptGetter, dbPath, platform);
        }

        private void InstanceOnEventOccured(object sender, LogEvent logEvent)
        {
            // With no subscribers the event is skipped rather than throwing.
            EventOccured?.Invoke(sender, logEvent);
        }

        private Func<int, string> ScriptGetter
        {
            get
            {
                // Log events are forwarded only once this getter has been read, which happens when
                // an InitializeDatabase call starts.
                DataAccess.Instance.EventOccured += InstanceOnEventOccured;
                return version => {
                    try
                    {
                        // Version 3 looks up the key "V3"; an absent key gives null.
                        return DDL.ResourceManager.GetString($"V{version}");
                    }
                    catch (MissingManifestResourceException)
                    {
                        return null;
                    }
                };
            }
        }

        public async Task InitializeDatabase(SQLiteAsyncConnection connection)
        {
            await new DatabaseDefinition().InitializeDatabase(ScriptGetter, connection);
        }
    }
}
