using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RENNOTIA.Mobile.DatabaseLib.Logging;
using RENNOTIA.Mobile.DatabaseLib.Models;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using RENNOTIA.Mobile.DatabaseLib.Services.DatesAndTime;
using SQLite;

namespace RENNOTIA.Mobile.DatabaseLib.Services.Database
{
    /// <summary>
    /// The one access layer to the database that DatabaseDefinition opened. Dates are stored as UTC and read back local.
    /// </summary>
    public class DataAccess
    {
        public static DataAccess Instance { get; } = new DataAccess();

        private readonly DateTimeService _dateTimeService = new DateTimeService();

        internal SQLiteAsyncConnection Connection { get; set; }

        public event EventHandler<LogEvent> EventOccured;

        internal void Report(string information)
        {
            EventOccured?.Invoke(this, new LogEvent(information));
        }

        // Models override Id, and sqlite-net does not see [PrimaryKey] through an override, so the
        // mapping is asked for with "Id" as the implicit key; sqlite-net keeps that mapping for the type.
        private Task<TableMapping> MappingAsync(Type type)
        {
            return Connection.GetMappingAsync(type, CreateFlags.ImplicitPK);
        }

        private async Task<TResult> Run<TResult>(Func<Task<TResult>> work, int sourceLineNumber, string sourceFilePath)
        {
            try
            {
                return await work();
            }
            catch (Exception e)
            {
                Report($"{e.Message} ({sourceFilePath}:{sourceLineNumber})");
                throw;
            }
        }

        public async Task<List<T>> GetMany<T>(CriteriaBuilder criteriaBuilder, [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = "") where T : ModelBase, new()
        {
            var mapping = await MappingAsync(typeof(T));
            var query = $"SELECT * FROM \"{mapping.TableName}\"{criteriaBuilder.Where}";
            var list = await Run(() => Connection.QueryAsync<T>(query, criteriaBuilder.Values), sourceLineNumber, sourceFilePath);
            list.ForEach(_dateTimeService.ConvertToLocalLocale);
            return list;
        }

        public async Task<T> GetSingle<T>(CriteriaBuilder criteriaBuilder, [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = "") where T : ModelBase, new()
        {
            return (await GetMany<T>(criteriaBuilder, sourceLineNumber, sourceFilePath)).FirstOrDefault();
        }

        public Task<List<T>> GetAllAsync<T>() where T : ModelBase, new()
        {
            return GetMany<T>(CriteriaBuilder.New());
        }

        /// <summary>
        /// Updates the row with the model's Id, or inserts it (with a new Id if it has none).
        /// </summary>
        public async Task<T> SaveAsync<T>(T model, [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = "") where T : ModelBase
        {
            // Dates already moved to UTC get a UTC stamp; the others are moved by PreprocessDates.
            var now = model.UtcConvertionsDone ? DateTime.UtcNow : DateTime.Now;
            if (model.Id == Guid.Empty)
                model.Id = Guid.NewGuid();
            if (model.Created == default(DateTime))
                model.Created = now;
            if (!model.DontUpdateModifiedDate)
                model.Modified = now;

            _dateTimeService.PreprocessDates(model);
            await MappingAsync(model.GetType());
            await Run(async () => await Connection.UpdateAsync(model) == 0 ? await Connection.InsertAsync(model) : 1,
                sourceLineNumber, sourceFilePath);
            return model;
        }

        /// <summary>
        /// The work runs outside the connection's lock, so its own awaited calls reach the connection inside the transaction.
        /// </summary>
        public async Task RunInTransactionAsync(Func<Task> action)
        {
            var connection = Connection.GetConnection();
            string savePoint;
            using (connection.Lock())
                savePoint = connection.SaveTransactionPoint();
            try
            {
                await action();
            }
            catch (Exception e)
            {
                Report(e.Message);
                using (connection.Lock())
                    connection.RollbackTo(savePoint);
                throw;
            }
            using (connection.Lock())
                connection.Release(savePoint);
        }

        public Task<int> RunQueryAsync(string query, [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = "")
        {
            return Run(() => Connection.ExecuteAsync(query), sourceLineNumber, sourceFilePath);
        }
    }
}
