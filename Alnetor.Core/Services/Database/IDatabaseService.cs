/*
 * Declares the data-access contract over models derived from ModelBase: CriteriaBuilder-filtered
 * async reads, synchronous counterparts of several calls, reads keyed by a runtime Type that
 * return base types, deletes, saves, raw queries and transactions. Nearly every member ends with
 * CallerLineNumber and CallerFilePath parameters, which the compiler fills with the calling site
 * when they are omitted, so callers leave them out and the implementation receives where each call
 * came from.
 */
using RENNOTIA.Mobile.DatabaseLib.Models;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alnetor.Core.Database;
using SQLite.Net.Async;

namespace Alnetor.Core.Services.Database
{
    /// <summary>
    /// GetSingle, GetMany, GetAll, GetAllNonAsync, Delete and Save return their results directly
    /// rather than as a Task, alongside the async members.
    /// </summary>
    public interface IDatabaseService
    {
        /// <summary>
        /// Flags default to NotDeleted, so a caller wanting any other filtering must pass a
        /// different DatabaseQueryFlags value; TModel needs a parameterless constructor, as new()
        /// requires.
        /// </summary>
        Task<List<TModel>> GetManyAsync<TModel>(CriteriaBuilder criteriaBuilder, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
           [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "") where TModel : ModelBase, new();

        /// <summary>
        /// Single-record counterpart of GetManyAsync, with the same criteria, flag default and
        /// constraints.
        /// </summary>
        Task<TModel> GetSingleAsync<TModel>(CriteriaBuilder criteriaBuilder, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "") where TModel : ModelBase, new();

        //
        // Summary:
        //     Deletes the object with the specified primary key.
        // 
        // Parameters:
        //   id:
        //     Primary key of the object to delete
        Task<bool> DeleteAsync<TModel>(Guid id,
            [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "") where TModel : ModelBase, IDbModelsBase, new();

        /// <summary>
        /// Deletes by model instance rather than by id and returns a bool directly, with the same
        /// constraints as DeleteAsync.
        /// </summary>
        bool Delete<TModel>(TModel record,
            [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "") where TModel : ModelBase, IDbModelsBase, new();

        /// <summary>
        /// Non-generic delete for callers that hold a record only through the IDbModelsBase
        /// interface.
        /// </summary>
        bool Delete(IDbModelsBase record,
            [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");

        //
        // Summary:
        //     Retrieves all models of the specified type.
        Task<List<TModel>> GetAllAsync<TModel>([CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = "") where TModel : ModelBase, new();

        /// <summary>
        /// returns the next negative number
        /// </summary>
        Task<int> GetNextNegativeNumber(string tableName, string field);

        /// <summary>
        /// Returns the saved model typed as TModel; unlike the reads, TModel needs ModelBase and
        /// IDbModelsBase but no parameterless constructor.
        /// </summary>
        Task<TModel> SaveAsync<TModel>(TModel model, [CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = "") where TModel : ModelBase, IDbModelsBase;

        //
        // Summary:
        //     Executes a function inside a transaction.
        // Parameters:
        //   action:
        //     A function that will execute within a transaction.
        Task RunInTransactionAsync(Func<Task> action);

        /// <summary>
        /// Takes raw query text instead of a CriteriaBuilder, so no typed criteria or query flags
        /// apply.
        /// </summary>
        Task<int> RunQueryAsync(string query, [CallerLineNumber] int sourceLineNumber = 0,
           [CallerFilePath] string sourceFilePath = "");

        /// <summary>
        /// Synchronous twin of GetSingleAsync; its criteria parameter is named cb here, which
        /// matters to callers using named arguments.
        /// </summary>
        TModelType GetSingle<TModelType>(CriteriaBuilder cb, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "") where TModelType : ModelBase, new();

        /// <summary>
        /// For when the model type is known only at run time; results come back as ModelBase and
        /// need casting.
        /// </summary>
        List<ModelBase> GetMany(Type modelType, CriteriaBuilder criteriaBuilder, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");

        /// <summary>
        /// Returns the match as IDbModelsBase, whereas GetMany returns ModelBase, so the two
        /// Type-based reads hand back different base types.
        /// </summary>
        IDbModelsBase GetSingle(Type type, CriteriaBuilder criteriaBuilder, DatabaseQueryFlags flags = DatabaseQueryFlags.NotDeleted,
            [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");

        /// <summary>
        /// Has no criteria or flags parameter, so callers cannot filter it or ask it for NotDeleted
        /// filtering.
        /// </summary>
        List<IDbModelsBase> GetAll(Type type, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");

        /// <summary>
        /// Synchronous form of GetAllAsync returning List&lt;TModel&gt;, while the GetAll overload
        /// takes a Type and returns List&lt;IDbModelsBase&gt;.
        /// </summary>
        List<TModel> GetAllNonAsync<TModel>([CallerLineNumber] int sourceLineNumber = 0,
            [CallerFilePath] string sourceFilePath = "") where TModel : ModelBase, new();

        /// <summary>
        /// Takes and returns object with no constraints, so the compiler checks nothing about the
        /// model and callers cast the result.
        /// </summary>
        object Save(object model, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "");
    }
}
