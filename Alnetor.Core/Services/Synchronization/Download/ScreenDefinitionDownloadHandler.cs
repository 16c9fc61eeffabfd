/*
 * Fetches screen definitions from the server, flattens the nested response into flat lists of
 * database rows, and replaces the rows stored locally for the current user and project. The calls
 * run in order: Download fetches a ScreensDto, ConvertResult turns it into a
 * ScreenDefinitionHolder, and SaveDownloadResult persists that holder. ConvertResult links each
 * child to its parent through the parent's IdOnServer, tags rows with a screen type and marks them
 * as synced. SaveDownloadResult first deletes the existing rows for the session's LocalUserId and
 * ProjectId, then saves each list, parents before children.
 */
using System;
using System.Threading.Tasks;
using Alnetor.Core.DataTransferObjects.DataFieldScreens;
using Alnetor.Core.Database;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen;
using Alnetor.Core.Enums.Screens;


namespace Alnetor.Core.Services.Synchronization.Download
{
    public class ScreenDefinitionDownloadHandler:
        DownloadHandler<ScreensDto>,
        IDownloadHandler<ScreensDto, ScreenDefinitionHolder>
    {
        public override string EndPoint
        {
            get { return "LegacyScreens/getScreenDefinition/v2"; }
        }

        /// <summary>
        /// Resolved from the container when the handler is constructed; the setter lets callers
        /// swap in a different database service.
        /// </summary>
        public IDatabaseService DatabaseService { get; set; } = Ioc.Resolve<IDatabaseService>();
        /// <summary>
        /// A snapshot taken at construction and read by SetUserInfo; SaveDownloadResult resolves
        /// the session again rather than reading this field.
        /// </summary>
        public Session session = Ioc.Resolve<ISessionProvider>().UserSession;


        /// <summary>
        /// Stamps the owner keys that the WHERE clause in SaveDownloadResult filters on, so rows
        /// stamped here are found and deleted on the next refresh.
        /// </summary>
        private void SetUserInfo(DbModelsBase model)
        {
            model.LocalUserId = session.LocalUserId;
            model.ProjectId = session.ProjectId;
        }


        /// <summary>
        /// Returns an empty holder when downloadDto is null, and skips any section whose list is
        /// null. Rows are added to the holder before they are modified, which works because the
        /// model types are classes: the holder lists hold the same instances the loops then update.
        /// </summary>
        public async Task<ScreenDefinitionHolder> ConvertResult(ScreensDto downloadDto)
        {
            var retval = new ScreenDefinitionHolder();
            if (downloadDto != null)
            {
                if (downloadDto.Udfs != null)
                    if (downloadDto.Udfs.CategoryList != null)
                    {
                        // These are the same category objects the loop below updates, so the
                        // holder sees each ScreenType, IsSynced and owner change.
                        retval.StandardFieldCategories.AddRange(downloadDto.Udfs.CategoryList);
                        foreach (var category in downloadDto.Udfs.CategoryList)
                        {
                            // Categories from both the Udf and Sdf sections go into
                            // StandardFieldCategories, and ScreenType is the only thing that tells
                            // them apart once they are saved.
                            category.ScreenType = (int) ScreenType.Udf;
                            category.IsSynced = true;
                            SetUserInfo(category);
                            if (category.Udfs != null)
                            {
                                retval.StandardFields.AddRange(category.Udfs);
                                foreach (var field in category.Udfs)
                                {
                                    // Children point to their parent by server id, so a parent
                                    // without IdOnServer leaves its children unlinked. For
                                    // example, if category 12 has fields 40 and 41, both fields
                                    // get CategoryId 12, and each of their options gets
                                    // ScreenFieldId 40 or 41.
                                    field.CategoryId = category.IdOnServer;
                                    field.ScreenType = (int) ScreenType.Udf;
                                    SetUserInfo(field);
                                    field.IsSynced = true;

                                    if (field.OptionList != null)
                                    {
                                        retval.Options.AddRange(field.OptionList);
                                        foreach (var option in field.OptionList)
                                        {
                                            // Options from every section share one list and one
                                            // table, so ScreenTypeEnum records which kind of field
                                            // each option belongs to.
                                            option.ScreenFieldId = field.IdOnServer;
                                            option.ScreenTypeEnum = ScreenType.Udf;
                                            SetUserInfo(option);
                                        }
                                    }
                                }
                            }
                        }
                    }

                // Same flattening as the Udf branch above, with Sdf lists and screen type.
                if (downloadDto.Sdfs != null)
                    if (downloadDto.Sdfs.CategoryList != null)
                    {
                        retval.StandardFieldCategories.AddRange(downloadDto.Sdfs.CategoryList);
                        foreach (var category in downloadDto.Sdfs.CategoryList)
                        {
                            category.ScreenType = (int) ScreenType.Sdf;
                            category.IsSynced = true;
                            if (category.Sdfs != null)
                            {
                                retval.StandardFields.AddRange(category.Sdfs);
                                foreach (var field in category.Sdfs)
                                {
                                    field.CategoryId = category.IdOnServer;
                                    field.ScreenType = (int) ScreenType.Sdf;
                                    field.IsSynced = true;
                                    if (field.OptionList != null)
                                    {
                                        retval.Options.AddRange(field.OptionList);
                                        foreach (var option in field.OptionList)
                                        {
                                            option.ScreenFieldId = field.IdOnServer;
                                            option.ScreenTypeEnum = ScreenType.Sdf;
                                            SetUserInfo(option);
                                        }
                                    }
                                }
                            }
                        }
                    }

                // Private networks nest one level deeper: network, then category, then field.
                if (downloadDto.Ndfs != null)
                    if (downloadDto.Ndfs.PrivateNetworksList != null)
                    {
                        retval.PrivateNetworks.AddRange(downloadDto.Ndfs.PrivateNetworksList);
                        foreach (var pn in downloadDto.Ndfs.PrivateNetworksList)
                        {
                            pn.IsSynced = true;
                            if (pn.Categories != null)
                            {
                                retval.PrivateNetworkCategories.AddRange(pn.Categories);
                                foreach (var category in pn.Categories)
                                {
                                    category.IsSynced = true;
                                    category.PrivateNetworkId = pn.IdOnServer;
                                    if (category.Ndfs != null)
                                    {
                                        retval.PrivateNetworkFields.AddRange(category.Ndfs);
                                        foreach (var field in category.Ndfs)
                                        {
                                            // Fields carry both their network id and their
                                            // category id, so they can be looked up by either
                                            // parent without going through the category.
                                            field.PrivateNetworkId = pn.IdOnServer;
                                            field.CategoryId = category.IdOnServer;
                                            field.ScreenType = (int) ScreenType.Ndf;
                                            field.IsSynced = true;
                                            if (field.OptionList != null)
                                            {
                                                retval.Options.AddRange(field.OptionList);
                                                foreach (var option in field.OptionList)
                                                {
                                                    option.ScreenFieldId = field.IdOnServer;
                                                    option.ScreenTypeEnum = ScreenType.Ndf;
                                                    SetUserInfo(option);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
            }

            return retval;
        }


        /// <summary>
        /// Always requests the English definitions; the query string is passed to the base Download
        /// together with this handler's EndPoint.
        /// </summary>
        public async Task<ScreensDto> Download()
        {
            return await Download("?lang=en");
        }


        /// <summary>
        /// The deletes run only when a session exists and its LocalUserId is not the empty Guid.
        /// Without them, the saves are written on top of whatever rows are already stored.
        /// </summary>
        public async Task SaveDownloadResult(ScreenDefinitionHolder results)
        {
            try
            {
                // Resolved here at save time, so the delete scope follows whichever user is
                // current now, not the snapshot in the session field.
                var session = Ioc.Resolve<ISessionProvider>().UserSession;
                string whereStatement = null;
                // default(Guid) is the all-zero Guid, which this check treats as meaning no
                // signed-in user.
                if (session != null && session.LocalUserId != default(Guid))
                {
                    // One filter string is shared by all six deletes, so each table is cleared for
                    // the same user and project.
                    whereStatement = $"WHERE LocalUserId = '{session.LocalUserId}' AND ProjectId = {session.ProjectId}";

                    // A throwaway instance is created only to read its TableName, which keeps the
                    // table names in line with the model classes.
                    await DatabaseService.RunQueryAsync($"DELETE FROM {new StandardScreenCategory().TableName} {whereStatement}");
                    await DatabaseService.RunQueryAsync($"DELETE FROM {new StandardScreenDataField().TableName} {whereStatement}");
                    await DatabaseService.RunQueryAsync($"DELETE FROM {new PrivateNetwork().TableName} {whereStatement}");
                    await DatabaseService.RunQueryAsync($"DELETE FROM {new PrivateNetworkCategory().TableName} {whereStatement}");
                    await DatabaseService.RunQueryAsync($"DELETE FROM {new PrivateNetworkScreenField().TableName} {whereStatement}");
                    await DatabaseService.RunQueryAsync($"DELETE FROM {new ScreenFieldOptions().TableName} {whereStatement}");
                }

                // Each row is saved with its own awaited call. Lists go in parent-before-child
                // order: categories, fields, networks, network categories, network fields, then
                // options.
                foreach (var result in results.StandardFieldCategories)
                    await DatabaseService.SaveAsync(result);

                foreach (var result in results.StandardFields)
                    await DatabaseService.SaveAsync(result);

                foreach (var result in results.PrivateNetworks)
                    await DatabaseService.SaveAsync(result);

                foreach (var result in results.PrivateNetworkCategories)
                    await DatabaseService.SaveAsync(result);

                foreach (var result in results.PrivateNetworkFields)
                    await DatabaseService.SaveAsync(result);

                foreach (var result in results.Options)
                    await DatabaseService.SaveAsync(result);
            }
            catch (Exception ex)
            {
                // The error is logged, then rethrown as a DownloadServiceException tagged
                // ScreenDefinitionSave, with the original exception kept as the inner exception.
                Logger.Error(ex);
                throw new DownloadServiceException(DownloadServiceException.ExceptionType.ScreenDefinitionSave,
                    "Exception when saving List<AppDictionary> to database", ex);
            }
        }
    }
}
