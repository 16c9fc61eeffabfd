/*
 * Wraps a data-access layer with per-user filtering, soft deletion and local negative server ids.
 * Every criteria-based read passes through InjectDefaultCriteria, which adds the session's
 * LocalUserId and ProjectId unless the model type carries AppWideRecordAttribute, and then
 * ResolveFlags turns the DatabaseQueryFlags into IsDeleted and IsSynced conditions. Saves stamp
 * the session's user, project and UTC time, and replace an IdOnServer of -1 with a counter kept in
 * settings that starts at -2. Synchronous members block on the async ones through
 * AsyncHelper.RunSync, and the Type-based or object-based members reach the generic ones by
 * reflection.
 */
namespace Alnetor.Core.Services.Database
{
    #region Usings

    using Database;
    using InversionOfControl;
    using Logging;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using MvvmCross.Platform;
    using RENNOTIA.Mobile.DatabaseLib.Enums;
    using RENNOTIA.Mobile.DatabaseLib.Models;
    using RENNOTIA.Mobile.DatabaseLib.Services.Database;
    using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
    using OnBoarding.Users;
    using Alnetor.Core.Database;
    using Alnetor.Core.Database.Attributes;
    using Alnetor.Core.Database.Models.Settings;
    using Alnetor.Core.Services.Settings;
    using System.Runtime.CompilerServices;

    #endregion

    /// <summary>
    /// Serves three roles: model reads, writes and soft deletes; the schema script; and the
    /// negative-id counters that SaveAsync relies on.
    /// </summary>
    internal class DatabaseService : ServicesBase, IDatabaseService, IDatabaseScriptsProviderService, INegativeIdProviderService
    {
        /// <summary>
        /// Static initialisers run before the class is first used, so Ioc must already have an
        /// ILoggingService registered by then.
        /// </summary>
        private static readonly ILoggingService Logger = Ioc.Resolve<ILoggingService>();

        /// <summary>
        /// Turns the flags into row-state criteria on the given builder.
        /// </summary>
        private void ResolveFlags(CriteriaBuilder criteriaBuilder, DatabaseQueryFlags flags)
        {
            var deleted = (flags & DatabaseQueryFlags.Deleted) != 0;
            var notdeleted = (flags & DatabaseQueryFlags.NotDeleted) != 0;
            var unsynced = (flags & DatabaseQueryFlags.Unsynced) != 0;

            // Deleted alone gives IsDeleted = 1. NotDeleted alone, or no flag, gives IsDeleted =
            // 0. Deleted together with NotDeleted and without Unsynced adds no state filter, so
            // both live and deleted rows match. Unsynced overrides the other two flags.
            if (!((deleted && notdeleted) || unsynced))
            {
                criteriaBuilder.Add("IsDeleted", deleted ? 1 : 0);
            }
            else if (unsynced)
            {
                // Matches unsynced live rows, or unsynced deleted rows whose IdOnServer is above
                // zero. Deleted rows that still hold a zero or negative local id are left out.
                criteriaBuilder
                    .OpenBracket()
                        .OpenBracket(ConjunctionsEnum.None)
                            .Add("IsSynced", 0)
                            .Add("IsDeleted", 0)
                        .CloseBracket()
                        .OpenBracket(ConjunctionsEnum.Or)
                            .Add("IsSynced", 0)
                            .Add("IsDeleted", 1)
                            .Add("IdOnServer", 0, ConjunctionsEnum.And, Operators.GreaterThan)
                        .CloseBracket()
                    .CloseBracket();
            }
        }

