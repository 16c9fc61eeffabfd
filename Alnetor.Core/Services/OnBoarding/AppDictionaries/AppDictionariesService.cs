/*
 * Stores and serves lookup lists that arrive from a download sync, one database row per list.
 * SaveDownloadedAsync hands the downloaded DTO to SaveAsync, which deletes every stored row and
 * then calls InsertAsync inside one RunInTransactionAsync call. InsertAsync reflects over the
 * DTO's generic properties and serializes each non-null list into a row keyed by its element
 * type's name. GetDictionaryAsync reverses this: it finds the row by that same name, rebuilds a
 * JSON object around the stored value and deserializes it back into a typed list. Listener
 * registration tracks subscribers and reports a download-mode sync state to each new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.Services.Syncing.DownSync;

namespace Alnetor.Core.Services.OnBoarding.AppDictionaries
{
    internal class AppDictionariesService : ServicesBase, IAppDictionariesService, IDownSyncProvider
    {
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        private async Task InsertAsync(AppDictionariesDto appDictionaries)
        {
            try
            {
                Logger.Debug("Insert async called");
                // Only properties whose type has generic arguments, such as List<T>, are picked,
                // so GetTypeNameFromList always receives a generic property from here.
                var propertyInfos =
                    appDictionaries.GetType().GetProperties().Where(a => a.PropertyType.GenericTypeArguments.Any())
                        .ToList();
                foreach (var prop in propertyInfos)
                {
                    var val = prop.GetValue(appDictionaries);
                    // A null list gets no row, so a later GetDictionaryAsync for that element type
                    // finds nothing and returns null.
                    if (val == null) continue;
                    var dictionary = new Alnetor.Core.Database.Models.OnBoarding.AppDictionary();

                    Logger.Debug("About to show serialized value for " + val.ToString());
                    var serVal = JsonConverter.Serialize(val);
                    // The row key is the element type's name: a List<Country> property would be
                    // stored under "Country", the same string GetDictionaryAsync queries with
                    // typeof(TDictType).Name.
                    var typeName = GetTypeNameFromList(prop);
                    Logger.Debug("We got past the problem");
                    dictionary.DictionaryType = typeName;
                    dictionary.SerializedValue = serVal;
                    await DatabaseService.SaveAsync(dictionary);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }
        }

        private string GetTypeNameFromList(PropertyInfo listProperty)
        {
            try
            {
                object someObject = null;
                if (listProperty.PropertyType.GenericTypeArguments.Length > 0)
                {
                    // Creating an instance requires the element type to have a public
                    // parameterless constructor, or this throws and the error is logged and
                    // rethrown.
                    someObject = Activator.CreateInstance(listProperty.PropertyType.GenericTypeArguments[0]);
                }
                else
                {
                    someObject = listProperty.PropertyType;
                }

                var typeName = someObject.GetType().Name;
                Ioc.Resolve<ILoggingService>().Debug("Dictionary type from list is " + typeName);
                return typeName;

            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }
        }

        private async Task SaveAsync(AppDictionariesDto appDictionaries)
        {
            await DatabaseService.RunInTransactionAsync(async () =>
            {
                try
                {
                    //clear table
                    var allInstances = await DatabaseService.GetAllAsync<Alnetor.Core.Database.Models.OnBoarding.AppDictionary>();
                    // The delete runs whenever GetAllAsync returns a list, even an empty one, so
                    // the table is emptied before each download is inserted.
                    if (allInstances != null)
                    {
                        // A throwaway model instance is created only to read its TableName for the
                        // raw delete query.
                        var singleInstance = new Alnetor.Core.Database.Models.OnBoarding.AppDictionary();
                        await DatabaseService.RunQueryAsync($"Delete from {singleInstance.TableName}");
                    }

                    // Insertion runs in the same transactional callback as the delete.
                    await InsertAsync(appDictionaries);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    throw;
                }
            });
        }

        public virtual async Task<bool> GetDictionariesAvailabilityAsync()
        {
            var record = await DatabaseService.GetAllAsync<Alnetor.Core.Database.Models.OnBoarding.AppDictionary>();
            return record.Any();
        }

        #region Syncing
        public void SubscribeToSyncingState(ISyncStateListener listener)
        {
            // Listeners are told apart by a hash of their concrete type's full name, so at most
            // one listener per type is kept and a second instance of the same type is ignored.
            var listenerId = listener.GetType().FullName.GetHashCode();
            if (SyncingListeners.Any(l => l.GetType().FullName.GetHashCode() == listenerId))
            {
                return;
            }

            SyncingListeners.Add(listener);
            // A new listener immediately gets the current state: Syncing while CurrentlySyncing is
            // true, otherwise Success, always in download mode.
            listener.SyncStateInformation = new SyncStateInformation()
            {
                SyncState = CurrentlySyncing ? SynchronizationStates.Syncing : SynchronizationStates.Success,
                SynchronizationMode = SynchronizationMode.Download
            };
        }

        public void UnSubscribeToSyncingState(ISyncStateListener listener)
        {
            if (!SyncingListeners.Contains(listener))
            {
                return;
            }

            SyncingListeners.Remove(listener);
        }

        private List<ISyncStateListener> _syncingListeners;

        private List<ISyncStateListener> SyncingListeners
        {
            get
            {
                // The list is created lazily on first access, so callers never see null.
                _syncingListeners = _syncingListeners ?? new List<ISyncStateListener>();
                return _syncingListeners;
            }
        }

        private bool CurrentlySyncing { get; set; }

        public bool AutoDownloadAttempted { get; set; }

        #endregion
        #region Getters
        public async Task<List<TDictType>> GetDictionaryAsync<TDictType>() where TDictType : class, IAppDictionaryBase, new()
        {

            var serDict =
                await DatabaseService.GetSingleAsync<Alnetor.Core.Database.Models.OnBoarding.AppDictionary>(CriteriaBuilder.New().Add("DictionaryType", typeof(TDictType).Name));
            // No stored row for this element type means the dictionary was never downloaded, and
            // the caller gets null rather than an empty list.
            if (serDict == null) return null;
            // Finds the DTO property whose list element type is TDictType; its JsonProperty name
            // is needed to rebuild a JSON document the DTO deserializer can map.
            var prop = typeof(AppDictionariesDto).GetProperties()
                        .FirstOrDefault(a => a.PropertyType.GenericTypeArguments.Length > 0 && a.PropertyType.GenericTypeArguments[0] == typeof(TDictType));
            var att = prop.GetCustomAttribute<JsonPropertyAttribute>();
            if (att == null)
            {
                throw new Exception("Could not determine type of dictionary being requested.");
            }
            // For an attribute name "countries" and a stored value "[{...}]", this builds
            // "{countries : [{...}]}", so deserializing fills only that one property of a fresh
            // DTO.
            var modifiedJson = "{" + att.PropertyName + " : " + serDict.SerializedValue + "}";
            var deserializeObject = Ioc.Resolve<ICoreJsonService>().Deserialize<AppDictionariesDto>(modifiedJson);
            return GetTypedList<TDictType>(prop.GetValue(deserializeObject));
        }


        private List<TDictType> GetTypedList<TDictType>(object obj)
        {
            // A null property value produces an empty list rather than null.
            var list = ((IEnumerable)obj);

            List<TDictType> rcList = new List<TDictType>();
            if (list != null)
            {
                // Copies to a list only when the value does not already implement IList<object>,
                // then casts each element to TDictType, which throws on any element of another
                // type.
                IEnumerable<object> enumerable = list as IList<object> ?? list.Cast<object>().ToList();
                for (int i = 0; i < enumerable.Count(); i++)
                {
                    rcList.Add((TDictType)enumerable.ElementAt(i));
                }
            }

            return rcList;
        }

        #endregion

        public string DownloadApiEndPoint => "LegacyAppDictionaries/getDictionaries/v2";
        /// <summary>
        /// The result depends only on whether the download result is null.
        /// </summary>
        public bool DownloadSucceeded(IDtoBase downloadResult)
        {
            return (AppDictionariesDto)downloadResult != null;
        }

        /// <summary>
        /// Offset and row count are both zero; the whole set of dictionaries comes in one DTO.
        /// </summary>
        public int DownloadRecordsOffSet => 0;
        public int DownloadRowsCount => 0;
        public Type DtoType => typeof(AppDictionariesDto);
        /// <summary>
        /// True here pairs with SaveDownloadedAsync, which clears and rewrites the table itself.
        /// </summary>
        public bool SavesSelf => true;

        public async Task SaveDownloadedAsync(IDtoBase downloadResult)
        {
            // The as-cast yields null for a result of any other DTO type, which is then passed on
            // to SaveAsync.
            await SaveAsync(downloadResult as AppDictionariesDto);
        }

        public List<int> GetReceivedIds(IDtoBase downloadResult)
        {
            // No record IDs are reported, since dictionaries are keyed by type name rather than by
            // ID.
            return new List<int>();
        }

        public Type ModelType => typeof(Alnetor.Core.Database.Models.OnBoarding.AppDictionary);
        public List<IDbModelsBase> newVersions { get; set; }

        public void PreSaveCallback(object parent)
        {
        }

        public void PostSaveCallback(object dto)
        {
        }

        public async Task CommitDownLoadRecord(IDbModelsBase model)
        {
            // The model is cast to DbModelsBase before saving; a model of another type arrives as
            // null.
            await DatabaseService.SaveAsync(model as DbModelsBase);
        }
    }
}
