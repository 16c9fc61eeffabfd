/*
 * Downloads server records page by page and saves them to the local database, one pass per
 * registered provider. DownloadAllAsync builds each provider from its stored expression and hands
 * it to DoDownload. DoDownload uses reflection to call the generic DownloadAsync with the
 * provider's DTO and model types. DownloadAsync drives the paged HTTP calls and the saving, and
 * keeps one shared SyncStateInformation object up to date. That object's change event pushes the
 * object to every registered listener. GetDbModelsBaseList separately walks an object graph by
 * reflection and gathers the items found in its generic collection properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Platform;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.Helpers;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.Database;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.Syncing.DownSync;

namespace Alnetor.Core.Services.Syncing.DownSync
{
	internal class DowloadService : ServicesBase, IDownloadService
	{
		/// <summary>
		/// Maps an int key to an expression that builds a provider; each expression is compiled and
		/// invoked on every DownloadAllAsync run.
		/// </summary>
		Dictionary<int, Expression<Func<IDownSyncProvider>>> _downSyncProviders;

		private Dictionary<int, Expression<Func<IDownSyncProvider>>> DownSyncProviders
		{
			get
			{
				if (_downSyncProviders == null)
				{
					_downSyncProviders = new Dictionary<int, Expression<Func<IDownSyncProvider>>>();
				}
				return _downSyncProviders;
			}
		}

		/// <summary>
		/// Clears the changed-records list, then calls DownloadAsync with no provider and the
		/// current listener list.
		/// </summary>
		public async Task DownloadByEntityAsync<TDtoType, TModel>()
			where TDtoType : class, IDtoBase, new()
			where TModel : DbModelsBase, new()
		{

			AllRecordChangedOnServer = new List<IDbModelsBase>();

			await DownloadAsync<TDtoType, TModel>(null, SyncStateListeners);
		}

        public event EventHandler DownloadAllAsyncCompleted;
		/// <summary>
		/// Runs every provider in turn and raises DownloadAllAsyncCompleted from the finally block,
		/// even when there are no providers or a provider throws.
		/// </summary>
		public async Task DownloadAllAsync()
		{
		    try
		    {
		        if (DownSyncProviders != null)
		        {
		            if (DownSyncProviders.Count > 0)
		            {
		                AllRecordChangedOnServer = new List<IDbModelsBase>();

		                foreach (var item in DownSyncProviders)
		                {
		                    try
		                    {
		                        //download all states in order of position
		                        IDownSyncProvider state = item.Value.Compile()();

		                        // An expression that yields null means there is nothing to
		                        // download for that entry, so it is skipped.
		                        if (state == null)
		                        {
		                            continue;
		                        }

		                        await DoDownload(state);
		                    }
		                    catch (Exception e)
		                    {
		                        // A failing provider is logged and the loop moves on, so one bad
		                        // entity does not stop the others.
		                        Resolver.Resolve<ILoggingService>().Exception(e);
		                    }
		                }

		                Logger.Debug("Exiting download all");
		            }
		        }
		    }
		    finally
		    {
		        DownloadAllAsyncCompleted?.Invoke(this, EventArgs.Empty);
		    }
		}

		private async Task DoDownload(IDownSyncProvider downSyncProvider)
		{
		    try
		    {
		        // Looks up the public DownloadAsync by name and closes it over the provider's
		        // DtoType and ModelType. The object Invoke returns is the method's Task, which is
		        // awaited here.
		        await (Task) GetType()
		            .GetMethod("DownloadAsync")
		            .MakeGenericMethod(downSyncProvider.DtoType, downSyncProvider.ModelType)
		            .Invoke(this, new object[] {downSyncProvider, SyncStateListeners});
		    }
		    catch (Exception e)
		    {
		        Logger.Error(e, true);
		        // Logged here and rethrown so that DownloadAllAsync's per-provider catch also sees
		        // it.
		        throw e;
		    }
		}

		private List<IDbModelsBase> _allRecordChangedOnServer;
		public List<IDbModelsBase> AllRecordChangedOnServer
		{
			get
			{
				if (_allRecordChangedOnServer == null)
				{
					_allRecordChangedOnServer = new List<IDbModelsBase>();
				}
				return _allRecordChangedOnServer;
			}
			set
			{
				_allRecordChangedOnServer = value;
			}
		}

		/// <summary>
		/// Fetches the provider's endpoint in pages when DownloadRowsCount is positive, and with a
		/// single call otherwise. Failures are logged and recorded in SyncStateInformation rather
		/// than thrown.
		/// </summary>
		public async Task DownloadAsync<TDto, TModel>(IDownSyncProvider downSyncProvider, List<ISyncStateListener> syncStateListeners)
			where TDto : class, IDtoBase, new()
			where TModel : DbModelsBase, new()
		{
			var diagnosticsSessionId = System.Guid.NewGuid();

			var receivedIds = new List<int>();

			try
			{
				var changedOnServerItems = new List<IDbModelsBase>();

				Resolver.Resolve<ILoggingService>().Debug($"Now downloading {downSyncProvider.DtoType.Name}");

				SyncStateListeners = syncStateListeners;
				// The setter copies the mode and state into the existing instance, so the change
				// handler attached in the getter stays subscribed.
				SyncStateInformation = new SyncStateInformation
				{
					SyncState = SynchronizationStates.SyncingInProgress,
					SynchronizationMode = SynchronizationMode.Download
				};
				var hasRowCountToDownload = downSyncProvider.DownloadRowsCount > 0;

				var downloadedItemsOffSet = downSyncProvider.DownloadRecordsOffSet;

				var downloadRowsCount = downSyncProvider.DownloadRowsCount;

				bool commonRecordsDownloadSuccess;

				do
				{
					var apiArguments = "";
					
					if (hasRowCountToDownload)
					{
						// With offset 0 and row count 50, the requests are ?offSet=0&rowCount=50,
						// then 100, and so on, until the provider reports no success.
						apiArguments = $"?offSet={downloadedItemsOffSet}&rowCount={downloadRowsCount}";
						
					}else{
						// Without paging, no query arguments are sent and the loop runs once, so
						// this counter only feeds the log line below.
						downloadedItemsOffSet++;
					}
					
					Resolver.Resolve<ILoggingService>()
							.Debug($"Downloading next {downloadedItemsOffSet} item (s)");

					var serverResponse = await Resolver.Resolve<IApiService>()
						.CallAsync<TDto>(new HttpCallArgsBuilder(downSyncProvider.DownloadApiEndPoint, HttpCallType.GetByQueryString).SetQueryParams($"{apiArguments}"));

					if (serverResponse.RequestException != null)
					{
						SyncStateInformation.SyncState = SynchronizationStates.SyncingFailed;

						Resolver.Resolve<ILoggingService>()
							.Error(serverResponse.RequestException, true);

						// A request error ends the whole download at once; the finally block still
						// logs the finish.
						return;
					}

					//records that came from the server
					var dtoObject = serverResponse.GetObject(Resolver.Resolve<IJsonConverter>());

				  
					// The provider decides whether the response counts as a successful page, and
					// that decision also ends the paging loop.
					commonRecordsDownloadSuccess = downSyncProvider.DownloadSucceeded(dtoObject);

					if (commonRecordsDownloadSuccess)
					{

						//ids that was sent to the server as part of the request
						receivedIds.AddRange(downSyncProvider.GetReceivedIds(dtoObject).ToArray());

						var commonDtoObject = dtoObject as DtoBase;

						// Providers that do not save their own data get a pre-save and a post-save
						// hook around the shared sync service save, tagged with this run's
						// diagnostics id.
						if (downSyncProvider.SavesSelf == false)
						{
							downSyncProvider.PreSaveCallback(commonDtoObject);
							
							await Resolver.Resolve<ISyncService>()
							.SaveToDatabase(dtoObject, diagnosticsSessionId);

							downSyncProvider.PostSaveCallback(commonDtoObject);
						}
						else
						{
							await downSyncProvider.SaveDownloadedAsync(commonDtoObject);
						}
						commonDtoObject = null;
					}
					
					// Advances past the page just handled; in unpaged mode this adds zero, because
					// the row count there is not positive.
					downloadedItemsOffSet += downloadRowsCount;
					
				} while (hasRowCountToDownload && commonRecordsDownloadSuccess);
				
				// Reached whether the loop ended because the provider returned false or because
				// only one unpaged call was made.
				SyncStateInformation.SyncState = SynchronizationStates.SyncingSucceeded;



				diagnosticsSessionId = default(Guid);
				receivedIds = null;
			}
			catch (Exception e)
			{
				SyncStateInformation.SyncState =  SynchronizationStates.SyncingFailed;

				Resolver.Resolve<ILoggingService>().Error(e, true);
			}
			finally
			{
				Resolver.Resolve<ILoggingService>().Debug($"Finished download of {downSyncProvider.DtoType.Name}");
			}

		}

		/// <summary>
		/// Finds the local row of the same runtime type whose IdOnServer matches, searching both
		/// deleted and not-deleted rows.
		/// </summary>
		public IDbModelsBase getLocalRecordByServerId(IDbModelsBase serverRecord)
		{
			return DatabaseService.GetSingle(serverRecord.GetType(), CriteriaBuilder
				.New().Add("IdOnServer", serverRecord.IdOnServer),
				DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted
				);

		}

		private SyncStateInformation _syncStateInformation;
		private SyncStateInformation SyncStateInformation
		{
			get
			{
				// Created on first use, so the change handler is attached exactly once for the
				// life of the service.
				if (_syncStateInformation == null)
				{
					_syncStateInformation = new SyncStateInformation();
					_syncStateInformation.SyncStateChanged += _syncStateInformation_SyncStateChanged;
				}
				return _syncStateInformation;
			}
			set
			{
				SyncStateInformation.SynchronizationMode = value.SynchronizationMode; 
				SyncStateInformation.SyncState = value.SyncState;
			}
		}

		private List<ISyncStateListener> _syncStateListeners;
		/// <summary>
		/// DownloadAsync replaces this with the list it is given, which is the same list when the
		/// call comes through DoDownload.
		/// </summary>
		private List<ISyncStateListener> SyncStateListeners
		{
			get
			{
				if (_syncStateListeners == null)
				{
					_syncStateListeners = new List<ISyncStateListener>();
				}

				return _syncStateListeners;
			}
			set
			{
				_syncStateListeners = value;
			}

		}

		/// <summary>
		/// Every non-null listener gets the same shared state object, not a copy.
		/// </summary>
		private void BroadcastSyncState(SyncStateInformation state)
		{
			if (SyncStateListeners == null)
			{
				return;
			}
		   
			foreach (var listener in SyncStateListeners)
			{
				if (listener != null)
				{
					listener.SyncStateInformation = state;
				}
			}
		}
		private void _syncStateInformation_SyncStateChanged(object sender, EventArgs e)
		{
			this.BroadcastSyncState(this.SyncStateInformation);
		}

		/// <summary>
		/// Gathers the items of each generic collection property on obj. Other properties are
		/// searched recursively unless their type is listed in unRecursableTypes.
		/// runOnceTransactionAction is only passed down to the recursive calls.
		/// </summary>
		public async Task<List<IDbModelsBase>> GetDbModelsBaseList(object obj, Type[] unRecursableTypes = null, Action runOnceTransactionAction = null)
		{
			List<IDbModelsBase> allChildRecords = new List<IDbModelsBase>();

			if (unRecursableTypes == null)
			{
				// Without this default, strings and dates would be walked like any other object.
				unRecursableTypes = new Type[]
				{
					typeof(string),
					typeof(DateTime),
					typeof(DateTimeOffset)
				};
			}
			// Recursion ends here when a property value is null, which gives an empty
			// contribution.
			if (obj == null)
			{
				return allChildRecords;
			}

			try
			{
				foreach (PropertyInfo property in obj.GetType().GetProperties())
				{
					Logger.Debug($"Checking parameter if property {property.Name} is an enumerable");
					// Any property whose type has generic arguments takes this branch, and its
					// items are not searched any further.
					if (property.PropertyType.GenericTypeArguments.Length > 0)
					{
						var propertyValue = property.GetValue(obj) as IEnumerable;
						if (propertyValue == null)
						{
							Logger.Debug($"{property.Name} for object {obj.GetType().Name} is null");
							continue;
						}
						if ((propertyValue is IList<object>) == false)
						{
							propertyValue.Cast<object>().ToList();
						}
						for (int i = 0; i < propertyValue.Count(); i++)
						{
							//some objects (properties) will not be DbTableModels, hence the need for safe casting 
							Logger.Debug($"processing item {i}");
							// The cast uses as, so an element that is not a DbModelsBase is added
							// as a null entry.
							DbModelsBase records = propertyValue.ElementAt(i) as DbModelsBase;
							allChildRecords.Add(records);
						}
						continue;
					}
					else
					{
						if (unRecursableTypes.Contains(property.PropertyType))
						{
							//no need to check these properties
							continue;
						}

						var listOfDbModelsBase = await GetDbModelsBaseList(property.GetValue(obj), unRecursableTypes, runOnceTransactionAction);

						allChildRecords.AddRange(listOfDbModelsBase);
					}


				}
			}
			catch (Exception e)
			{
				Logger.Error(e, true);
				// Each level of recursion logs the exception before rethrowing it, so one failure
				// is logged once per level.
				throw;
			}
			

			return allChildRecords;
		}
	}
}