        /// <summary>
        /// Add default user/project id and deletd rows to every query
        /// </summary>
        private CriteriaBuilder InjectDefaultCriteria(CriteriaBuilder criteriaBuilder, bool isAppWideRecord, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted)
        {
            // App-wide models skip the user and project scoping and only get the flag criteria.
            if (!isAppWideRecord)
            {
                var session = Ioc.Resolve<ISessionProvider>().UserSession;

                if (session != null)
                {
                    // With no session, or a LocalUserId equal to the default Guid, no user or
                    // project filter is added, so the query is not scoped to any user.
                    if (session.LocalUserId != default(Guid))
                    {
                        criteriaBuilder.Add("LocalUserId", session.LocalUserId);
                        criteriaBuilder.Add("ProjectId", session.ProjectId);
                    }
                }

            }

            ResolveFlags(criteriaBuilder, flags);

            return criteriaBuilder;
        }

        /// <summary>
        /// Only an attribute declared on TModel itself counts, because inherit is false, so a
        /// subclass of an app-wide model is scoped per user.
        /// </summary>
        private bool IsAppWide<TModel>()
        {
            return typeof(TModel).GetCustomAttributes(typeof(AppWideRecordAttribute), false).Any();
        }

        #region Implementation of IDatabaseService


        public async Task<List<TModel>> GetManyAsync<TModel>(
            CriteriaBuilder criteriaBuilder,
            DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, new()
        {
            try
            {
                // The caller's criteria are combined with the user and project scope and the flag
                // criteria before the query runs.
                criteriaBuilder = InjectDefaultCriteria(criteriaBuilder, IsAppWide<TModel>(), flags);

                return await DataAccess.Instance.GetMany<TModel>(criteriaBuilder, sourceLineNumber, sourceFilePath);
            }
            catch (Exception e)
            {
                // Logs the exception and rethrows it with the original stack trace.
                Logger.Exception(e);
                throw;
            }
        }

        public async Task<TModel> GetSingleAsync<TModel>(
            CriteriaBuilder criteriaBuilder,
            DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, new()
        {
            try
            {
                criteriaBuilder = InjectDefaultCriteria(criteriaBuilder, IsAppWide<TModel>(), flags);

                return await DataAccess.Instance.GetSingle<TModel>(criteriaBuilder, sourceLineNumber, sourceFilePath);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
        }

        public async Task<bool> DeleteAsync<TModel>(
            Guid id,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, IDbModelsBase, new()
        {
            try
            {
                // Searches with both NotDeleted and Deleted, which removes the state filter. A
                // record that is already deleted is still found and saved again, which returns
                // true. The user and project scope still applies.
                var model = await GetSingleAsync<TModel>(
                    CriteriaBuilder.New().Add("Id", id),
                    DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted,
                    sourceLineNumber,
                    sourceFilePath
                );

                // Returns false only when no row with this id is visible to the current session.
                if (model == null)
                    return false;

                // Soft delete: the row stays in the table and only IsDeleted is set. The save also
                // stamps user, project and Modified.
                model.IsDeleted = true;

                await SaveAsync(model);

                return true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
        }

        public bool Delete<TModel>(
            TModel record,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, IDbModelsBase, new()
        {
            // Blocks the caller until the async delete finishes.
            return AsyncHelper.RunSync(() => DeleteAsync<TModel>(record.Id, sourceLineNumber, sourceFilePath));
        }

        public bool Delete(
            IDbModelsBase record,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        )
        {
            try
            {
                // Closes the single public generic Delete over the record's runtime type. Single
                // throws if another generic overload named Delete is added. Errors thrown inside
                // the invoked method arrive wrapped in TargetInvocationException.
                return (bool) typeof(DatabaseService).GetMethods().Single(m => m.Name == "Delete" && m.IsGenericMethod).MakeGenericMethod(record.GetType()).Invoke(DatabaseService, new object[] {record, sourceLineNumber, sourceFilePath});
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
        }

        public List<IDbModelsBase> GetAll(
            Type type,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        )
        {
            // MakeGenericMethod throws ArgumentException if the type is not a ModelBase with a
            // parameterless constructor. GetTypedList then throws InvalidCastException for any
            // element that is not an IDbModelsBase.
            var result = typeof(DatabaseService).GetMethod("GetAllNonAsync").MakeGenericMethod(type).Invoke(DatabaseService, new object[] { sourceLineNumber, sourceFilePath });
            return GetTypedList<IDbModelsBase>(result);
        }

        public List<TModel> GetAllNonAsync<TModel>(
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, new()
        {
            return AsyncHelper.RunSync(() => GetAllAsync<TModel>(sourceLineNumber, sourceFilePath));
        }

        public async Task<List<TModel>> GetAllAsync<TModel>(
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, new()
        {
            try
            {
                // Uses only the default criteria with NotDeleted, so this returns every live row
                // that the session can see.
                var criteriaBuilder = InjectDefaultCriteria(CriteriaBuilder.New(), IsAppWide<TModel>());

                return await DataAccess.Instance.GetMany<TModel>(criteriaBuilder, sourceLineNumber, sourceFilePath);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
        }

        public async Task<int> GetNextNegativeNumber(
            string tableName,
            string field
        )
        {
            // The settings key joins table, field and a suffix; for example "Orders" and
            // "IdOnServer" give "OrdersIdOnServernegId".
            var identity = tableName + field + "negId";

            var settings = Resolver.Resolve<ISettingsService>();

            var setting = await settings.ReadAsync(identity);

            // With no stored setting the first number is -2, and each later call reads the stored
            // value and subtracts one, giving -2, -3, -4 and so on. The read and the write are
            // separate awaits.
            int number = -2;

            if (setting != null)
            {
                // int.Parse throws FormatException if the stored value is not an integer.
                number = int.Parse(setting.Value) - 1;
            }

            await settings.WriteAsync(identity, number);

            return number;
        }

        public TModel Save<TModel>(
            TModel model,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, IDbModelsBase
        {
            return AsyncHelper.RunSync(() => SaveAsync(model, sourceLineNumber, sourceFilePath));
        }

        public object Save(
            object model,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        )
        {
            // Methods are looked up on the resolved IDatabaseService's runtime type but invoked on
            // this instance. The generic Save is closed over the model's runtime type, so
            // SaveAsync sees the concrete TModel.
            return Resolver.Resolve<IDatabaseService>().GetType().GetMethods().Single(m => m.Name == "Save" && m.IsGenericMethod).MakeGenericMethod(model.GetType()).Invoke(this, new object[] { model, sourceLineNumber, sourceFilePath });
        }

        public async Task<TModel> SaveAsync<TModel>(
            TModel model,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        ) where TModel : ModelBase, IDbModelsBase
        {
            try
            {
                var session = Resolver.Resolve<ISessionProvider>().UserSession;

                if (session != null)
                {
                    if (session.LocalUserId != default(Guid))
                    {
                        // The session's user and project overwrite whatever the model held, and
                        // Modified is set only in this branch, so saves without a user session
                        // keep their previous values.
                        model.LocalUserId = session.LocalUserId;
                        model.ProjectId = session.ProjectId;

                        model.Modified = DateTime.UtcNow;
                    }
                }

                // This compares the generic argument, not the runtime type. Setting records skip
                // this step, and the negative counters are themselves stored through the settings
                // service.
                if (typeof(TModel) != typeof(Setting))
                    await SetNegativeIfNeeded("IdOnServer", model);

                return await DataAccess.Instance.SaveAsync(model, sourceLineNumber, sourceFilePath);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
        }

        private async Task SetNegativeIfNeeded<TModel>(string field, TModel model) where TModel : IDbModelsBase
        {
            // Reads the field by reflection through ToString and int.Parse. A missing property or
            // a null value throws, and so does any value that does not parse as an int.
            var value = int.Parse((model.GetType().GetProperty(field).GetValue(model)).ToString());

            if (value > 0)
                return;

            // Only exactly -1 is treated as "needs a local id". Positive server ids, 0 and numbers
            // already assigned, such as -3, are left unchanged. For example, a first save of a new
            // record with -1 stores -2.
            if (value != -1)
                return;

            int result = await GetNextNegativeNumber(model.TableName, field);

            model.GetType().GetProperty(field).SetValue(model, result);
        }

        /// <summary>
        /// Runs a given action in the transaction
        /// </summary>
        public async Task RunInTransactionAsync(Func<Task> action)
        {
            try
            {
                await DataAccess.Instance.RunInTransactionAsync(action);
            }
            catch (Exception e)
            {
                // Logs the error and rethrows it; any rollback is left to DataAccess.
                Logger.Error(e);
                throw;
            }
        }

        public async Task<int> RunQueryAsync(
            string query,
            [CallerLineNumber]int sourceLineNumber = 0,
            [CallerFilePath]string sourceFilePath = ""
        )
        {
            try
            {
                // The query text is passed through as given, with no user, project or flag
                // criteria added.
                return await DataAccess.Instance.RunQueryAsync(query, sourceLineNumber, sourceFilePath);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }
        }

        public TModelType GetSingle<TModelType>(
            CriteriaBuilder cb,
            DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = ""
        ) where TModelType : ModelBase, new()
        {
            // Blocking wrapper that passes the flags and caller location through to
            // GetSingleAsync.
            return AsyncHelper.RunSync(() => GetSingleAsync<TModelType>(cb, flags, sourceLineNumber, sourceFilePath));
        }

        public List<TModel> GetMany<TModel>(
            CriteriaBuilder criteriaBuilder,
            DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = ""
        ) where TModel : ModelBase, new()
        {
            // The caller's line and path are not forwarded here, so GetManyAsync receives the
            // location of this lambda through its caller-info defaults.
            return AsyncHelper.RunSync(() => GetManyAsync<TModel>(criteriaBuilder, flags));
        }

        public List<ModelBase> GetMany(
            Type modelType,
            CriteriaBuilder criteriaBuilder,
            DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = ""
        )
        {
            // Only GetMany<TModel> is both generic and named GetMany, so Single finds it. The list
            // is then recast element by element to ModelBase.
            var result = typeof(DatabaseService).GetMethods().Single(m => m.Name == "GetMany" && m.IsGenericMethod).MakeGenericMethod(modelType).Invoke(this, new object[] { criteriaBuilder, flags, sourceLineNumber, sourceFilePath });
            return GetTypedList<ModelBase>(result);
        }

        public IDbModelsBase GetSingle(Type type, CriteriaBuilder criteriaBuilder,
            DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = ""
        )
        {
            // A null result from the generic call passes through the cast, so a missing row
            // returns null.
            var result = (IDbModelsBase) typeof(DatabaseService).GetMethods().Single(m => m.Name == "GetSingle" && m.IsGenericMethod).MakeGenericMethod(type).Invoke(DatabaseService, new object[] { criteriaBuilder, flags, sourceLineNumber, sourceFilePath });
            return result;
        }

        /// <summary>
        /// A null input gives an empty list, and a non-null object that is not IEnumerable throws
        /// InvalidCastException.
        /// </summary>
        private List<TResult> GetTypedList<TResult>(object obj)
        {
            // convert input as IEnumerable.
            var originalAsEnumerable = (IEnumerable) obj;

            // init output as a typed list.
            var typedList = new List<TResult>();

            // fill out list
            if (originalAsEnumerable != null)
            {
                // check for performance the IList<object> (is faster)
                var originalAsList = (originalAsEnumerable as IList<object>) ?? originalAsEnumerable.Cast<object>().ToList();

                // append elements to typed list.
                for (var index = 0; index < originalAsList.Count(); index++)
                    typedList.Add((TResult)originalAsList.ElementAt(index));
            }


            return typedList;
        }
        #endregion


        #region Implementation of IDatabaseScriptsProviderService

        /// <summary>
        /// Supplies the schema script from DDL.V1 for IDatabaseScriptsProviderService.
        /// </summary>
        public String Script { get { return DDL.V1; } }

        #endregion
    }

}
