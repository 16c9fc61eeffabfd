/*
 * Supplies screen-field definitions and option lists for standard screens (UDF and SDF types) and
 * private-network screens (NDF type), and acts as the down-sync provider for screen definitions.
 * Downloads are requested from a language-specific endpoint and count as successful when the
 * result is a ScreensDto. PreSaveCallback then stamps the screen type on each incoming category,
 * field and option. It also reconciles the local database, deleting local categories and fields
 * whose server ids no longer appear in the download. The read methods either delegate to a freshly
 * created screen definer or query ScreenFieldOptions directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen;
using Alnetor.Core.DataTransferObjects.DataFieldScreens;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.Enums.Screens;
using Alnetor.Core.Services.SavingsGroups.DataFieldScreens.ScreenDefiners;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.Services.Syncing.DownSync;
using Alnetor.Core.Services.Syncing.UpSync;

namespace Alnetor.Core.Services.SavingsGroups.DataFieldScreens
{
    /// <summary>
    /// Service for handling viewing and returning labels for data field screens
    /// </summary>
    internal class DataFieldScreensService :
        ServicesBase,
        IDataFieldScreensService,
        IDownSyncProvider
    {
        #region DownSyncProvider

        /// <summary>
        /// DescendantTypes and ParentType are both null, so this provider declares no parent or
        /// child types.
        /// </summary>
        public Type[] DescendantTypes => null;

        public Type ParentType => null;

        /// <summary>
        /// Ignores its input and returns null for any list of records.
        /// </summary>
        public List<SyncRecordInfo> GetSyncRecords(List<IDbModelsBase> recordsToSync)
        {
            return null;
        }

        #endregion DownSyncProvider

        #region UpSyncProvider

        public async Task UploadAsync()
        {
        }

        #endregion

        #region

        /// <summary>
        /// IPlatformFunctionalityService is resolved on every read, so the query follows whatever
        /// language is active at that moment; with ActiveLanguage "fr" the endpoint ends in
        /// lang=fr.
        /// </summary>
        public string DownloadApiEndPoint => $"LegacyScreens/getScreenDefinition/v2?lang={Resolver.Resolve<Core.Services.PlatformFunctionality.IPlatformFunctionalityService>().ActiveLanguage}";

        /// <summary>
        /// Success is judged only by the result type: any ScreensDto counts, even one whose lists
        /// are null, while a null result or another DTO type fails because the is test is false.
        /// </summary>
        public bool DownloadSucceeded(IDtoBase downloadResult)
        {
            return downloadResult is ScreensDto;

        }

        #endregion

        #region

        /// <summary>
        /// Offset and row count are constants of zero and are not derived from earlier downloads.
        /// </summary>
        public int DownloadRecordsOffSet => 0;
        public int DownloadRowsCount => 0;

        #endregion

        #region

        /// <summary>
        /// Matches the type that DownloadSucceeded checks for.
        /// </summary>
        public Type DtoType => typeof(ScreensDto);

        #endregion

        #region

        public bool SavesSelf => false;

        public async Task SaveDownloadedAsync(IDtoBase downloadResult)
        {
            ;
        }

        #endregion

        #region

        /// <summary>
        /// Returns a new empty list on each call, so no received server ids are reported for a
        /// download.
        /// </summary>
        public List<int> GetReceivedIds(IDtoBase downloadResult)
        {
            return new List<int>();
        }

        #endregion

        #region

        /// <summary>
        /// The model type is the standard screen field, even though the downloaded DTO also carries
        /// private-network data.
        /// </summary>
        public Type ModelType => typeof(StandardScreenDataField);

        #endregion

        public List<IDbModelsBase> newVersions { get; set; }

        /// <summary>
        /// The DTO is mutated in place: types are stamped on its records, and stale local records
        /// are deleted from the database before this method returns. The three marking passes run
        /// in the order UDF, SDF, NDF, and each one reloads the local tables, so the SDF pass reads
        /// the database after the UDF deletions.
        /// </summary>
        public void PreSaveCallback(object dto)
        {
            ScreensDto dataFieldScreens = null;
            Type type = dto?.GetType();

            // The type test is an exact match, so a class derived from ScreensDto is ignored just
            // like null or an unrelated object.
            if (dto == null || type != typeof(ScreensDto))
            {
                return;
            }
            dataFieldScreens = (ScreensDto) dto;

            MarkUdfs(dataFieldScreens.Udfs);
            MarkSdfs(dataFieldScreens.Sdfs);
            MarkNdfs(dataFieldScreens.Ndfs);
        }

        /// <summary>
        /// Deletes each record immediately and in list order; a null list throws when enumerated.
        /// </summary>
        public void MarkDeletedByType(List<IDbModelsBase> recordToDelete)
        {
            foreach (IDbModelsBase item in recordToDelete)
            {
                DatabaseService.Delete(item);
            }
        }

        public void PostSaveCallback(object dto)
        {
        }

        #region Standard screen fields

        /// <summary>
        /// A new StandardScreensDefiner is built for each call, so no definitions are cached by
        /// this service.
        /// </summary>
        public async Task<Dictionary<string, List<IScreenField>>>  GetStandardScreenFieldsAsync(ScreenType screenFieldsType)
        {
            return await new StandardScreensDefiner(screenFieldsType).GetFieldsAsync();
        }
        #endregion
        #region Private network screen fields
        /// <summary>
        /// Failures are logged and rethrown with throw;, which keeps the original stack trace.
        /// ConfigureAwait(false) lets the continuation run off the caller's context.
        /// </summary>
        public async Task<Dictionary<string, List<IScreenField>>> GetPrivateNetworkScreenFieldsAsync()
        {
            try
            {
                Logger.Debug("About to get private network fields");
                return
                    await
                        new PrivateNetworksScreensDefiner().GetFieldsAsync()
                            .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Same flow as the parameterless overload, except that the definer is asked only for the
        /// fields of the given network id.
        /// </summary>
        public async Task<Dictionary<string, List<IScreenField>>> GetPrivateNetworkScreenFieldsAsync(int networkId)
        {
            try
            {
                Logger.Debug("About to get private network fields by id");
                return
                    await
                        new PrivateNetworksScreensDefiner().GetFieldsByIdAsync(networkId)
                            .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Filters options on both field id and screen type, because the same field id can occur
        /// under different screen types; deleted rows are excluded. Only the Value strings are
        /// returned, in the order the query yields them, and the result is null when the query
        /// result is null.
        /// </summary>
        public async Task<List<string>> GetOptionListAsync(ScreenType screenType, int screenFieldId)
        {
            var fetchedData =
                await
                    DatabaseService.GetManyAsync<ScreenFieldOptions>(
                        CriteriaBuilder.New()
                            .Add("ScreenFieldId", screenFieldId)
                            .Add("ScreenType", (int)screenType),
                        DatabaseQueryFlags.NotDeleted);

            return fetchedData?.Select(a => a.Value).ToList();
        }

        /// <summary>
        /// Keys the result by IdOnServer. ToDictionary throws ArgumentException if two matching
        /// options share the same IdOnServer.
        /// </summary>
        public async Task<Dictionary<int, string>> GetFieldOptionListAsync(ScreenType screenType, int screenFieldId)
        {
            var fetchedData =
                await
                    DatabaseService.GetManyAsync<ScreenFieldOptions>(
                        CriteriaBuilder.New()
                            .Add("ScreenFieldId", screenFieldId)
                                  .Add("ScreenType", (int)screenType),
                        DatabaseQueryFlags.NotDeleted);

            return fetchedData?.ToDictionary(a=>a.IdOnServer, b=>b.Value);
        }

        #region

        /// <summary>
        /// Loads every local standard category and field (of all screen types) first, then stamps
        /// Udf on the incoming categories, fields and options, then reconciles. A null Udfs passes
        /// a null list on, which takes the branch that deletes every local UDF category and field.
        /// </summary>
        private void MarkUdfs(ListOfCategories Udfs)
        {
            // This is a snapshot taken before any deletion in this pass; it is narrowed to the UDF
            // type later inside DeleteOnlineDeleteStandardRecordsLocally.
            var allOfflineStandardCategoriesRecords = Mvx.Resolve<Alnetor.Core.Services.Database.IDatabaseService>().GetAll(new StandardScreenCategory().GetType());
            var allOfflineStandardScreenDataField = Mvx.Resolve<Alnetor.Core.Services.Database.IDatabaseService>().GetAll(new StandardScreenDataField().GetType());
            if (Udfs != null)
            {
                foreach (var screenCategory in Udfs.CategoryList)
                {
                    screenCategory.ScreenFieldTypeEnum = ScreenType.Udf;
                    // The name comparison is exact and case-sensitive. AsyncHelper.RunSync blocks
                    // this thread until the lookup finishes, and the incoming IdOnServer is
                    // replaced only when the lookup returns a value.
                    if (screenCategory.Name == "Uncategorized UDFs")
                    {
                        // This is to cater for a condition where the cateogory record will be present offline
                        // but it will not have an idOnServer so the id cannot be determined (record will not be
                        // deleted when the server say it does not exsit)
                        int? data = AsyncHelper.RunSync(async () => await new StandardScreensDefiner(ScreenType.Udf).GetCategoryIdByNameAsync(screenCategory.Name));
                        if (data != null)
                            screenCategory.IdOnServer = data.Value;
                    }
                    foreach (var screenField in screenCategory.Udfs)
                    {
                        screenField.ScreenFieldTypeEnum = ScreenType.Udf;
                        MarkScreenFieldOptions(screenField.OptionList, ScreenType.Udf);
                    }
                }
            }

            // Runs even when Udfs is null, so the local UDF records are always reconciled against
            // the download.
            this.DeleteOnlineDeleteStandardRecordsLocally(ScreenType.Udf, Udfs?.CategoryList,
                allOfflineStandardCategoriesRecords, allOfflineStandardScreenDataField);
        }

        /// <summary>
        /// Follows the same steps as MarkUdfs for the Sdf type. In addition, it skips the stamping
        /// when the category list is null and skips a category whose Sdfs list is null.
        /// </summary>
        private void MarkSdfs(ListOfCategories Sdfs)
        {
            var allOfflineStandardCategoriesRecords = Mvx.Resolve<Alnetor.Core.Services.Database.IDatabaseService>().GetAll(new StandardScreenCategory().GetType());
            var allOfflineStandardScreenDataField = Mvx.Resolve<Alnetor.Core.Services.Database.IDatabaseService>().GetAll(new StandardScreenDataField().GetType());
            if (Sdfs?.CategoryList != null)
            {
                foreach (var screenCategory in Sdfs.CategoryList)
                {
                    screenCategory.ScreenFieldTypeEnum = ScreenType.Sdf;
                    if (screenCategory.Name == "Uncategorized SDFs")
                    {
                        // This is to cater for a condition where the cateogory record will be present offline
                        // but it will not have an idOnServer so the id cannot be determined (record will not be
                        // deleted when the server say it does not exsit)
                        int? data = AsyncHelper.RunSync(async () => await new StandardScreensDefiner(ScreenType.Sdf).GetCategoryIdByNameAsync(screenCategory.Name));
                        if (data != null)
                            screenCategory.IdOnServer = data.Value;
                    }

                    // A category without an Sdfs list keeps its type stamp but has no fields to
                    // mark.
                    if (screenCategory.Sdfs != null)
                    {
                        foreach (var screenField in screenCategory.Sdfs)
                        {
                            screenField.ScreenFieldTypeEnum = ScreenType.Sdf;
                            MarkScreenFieldOptions(screenField.OptionList, ScreenType.Sdf);
                        }
                    }

                }
            }

            this.DeleteOnlineDeleteStandardRecordsLocally(ScreenType.Sdf, Sdfs?.CategoryList,
                allOfflineStandardCategoriesRecords, allOfflineStandardScreenDataField);
        }

        /// <summary>
        /// A null list is a no-op and null entries are skipped, so options arriving without data do
        /// not stop the pass.
        /// </summary>
        private void MarkScreenFieldOptions(List<ScreenFieldOptions> screenFieldOptions, ScreenType screenType)
        {
            if (screenFieldOptions == null)
            {
                return;
            }

            foreach (var screenFieldOption in screenFieldOptions)
            {
                if (screenFieldOption != null)
                {
                    screenFieldOption.ScreenTypeEnum = screenType;
                }
            }
        }

        /// <summary>
        /// Loads all local networks, network categories and network fields, then stamps Ndf on the
        /// incoming fields and options. For each local network, it finds the online network with
        /// the same IdOnServer and collects that network's local categories and fields by
        /// PrivateNetworkId. It then reconciles them against the online categories. Networks
        /// present only on the server are not visited here.
        /// </summary>
        private void MarkNdfs(ListOfPrivateNetworks Ndfs)
        {
            var allOfflineNdfPrivateNetworkRecords =
                Mvx.Resolve<Alnetor.Core.Services.Database.IDatabaseService>()
                    .GetAll(new PrivateNetwork().GetType());
            var allOfflinePrivateNetworkCategoryRecords =
                Mvx.Resolve<Alnetor.Core.Services.Database.IDatabaseService>()
                    .GetAll(new PrivateNetworkCategory().GetType());
            var allOfflinePrivateNetworkScreenField =
                Mvx.Resolve<Alnetor.Core.Services.Database.IDatabaseService>()
                    .GetAll(new PrivateNetworkScreenField().GetType());

            // These two lists are reused for every local network. They are cleared at the start of
            // each iteration, which is possible because the reconcile call consumes them before
            // the next pass.
            var onlinePrivateNetworkCategories = new List<PrivateNetworkCategory>();
            var onlinePrivateNetworkScreenFields = new List<PrivateNetworkScreenField>();
            if (Ndfs != null)
            {
                foreach (var privateNetwork in Ndfs.PrivateNetworksList)
                {
                    foreach (var screenCategory in privateNetwork.Categories)
                    {

                        if (screenCategory.Name == "Uncategorized NDFs")
                        {
                            // This is to cater for a condition where the cateogory record will be present offline
                            // but it will not have an idOnServer so the id cannot be determined (record will not be
                            // deleted when the server say it does not exsit)
                            int? data = AsyncHelper.RunSync(async () =>
                                await new PrivateNetworksScreensDefiner().GetCategoryIdByNameAsync(screenCategory.Name));
                            if (data != null)
                                screenCategory.IdOnServer = data.Value;
                        }

                        foreach (var screenField in screenCategory.Ndfs)
                        {
                            screenField.ScreenFieldTypeEnum = ScreenType.Ndf;
                            MarkScreenFieldOptions(screenField.OptionList, ScreenType.Ndf);
                        }
                    }
                }

                // The loop is driven by the local networks, so the reconciliation is scoped to one
                // network at a time.
                foreach (var localPrivateNetwork in allOfflineNdfPrivateNetworkRecords)
                {
                    onlinePrivateNetworkCategories.Clear();
                    onlinePrivateNetworkScreenFields.Clear();
                    bool pnFoundOnline = false;
                    PrivateNetwork onlinePrivateNetwork = null;
                    // Linear search; the first online network with a matching IdOnServer is used.
                    foreach (PrivateNetwork privateNetwork in Ndfs.PrivateNetworksList)
                    {
                        if (localPrivateNetwork.IdOnServer == privateNetwork.IdOnServer)
                        {
                            pnFoundOnline = true;
                            onlinePrivateNetwork = privateNetwork;
                            break;
                        }
                    }

                    // Local categories belong to a network when their PrivateNetworkId equals that
                    // network's IdOnServer; fields are matched the same way below.
                    foreach (var pnAss in allOfflinePrivateNetworkCategoryRecords)
                    {
                        if (((PrivateNetworkCategory) pnAss).PrivateNetworkId == localPrivateNetwork.IdOnServer)
                        {
                            onlinePrivateNetworkCategories.Add((PrivateNetworkCategory) pnAss);
                        }
                    }

                    foreach (var pnAssSdf in allOfflinePrivateNetworkScreenField)
                    {
                        if (((PrivateNetworkScreenField) pnAssSdf).PrivateNetworkId == localPrivateNetwork.IdOnServer)
                        {
                            onlinePrivateNetworkScreenFields.Add((PrivateNetworkScreenField) pnAssSdf);
                        }
                    }

                    // A null category list from a vanished network sends this call down the
                    // delete-everything branch for this network's records.
                    this.DeleteOnlineDeleteNetworkRecordsLocally(
                        ScreenType.Ndf,
                        onlinePrivateNetwork?.Categories,
                        onlinePrivateNetworkCategories,
                        onlinePrivateNetworkScreenFields, pnFoundOnline);
                }
            }
            else
            {
                // Without any network data, every local network category and every NDF-typed
                // network field is handed to the delete-everything branch.
                this.DeleteOnlineDeleteNetworkRecordsLocally(ScreenType.Ndf, null,
                    allOfflinePrivateNetworkCategoryRecords, allOfflinePrivateNetworkScreenField, true);
            }
        }

        /// <summary>
        /// Works in two modes. With a null online list, it deletes every local field and category
        /// of screenType. Otherwise, for each local category of that type, it deletes the
        /// category's local fields that are missing from the online category with the same Name,
        /// and deletes the category itself if its IdOnServer is absent online. Local fields are
        /// linked to a category through CategoryId equal to the category's IdOnServer.
        /// </summary>
        public void DeleteOnlineDeleteStandardRecordsLocally(ScreenType screenType,
            List<StandardScreenCategory> dtoListOfStandardCategories,
            IEnumerable<object> allOfflineStandardCategoryRecords, IEnumerable<object> allOfflineStandardScreenDataField)
        {
            // The delete-all branch runs outside the try block below.
            if (dtoListOfStandardCategories == null)
            {
                foreach (StandardScreenDataField localStandardScreenDataField in allOfflineStandardScreenDataField)
                {
                    if (localStandardScreenDataField.ScreenFieldTypeEnum == screenType)
                    {
                        DatabaseService.Delete(localStandardScreenDataField);
                    }
                }
                foreach (StandardScreenCategory localScreenCategory in allOfflineStandardCategoryRecords)
                {
                        if (localScreenCategory.ScreenFieldTypeEnum == screenType)
                        {
                            DatabaseService.Delete(localScreenCategory);
                        }
                }

                return;
            }

            // Exceptions are logged and not rethrown, so deletions made before a failure remain
            // and the caller goes on to the next marking pass.
            try
            {
                var allOfflineStandardCategoryRecordsList = new List<StandardScreenCategory>();
                foreach (StandardScreenCategory StandardScreenCategory in allOfflineStandardCategoryRecords)
                {
                    if (StandardScreenCategory.ScreenFieldTypeEnum == screenType)
                    {
                        allOfflineStandardCategoryRecordsList.Add(StandardScreenCategory);
                    }
                }

                // Example: local category IdOnServer 5 named "Loans" has local fields 11 and 12.
                // The online category 5 "Loans" lists only field 11, so field 12 is deleted and
                // the category is kept.
                foreach (StandardScreenCategory localScreenCategory in allOfflineStandardCategoryRecordsList)
                {

                    bool categoryFoundOnline = false;
                    foreach (StandardScreenCategory standardCat in dtoListOfStandardCategories)
                    {
                        if (localScreenCategory.IdOnServer == standardCat.IdOnServer)
                        {
                            categoryFoundOnline = true;
                            break;
                        }
                    }

                    //get all sdf records available locally and see if any of the belong to this category and they have been deleted online
                    //------------
                    var allLocalOfflineScreenFieldRecordsForCategory = new List<StandardScreenDataField>();
                    foreach (StandardScreenDataField screenField in allOfflineStandardScreenDataField)
                    {
                        if (screenField.ScreenFieldTypeEnum == screenType &&
                            screenField.CategoryId == localScreenCategory.IdOnServer)
                        {
                            allLocalOfflineScreenFieldRecordsForCategory.Add(screenField);
                        }
                    }

                    // The online category is looked up by Name, whereas category presence was
                    // decided by IdOnServer. If the server renames category 5, the category
                    // survives but cat is null, so every local field under it is deleted.
                    foreach (StandardScreenDataField sdfOffline in allLocalOfflineScreenFieldRecordsForCategory)
                    {
                        //get the category from the online list
                        var cat =
                            dtoListOfStandardCategories.FirstOrDefault(
                                a => a.Name == localScreenCategory.Name);

                        bool sdfFoundOnline = false;
                        if (cat == null)
                        {
                            sdfFoundOnline = false;
                        }
                        else
                        {
                            // Udf reads the online Udfs list; any other screen type reads Sdfs.
                            var rawSdfOnlineOrNullList = screenType == ScreenType.Udf ? cat.Udfs : cat.Sdfs;
                            foreach (StandardScreenDataField screenField in rawSdfOnlineOrNullList)

                            {
                                if (screenField.IdOnServer == sdfOffline.IdOnServer)
                                {
                                    sdfFoundOnline = true;
                                    break;
                                }
                            }
                        }

                        if (!sdfFoundOnline)
                        {
                            DatabaseService.Delete(sdfOffline);
                        }
                    }
                    //-------------

                    // if the category is not found online, delete it
                    if (!categoryFoundOnline)
                    {
                        DatabaseService.Delete(localScreenCategory);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Mirrors the standard reconciliation for private-network records, reading online fields
        /// from each category's Ndfs. The categories passed in are not filtered by screen type
        /// here; callers scope them to one network or pass them all.
        /// </summary>
        public void DeleteOnlineDeleteNetworkRecordsLocally(ScreenType screenType,
            List<PrivateNetworkCategory> dtoListOfPrivateCategories,
            IEnumerable<object> allOfflinePrivateCategoryRecords, IEnumerable<object> allOfflineNetworkScreenDataField,
            bool pnFoundOnline)
        {
            if (dtoListOfPrivateCategories == null)
            {
                foreach (PrivateNetworkScreenField localScreenField in allOfflineNetworkScreenDataField)
                {
                    if (localScreenField.ScreenFieldTypeEnum == screenType)
                    {
                        DatabaseService.Delete(localScreenField);
                    }
                }

                // Every category passed in is deleted, while fields are deleted only when their
                // type equals screenType.
                foreach (PrivateNetworkCategory localScreenCategory in allOfflinePrivateCategoryRecords)
                {
                    DatabaseService.Delete(localScreenCategory);
                }

                return;
            }

            try
            {
                //for each category
                foreach (PrivateNetworkCategory localScreenCategory in allOfflinePrivateCategoryRecords)
                {
                    bool categoryFoundOnline = false;
                    foreach (var privateCat in dtoListOfPrivateCategories)
                    {
                        if (localScreenCategory.IdOnServer == privateCat.IdOnServer)
                        {
                            categoryFoundOnline = true;
                            break;
                        }
                    }

                    //get all sdf records available locally and see if any of the belong to this category and they have been deleted online
                    //------------
                    var allLocalOfflineScreenFieldRecordsForCategory = new List<PrivateNetworkScreenField>();
                    foreach (PrivateNetworkScreenField screenField in allOfflineNetworkScreenDataField)
                    {
                        if (screenField.ScreenFieldTypeEnum == screenType &&
                            screenField.CategoryId == localScreenCategory.IdOnServer)
                        {
                            allLocalOfflineScreenFieldRecordsForCategory.Add(screenField);
                        }
                    }

                    foreach (PrivateNetworkScreenField ndfOffline in allLocalOfflineScreenFieldRecordsForCategory)
                    {
                        //get the category from the online list
                        var cat =
                            dtoListOfPrivateCategories.FirstOrDefault(
                                a => a.Name == localScreenCategory.Name);

                        bool sdfFoundOnline = false;
                        if (cat == null)
                        {
                            sdfFoundOnline = false;
                        }
                        else
                        {
                            // The online category was matched by Name, so a network category
                            // renamed on the server loses all of its local fields even when its
                            // IdOnServer is unchanged.
                            foreach (PrivateNetworkScreenField screenField in cat.Ndfs)
                            {
                                if (screenField.IdOnServer == ndfOffline.IdOnServer)
                                {
                                    sdfFoundOnline = true;
                                    break;
                                }
                            }
                        }

                        if (!sdfFoundOnline)
                        {
                            DatabaseService.Delete(ndfOffline);
                        }
                    }
                    //-------------

                    // if the category is not found online, delete it
                    if (!categoryFoundOnline)
                    {
                        DatabaseService.Delete(localScreenCategory);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// The as cast yields null for a model that is not a DbModelsBase, and that null is what
        /// reaches SaveAsync.
        /// </summary>
        public async Task CommitDownLoadRecord(IDbModelsBase model)
        {
            await DatabaseService.SaveAsync(model as DbModelsBase);
        }
    }
}
