/*
 * Fetches the app dictionary bundle from the API, turns each of its lists into a row that holds a
 * type name and that list serialized to JSON, and replaces the stored rows with the new ones.
 * Callers run Download, then ConvertResult on its result, then SaveDownloadResult on the converted
 * list. Each step logs a failure and then throws DownloadServiceException. The HTTP call and
 * status checks come from the base DownloadHandler, and this class adds the result-code check and
 * the database write.
 */
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.Logging;
using RENNOTIA.Mobile.HttpLib.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Synchronization.Download
{
    public class AppDictionaryDownloadHandler : DownloadHandler<AppDictionariesDto>, IDownloadHandler<AppDictionariesDto, List<AppDictionary>>
    {
        /// <summary>
        /// The new modifier hides the base field, so code inside DownloadHandler logs through the
        /// base Logger while the methods here log through this one.
        /// </summary>
        public new ILoggingService Logger = Ioc.Resolve<ILoggingService>();
        /// <summary>
        /// Hides the base property in the same way: the base Download deserializes with its own
        /// converter, while Create serializes with this one.
        /// </summary>
        public new IJsonConverter JsonConverter { get; set; } = Ioc.Resolve<IJsonConverter>();
        public ICoreJsonService CoreJsonService { get; set; } = Ioc.Resolve<ICoreJsonService>();
        public IDatabaseService DatabaseService { get; set; } = Ioc.Resolve<IDatabaseService>();

        /// <summary>
        /// The base class appends the query string to this path; this handler passes none, so
        /// requests go to the path unchanged.
        /// </summary>
        public override string EndPoint => @"LegacyAppDictionaries/getDictionaries/v2";

        public async Task<AppDictionariesDto> Download()
        {
            // Passing null makes the URL interpolation add nothing after EndPoint.
            var response = await Download(null).ConfigureAwait(false);
            // Any result code other than 100 is treated as a failed fetch, so the stored lists stay.
            if (response.Result != 100) throw new DownloadServiceException(DownloadServiceException.ExceptionType.Download, "App dictionaries fetch failed");
            return response;
        }

        public async Task<List<AppDictionary>> ConvertResult(AppDictionariesDto downloadDto)
        {
            try
            {
                // Builds ten rows in a fixed order, one per DTO list, with DictionaryType as the
                // key that identifies each list; a null downloadDto makes these property reads
                // fail, and that failure lands in the catch below.
                return new List<AppDictionary>
                    {
                        Create("Gender", downloadDto.Genders),
                        Create("Roles", downloadDto.Roles),
                        Create("RepaymentStatus", downloadDto.RepaymentStatuses),
                        Create("LanguageSetting", downloadDto.LanguageSettings),
                        Create("GroupStatus", downloadDto.GroupStatuses),
                        Create("MemberOfficialStatus", downloadDto.MemberOfficialStatuses),
                        Create("TrainerJobTitle", downloadDto.TrainerJobTitles),
                        Create("SystemStatus", downloadDto.SystemStatuses),
                        Create("TrainerType", downloadDto.TrainerTypes),
                        Create("Translation", downloadDto.Translations),
                    };
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw new DownloadServiceException(
                    DownloadServiceException.ExceptionType.AppDictionariesConvert,
                    "problem converting AppDictionariesDto to List<AppDictionary>");
            }
        }

        /// <summary>
        /// The value is taken as object so that every list type goes through the same serializer;
        /// for example, Create("Gender", genders) gives a row with DictionaryType "Gender" and the
        /// genders list as JSON.
        /// </summary>
        private AppDictionary Create(string type, object val)
        {
            return new AppDictionary
                       {
                           DictionaryType = type,
                           SerializedValue = JsonConverter.Serialize(val),
                       };
        }

        public async Task SaveDownloadResult(List<AppDictionary> results)
        {
            // The delete and all inserts run in the same transaction callback, so the table is
            // cleared and refilled together.
            await DatabaseService.RunInTransactionAsync(async () =>
            {
                try
                {
                    // The table name comes from a throwaway instance; every existing row is
                    // removed, so an empty results list leaves the table empty.
                    await DatabaseService.RunQueryAsync($@"Delete from {new AppDictionary().TableName}");
                    foreach (var appDictionary in results)
                    {
                        await DatabaseService.SaveAsync(appDictionary);
                    }
                }
                catch (Exception e)
                {
                    // The original exception is kept as the inner exception of the one thrown out
                    // of the transaction callback.
                    Logger.Error(e, true);
                    throw new DownloadServiceException(
                        DownloadServiceException.ExceptionType.AppDictionariesSave,
                        "Exception when saving List<AppDictionary> to database",
                        e);
                }
            }).ConfigureAwait(false);
        }
    }
}
