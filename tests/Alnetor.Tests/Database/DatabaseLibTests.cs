/*
 * Tests the database library against a real SQLite file at a path unique to each test. Each test
 * opens a connection through DatabaseDefinition.InitializeDatabase, which takes a function from a
 * schema version to that version's script, or null when there is none. Reads and writes then go
 * through the DataAccess.Instance singleton, which these tests never hand the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RENNOTIA.Mobile.DatabaseLib.Attributes;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Models;
using RENNOTIA.Mobile.DatabaseLib.Services.Database;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using SQLite.Net.Async;
using Xunit;

namespace Alnetor.Tests.Database
{
    /// <summary>
    /// Its Id, Created and Modified come from ModelBase and fill the matching columns of the Item
    /// table in Schema.
    /// </summary>
    public class Item : ModelBase
    {
        public string Name { get; set; }
        public int Number { get; set; }
        public int Flag { get; set; }
    }

    // Overrides Id as Alnetor.Core's DbModelsBase does: the key must survive the override.
    public class Meeting : ModelBase
    {
        public override Guid Id { get; set; }
        /// <summary>
        /// With this mark the value is read back so that ToUniversalTime gives what was saved,
        /// whereas HeldLocal, without it, is stored shifted to UTC (see the time test below).
        /// </summary>
        [IsUtcDateTime]
        public DateTime HeldUtc { get; set; }
        public DateTime HeldLocal { get; set; }
        public string Note { get; set; }
    }

    public class DatabaseLibTests : IDisposable
    {
        /// <summary>
        /// The version 1 script; the date columns are bigint, and the time test reads ticks back
        /// from one of them.
        /// </summary>
        const string Schema =
            "CREATE TABLE Item (Id varchar(36) PRIMARY KEY, Created bigint, Modified bigint, Name varchar, Number integer, Flag integer);" +
            "CREATE TABLE Meeting (Id varchar(36) PRIMARY KEY, Created bigint, Modified bigint, HeldUtc bigint, HeldLocal bigint, Note varchar);";

        readonly string _path = Path.Combine(Path.GetTempPath(), $"alnetor-db-{Guid.NewGuid()}.db");
        /// <summary>
        /// Every connection opened is kept here so that Dispose can close it before the file is
        /// deleted.
        /// </summary>
        readonly List<SQLiteAsyncConnection> _connections = new List<SQLiteAsyncConnection>();

        async Task<SQLiteAsyncConnection> Open(Func<int, string> scripts)
        {
            var connection = new SQLiteAsyncConnection(_path);
            _connections.Add(connection);
            await new DatabaseDefinition().InitializeDatabase(scripts, connection);
            return connection;
        }

        public void Dispose()
        {
            _connections.ForEach(c => c.CloseAsync().Wait());
            File.Delete(_path);
        }

        async Task<string[]> Names(CriteriaBuilder criteria) =>
            (await DataAccess.Instance.GetMany<Item>(criteria)).Select(i => i.Name).OrderBy(n => n).ToArray();

        [Fact]
        public async Task Criteria_select_rows_through_DataAccess()
        {
            await Open(v => v == 1 ? Schema : null);
            foreach (var (name, number, flag) in new[] { ("Alpha", 0, 0), ("beta", 0, 1), ("gamma", 3, 1), ("delta", 0, 1) })
                await DataAccess.Instance.SaveAsync(new Item { Name = name, Number = number, Flag = flag });

            // the shape of Alnetor.Core's unsynced filter: (a AND b) OR (c AND d AND e > x), in an outer bracket
            var bracketed = CriteriaBuilder.New().Add("Name", "delta", ConjunctionsEnum.And, Operators.NotEquals)
                .OpenBracket()
                    .OpenBracket(ConjunctionsEnum.None).Add("Flag", 0).Add("Number", 0).CloseBracket()
                    .OpenBracket(ConjunctionsEnum.Or).Add("Flag", 1).Add("Number", 0, ConjunctionsEnum.And, Operators.GreaterThan).CloseBracket()
                .CloseBracket();
            // With the rows above, Alpha (Flag 0, Number 0) passes the first bracket and gamma
            // (Flag 1, Number 3) passes the second. Beta (Flag 1, Number 0) passes neither, and
            // delta is excluded by the NotEquals on Name.
            Assert.Equal(new[] { "Alpha", "gamma" }, await Names(bracketed));

            // The third value, with its quote and SQL text, matches no row and adds nothing to the
            // two real names.
            Assert.Equal(new[] { "beta", "delta" }, await Names(CriteriaBuilder.New().Add("Name", new[] { "beta", "delta", "x' OR 1=1 --" }, ConjunctionsEnum.And, Operators.In)));
            // With the last argument false, "ALPHA" matches "Alpha"; the next line, without it,
            // matches nothing.
            Assert.Equal(new[] { "Alpha" }, await Names(CriteriaBuilder.New().Add("Name", "ALPHA", ConjunctionsEnum.And, Operators.Equals, false)));
            Assert.Empty(await Names(CriteriaBuilder.New().Add("Name", "ALPHA")));
            Assert.Equal(4, (await DataAccess.Instance.GetAllAsync<Item>()).Count);
        }

        [Fact]
        public async Task Save_stores_utc_and_reads_back_local()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Africa/Nairobi"); // UTC+3 all year
            // TimeZoneInfo caches the local zone, so the cache is cleared for the new TZ to take
            // effect, and cleared again after TZ is restored.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var connection = await Open(v => v == 1 ? Schema : null);
                var ten = new DateTime(2020, 5, 1, 10, 0, 0);
                var meeting = await DataAccess.Instance.SaveAsync(new Meeting { HeldUtc = ten, HeldLocal = ten, Note = "first" });
                meeting.Note = "second";
                await DataAccess.Instance.SaveAsync(meeting); // an update by Id, not a second row

                // HeldLocal is saved as 10:00 in UTC+3, so the column holds the ticks of 07:00
                // UTC.
                Assert.Equal(ten.AddHours(-3).Ticks, await connection.ExecuteScalarAsync<long>("SELECT HeldLocal FROM Meeting"));
                var read = Assert.Single(await DataAccess.Instance.GetAllAsync<Meeting>());
                // The update kept the one row, HeldLocal comes back as the local 10:00, and
                // HeldUtc converts to the 10:00 saved.
                Assert.Equal(("second", ten, ten), (read.Note, read.HeldLocal, read.HeldUtc.ToUniversalTime()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public async Task Save_stamps_Modified_unless_told_not_to()
        {
            await Open(v => v == 1 ? Schema : null);
            var old = new DateTime(2001, 1, 1, 12, 0, 0);
            // DontUpdateModifiedDate keeps the given Modified, while the other item gets the save
            // time instead. Both items get a Created date and a new Id.
            var kept = await DataAccess.Instance.SaveAsync(new Item { Name = "kept", Modified = old, DontUpdateModifiedDate = true });
            await DataAccess.Instance.SaveAsync(new Item { Name = "stamped", Modified = old });

            var byName = (await DataAccess.Instance.GetAllAsync<Item>()).ToDictionary(i => i.Name);
            Assert.Equal(old, byName["kept"].Modified);
            Assert.True(byName["stamped"].Modified > DateTime.Now.AddMinutes(-1));
            Assert.NotEqual(default(DateTime), byName["kept"].Created);
            Assert.NotEqual(Guid.Empty, kept.Id);
        }

        [Fact]
        public async Task Definition_runs_each_script_once_across_opens()
        {
            var runs = new List<int>();
            var scripts = new Dictionary<int, string>
            {
                [1] = Schema + "INSERT INTO Item (Id, Name) VALUES ('0f8fad5b-d9cb-469f-a165-70867728950e', 'v1');",
                [2] = "INSERT INTO Item (Id, Name) VALUES ('7c9e6679-7425-40de-944b-e07fc1f90ae7', 'v2');",
            };
            Func<int, string> getter = v => { runs.Add(v); return v < 2 ? scripts[v] : null; };

            await Open(getter);
            getter = v => { runs.Add(v); return scripts.TryGetValue(v, out var s) ? s : null; };
            await Open(getter);

            // Traced: the first open asks for 1, runs it, then asks for 2 and gets null. The
            // second open starts at 2, runs it and stops at 3's null, so script 1 with its CREATE
            // TABLE never runs twice.
            Assert.Equal(new[] { 1, 2, 2, 3 }, runs);
            // An empty CriteriaBuilder selects every row, one from each script.
            Assert.Equal(new[] { "v1", "v2" }, await Names(CriteriaBuilder.New()));
        }
    }
}
