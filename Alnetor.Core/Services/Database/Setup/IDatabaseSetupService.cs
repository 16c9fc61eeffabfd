/*
 * Initialises the database from a path plus an ISQLitePlatform or from an existing async
 * connection, and exposes EventOccured carrying LogEvent data.
 */
using RENNOTIA.Mobile.DatabaseLib.Logging;
using SQLite.Net.Async;
using SQLite.Net.Interop;
using System;
using System.Threading.Tasks;
using Alnetor.Core.InversionOfControl;

namespace Alnetor.Core.Services.Database.Setup
{
    public interface IDatabaseSetupService
    {
        event EventHandler<LogEvent> EventOccured;

        Task InitializeDatabase(string dbPath, ISQLitePlatform platform);

        Task InitializeDatabase(SQLiteAsyncConnection connection);
        IIocWrapper Resolver { get; set; }
    }
}
