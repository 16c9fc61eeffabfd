using JetBrains.Annotations;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Models;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.SavingsGroups.DataFieldScreens.ScreenDefiners
{
    /// <summary>
    /// Screen definer base.
    /// </summary>
    /// <typeparam name="TCategory">Category type (the parent, owner of the fields) - e.g. StandardScreenCategory.</typeparam>
    /// <typeparam name="TScreenField">Screen field type - e.g. StandardScreenDataField.</typeparam>
    internal abstract class ScreenDefinerBase<TCategory, TScreenField> : ServicesBase
        where TCategory : ModelBase, IScreenCategory, new()
        where TScreenField : ScreenFieldBase, new()
    {
        /// <summary>
        /// Categories. Mapping stored as [id, name].
        /// </summary>
        private readonly Dictionary<int, string> _categories = new Dictionary<int, string>();
        
        /// <summary>
        /// Database service.
        /// </summary>
        private IDatabaseService _dbService;

        /// <summary>
        /// Fields. Mapping stored as [CategoryName, category fields].
        /// </summary>
        private Dictionary<string, List<IScreenField>> _fields;

        #region Abstract methods

        /// <summary>
        /// Gets screen fields asynchronously.
        /// </summary>
        /// <returns>List of screen fields.</returns>
        [NotNull, ItemNotNull]
        public abstract Task<List<TScreenField>> GetScreenFieldsAsync();

        /// <summary>
        /// Gets screen fields asynchronously by network ID.
        /// </summary>
        /// <param name="networkId">Network ID.</param>
        /// <returns>List of screen fields.</returns>
        [NotNull, ItemNotNull]
        protected abstract Task<List<TScreenField>> GetScreenFieldsAsync(int networkId);

        #endregion

        #region Public and protected methods

        /// <summary>
        /// Returns category name by Id.
        /// The categories are saved in db and obtained from there.
        /// </summary>
        /// <param name="categoryId">Category Id.</param>
        /// <returns>Awaitable task.</returns>
        [NotNull]
        protected async Task<string> GetCategoryAsync(int categoryId)
        {
            // Hits are served from memory for the life of the instance, so a category renamed in
            // the database keeps its old name here.
            if (_categories.ContainsKey(categoryId))
                return _categories[categoryId];

            var searchCriteria = CriteriaBuilder.New();
            // Fields refer to categories by their server id, not by the local row id, so the
            // lookup matches on IdOnServer.
            searchCriteria.Add("IdOnServer", categoryId);
            var category = await DbService.GetSingleAsync<TCategory>(searchCriteria).ConfigureAwait(false);
            if (category != null)
            {
                // The cache uses Add, not an indexer. Two overlapping lookups for the same
                // uncached id would both reach this line, and the second would throw on the
                // duplicate key.
                _categories.Add(categoryId, category.Name);
                return category.Name;
            }

            // An empty name is returned but not cached, so an unknown category is looked up in the
            // database again on every call. All fields with unknown categories are grouped under
            // the empty-string key.
            return string.Empty;
        }

        /// <summary>
        /// Gets a category ID by a given name.
        /// </summary>
        /// <param name="categoryName">Category Name.</param>
        /// <returns>Category ID or null if not found.</returns>
        [NotNull, ItemCanBeNull]
        public async Task<int?> GetCategoryIdByNameAsync(string categoryName)
        {
            var searchCriteria = CriteriaBuilder.New();
            // Matches on name only. If several categories share a name, which one is returned
            // depends on GetSingleAsync.
            searchCriteria.Add("Name", categoryName);
            var category = await DbService.GetSingleAsync<TCategory>(searchCriteria).ConfigureAwait(false);

            // Returns null when no category has this name.
            return category?.IdOnServer;
        }

        /// <summary>
        /// Gets a category by a given name.
        /// </summary>
        /// <param name="categoryName">Category name.</param>
        /// <returns>Category or null if not found.</returns>
        [NotNull, ItemCanBeNull]
        public async Task<IScreenCategory> GetCategoryByNameAsync(string categoryName)
        {
            var searchCriteria = CriteriaBuilder.New();
            searchCriteria.Add("Name", categoryName);
            var category = await DbService.GetSingleAsync<TCategory>(searchCriteria).ConfigureAwait(false);

            return category;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets database service instance. It should be resolved only once and then locally stored.
        /// </summary>
        [NotNull]
        protected IDatabaseService DbService => _dbService ?? (_dbService = Ioc.Resolve<IDatabaseService>());

        #endregion

        #region Public methods

        /// <summary>
        /// Gets fields asynchronously.
        /// </summary>
        /// <returns>List of screen fields.</returns>
        [NotNull]
        public async Task<Dictionary<string, List<IScreenField>>> GetFieldsAsync()
        {
            Logger.Debug($"About to get fields");
            // The grouping is built once per instance. Two overlapping calls can both see null,
            // and each would then add the same fields into the shared dictionary.
            if (_fields == null)
            {
                // The cache is assigned before the awaits that fill it. If GetScreenFieldsAsync
                // throws, _fields stays non-null but partly filled, and later calls return it
                // without retrying.
                _fields = new Dictionary<string, List<IScreenField>>();

                var fieldsList = await GetScreenFieldsAsync().ConfigureAwait(false);
                Logger.Debug($"Got {fieldsList.Count} fields");

                foreach (var field in fieldsList)
                {
                    await AddToResultAsync(field).ConfigureAwait(false);
                }
            }
            return _fields;
        }

        /// <summary>
        /// Gets fields asynchronously by Network ID.
        /// </summary>
        /// <param name="networkId">Network id.</param>
        /// <returns>List of screen fields.</returns>
        [NotNull]
        public async Task<Dictionary<string, List<IScreenField>>> GetFieldsByIdAsync(int networkId)
        {
            Logger.Debug($"About to get fields");
            if (_fields == null)
            {
                _fields = new Dictionary<string, List<IScreenField>>();

                var fieldsList = await GetScreenFieldsAsync(networkId).ConfigureAwait(false);
                Logger.Debug($"Got {fieldsList.Count} fields");

                foreach (var field in fieldsList)
                {
                    await AddToResultAsync(field).ConfigureAwait(false);
                }
            }
            return _fields;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds a field to the result.
        /// </summary>
        /// <param name="field">Field to add.</param>
        /// <returns>Awaitable task.</returns>
        [NotNull]
        private async Task AddToResultAsync(TScreenField field)
        {
            // Grouping is by category name, not id. Two category ids with the same name end up
            // merged under one key.
            var categoryName = await GetCategoryAsync(field.CategoryId).ConfigureAwait(false);
            // List order within a category follows the order GetScreenFieldsAsync returned the
            // fields in.
            if (_fields.ContainsKey(categoryName))
            {
                _fields[categoryName].Add(field);
            }
            else
            {
                _fields.Add(categoryName, new List<IScreenField> { field });
            }
        }

        #endregion
    }

    /// <summary>
    /// Standard screens definer.
    /// </summary>
    internal class StandardScreensDefiner : ScreenDefinerBase<Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen.StandardScreenCategory, Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen.StandardScreenDataField>
    {
        /// <summary>
        /// Screen type.
        /// </summary>
        private readonly Enums.Screens.ScreenType _screenType;

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardScreensDefiner" /> class.
        /// </summary>
        /// <param name="screenType">Screen type.</param>
        public StandardScreensDefiner(Enums.Screens.ScreenType screenType)
        {
            _screenType = screenType;
        }

        #region Public and protected methods

        /// <summary>
        /// Gets screen fields asynchronously.
        /// </summary>
        /// <returns>List of screen fields.</returns>
        public override async Task<List<Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen.StandardScreenDataField>> GetScreenFieldsAsync()
        {
            // Loads every standard field row and then filters in memory by screen type. A screen
            // type with no fields gives an empty list, and GetFieldsAsync then returns an empty
            // dictionary.
            var allFields = await DbService.GetAllAsync<Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen.StandardScreenDataField>().ConfigureAwait(false);
            return allFields.Where(a => a.ScreenFieldTypeEnum == _screenType).ToList();
        }

        /// <summary>
        /// Gets screen fields asynchronously by network ID. Not supported for standard screens.
        /// </summary>
        /// <param name="networkId">Network ID.</param>
        /// <returns>List of screen fields.</returns>
        protected override Task<List<Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen.StandardScreenDataField>> GetScreenFieldsAsync(int networkId)
        {
            // Standard screens have no per-network fields, so calling GetFieldsByIdAsync on this
            // definer throws here. It throws only if _fields has not already been filled by
            // GetFieldsAsync.
            throw new NotSupportedException();
        }

        #endregion
    }
}
