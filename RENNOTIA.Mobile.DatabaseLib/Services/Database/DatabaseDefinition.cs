using System;
using System.Threading.Tasks;
using SQLite;
using SQLite.Net.Interop;
using SQLitePCL;

namespace RENNOTIA.Mobile.DatabaseLib.Services.Database
{
    /// <summary>
    /// Opens the database and brings it to the latest script version: scripts V1, V2, ... run once each, in order,
    /// until the getter returns null. The version reached is kept in the file (PRAGMA user_version).
    /// </summary>
    public class DatabaseDefinition
    {
        public Task InitializeDatabase(Func<int, string> scriptForVersion, string dbPath, ISQLitePlatform platform)
        {
            return InitializeDatabase(scriptForVersion, new SQLite.Net.Async.SQLiteAsyncConnection(dbPath));
        }

        public async Task InitializeDatabase(Func<int, string> scriptForVersion, SQLite.Net.Async.SQLiteAsyncConnection connection)
        {
            var version = await connection.ExecuteScalarAsync<int>("PRAGMA user_version");
            string script;
            while ((script = scriptForVersion(version + 1)) != null)
            {
                var next = ++version;
                DataAccess.Instance.Report($"Running database script V{next}");
                await connection.RunInTransactionAsync(c =>
                {
                    // sqlite3_exec runs every statement of the script; PRAGMA takes no parameters, next is an int.
                    var result = raw.sqlite3_exec(c.Handle, script, out var error);
                    if (result != raw.SQLITE_OK)
                        throw SQLiteException.New((SQLite3.Result) result, error);
                    c.Execute($"PRAGMA user_version = {next}");
                });
            }
            DataAccess.Instance.Connection = connection;
            DataAccess.Instance.Report($"Database ready at version {version}");
        }
    }
}
