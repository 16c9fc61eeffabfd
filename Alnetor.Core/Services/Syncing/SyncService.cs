/*
 * Coordinates data sync between the local database and the server: it keeps one shared sync-state
 * object and pushes it to registered listeners whenever it changes. It hands uploads and downloads
 * to resolved upload and download services and relays their completion events as its own. It also
 * saves nested object graphs found by reflection. The state object and the service references are
 * created lazily on first access, so the event wiring happens on first use and not at
 * construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Binding.ExtensionMethods;
using Alnetor.Core.Database;
using Alnetor.Core.Services.Syncing.UpSync;

namespace Alnetor.Core.Services.Syncing
{
    /// <summary>
    /// Implements the sync service; most real work is delegated to the upload, download and
    /// nested-object saver services resolved through Resolver.
    /// </summary>
    internal class SyncService : ServicesBase, ISyncService
    {
        #region Members
        Dictionary<int, Expression<Func<DownSync.IDownSyncProvider>>> _downSyncProviders;

        List<ISyncStateListener> _syncStateListeners;
        SyncStateInformation _syncStateInformation;
        List<IDbModelsBase> _allRecordChangedOnServer;
        #endregion
        /// <summary>
        /// Raised when the download service reports that all downloads finished; the relay is
        /// attached only once the DownloadService property has been read.
        /// </summary>
        public event EventHandler DownloadAllAsyncCompleted;

        /// <summary>
        /// Raised at the end of UploadAllAsync, and also relayed from the upload service's own
        /// UploadCompleted event once UploadService has been resolved.
        /// </summary>
        public event EventHandler<UploadCompletedEventArgs> UploadAllAsyncCompleted;

        public SyncService()
        {
            // Reading the property here creates the state object and subscribes its change
            // handler; no listeners exist yet, so a broadcast at this point reaches none.
            SyncStateInformation.SyncState = Enums.Syncing.SynchronizationStates.NotSyncing;
        }
        /// <summary>
        /// Detaches the download completed event listeners.
        /// This is to be called before application clears cache
        /// </summary>
        public void DetachDownloadCompletedEventListeners()
        {
            DownloadAllAsyncCompleted = null;
        }

        /// <summary>
        /// Lazily created single instance whose SyncStateChanged event drives BroadcastSyncState.
        /// </summary>
        SyncStateInformation SyncStateInformation
        {
            get
            {
                if (_syncStateInformation == null)
                {
                    _syncStateInformation = new SyncStateInformation();
                    _syncStateInformation.SyncStateChanged += _syncStateInformation_SyncStateChanged;
                }

                return _syncStateInformation;
            }
            set
            {
                // The setter copies mode and state onto the existing instance instead of replacing
                // it, so the change subscription made in the getter is kept and listeners still
                // get notified.
                SyncStateInformation.SynchronizationMode = value.SynchronizationMode;
                SyncStateInformation.SyncState = value.SyncState;
            }
        }

        List<ISyncStateListener> SyncStateListeners
        {
            get
            {
                if (_syncStateListeners == null)
                {
                    _syncStateListeners = new List<ISyncStateListener>();
                }

                return _syncStateListeners;
            }
            set { _syncStateListeners = value; }
        }

        /// <summary>
        /// Each non-null listener is handed the same state instance, not a copy, so listeners see
        /// later changes to it.
        /// </summary>
        void BroadcastSyncState(SyncStateInformation state)
        {
            if (SyncStateListeners == null) return;

            foreach (var syncStateListener in SyncStateListeners)
            {
                if (syncStateListener != null)
                {
                    syncStateListener.SyncStateInformation = state;
                }
            }
        }

        private void _syncStateInformation_SyncStateChanged(object sender, EventArgs e)
        {
            BroadcastSyncState(SyncStateInformation);
        }

        /// <summary>
        /// For example, a record with IdOnServer 12 modified at 10:05 with a server timestamp of
        /// 10:00 is not synced until the timestamp catches up.
        /// </summary>
        public bool RecordIsSynced(IDbModelsBase record)
        {
            // A record counts as synced only if it has a server id above zero and its local
            // modified time is not later than its server timestamp.
            return record.Modified <= record.ServerTimeStamp && record.IdOnServer > 0;
        }

        public async Task<List<SyncRecordInfo>> GetUploadQueueAsync(bool clearCache)
        {
            return await Resolver.Resolve<IUploadService>().GetUploadQueueAsync();
        }

        /// <summary>
        /// For every record in the current sync state, sets or overwrites the sync-status display
        /// entry from the record's state text and moves it under the unsynced grouping.
        /// </summary>
        void InjectSyncStatusInfo()
        {
            foreach (var rec in SyncStateInformation.SyncRecords)
            {
                if (rec.DisplayInfo.ContainsKey(AppResources.SyncInfoSyncStatus))
                {
                    rec.DisplayInfo[AppResources.SyncInfoSyncStatus] = rec.Record.SyncStateText;
                }
                else
                {
                    rec.DisplayInfo.Add(AppResources.SyncInfoSyncStatus, rec.Record.SyncStateText);
                }

                rec.ActiveGroupingText = rec.StatusGroupingTexts.UnSyncedGroupingText;
            }
        }

        private List<SyncRecordInfo> UploadQueue { get; set; }

        /// <summary>
        /// A null argument yields an empty list; a non-null one must be enumerable, or the cast
        /// throws.
        /// </summary>
        private List<IDbModelsBase> GetUnsyncedAsTypedList(object obj)
        {
            var newObj = (IEnumerable)(obj);
            var output = new List<IDbModelsBase>();
            if (newObj != null)
            {
                IEnumerable enumerable = newObj as IList<object> ?? newObj.Cast<object>().ToList();

                for (var i = 0; i < enumerable.Count(); i++)
                {
                    // Each element must implement IDbModelsBase, or the cast throws.
                    output.Add((IDbModelsBase)enumerable.ElementAt(i));
                }

                // Pads the result with nulls to at least two entries: one element gives [item,
                // null] and an empty sequence gives [null, null].
                while (output.Count < 2)
                {
                    output.Add(null);
                }
            }

            return output;
        }

        [Obsolete("WARNING: DO NOT USE THIS METHOD, WILL BE DELETED")]
        private async Task MarkAsSynced(List<IDbModelsBase> newVersions)
        {
            if (newVersions == null || newVersions.Count <= 0) return;

            foreach (var iNewVersion in newVersions)
            {
                iNewVersion.Modified = DateTime.UtcNow;
                iNewVersion.ServerTimeStamp = iNewVersion.Modified;
                await DatabaseService.SaveAsync(iNewVersion as DbModelsBase);
            }
        }

        /// <summary>
        /// Resolved again on each access rather than cached in a field.
        /// </summary>
        private Services.Database.Persistance.INestedObjectsSaverService NestedObjectsSaver
        {
            get
            {
                return Resolver.Resolve<Services.Database.Persistance.INestedObjectsSaverService>();
            }
        }

        /// <summary>
        /// Walks the public properties of obj by reflection. Properties of generic type are handed
        /// as collections to the nested-object saver. Other properties are recursed into unless
        /// their type is listed in unRecursableTypes. Every saved record from all levels is
        /// collected and returned.
        /// </summary>
        public async Task<List<IDbModelsBase>> SaveToDatabase(object obj, Guid syncId,
            Type[] unRecursableTypes = null, Action runOnceTransactionAction = null)
        {
            var output = new List<IDbModelsBase>();

            if (unRecursableTypes == null)
            {
                // By default only string is excluded, so string properties are not walked into as
                // objects.
                unRecursableTypes = new[] { typeof(string) };
            }
            if (obj == null)
            {
                // Base case of the recursion: a null property value contributes nothing.
                return output;
            }

            try
            {
                foreach (var property in obj.GetType().GetProperties())
                {
                    Logger.Debug("Checking parameter if property " + property.Name + " is an enumerable");

                    // Any property whose type has generic arguments takes this branch, not only
                    // collections; a value that is not IEnumerable ends in the null log below.
                    if (property.PropertyType.GenericTypeArguments.Length > 0)
                    {
                        var val = property.GetValue(obj) as IEnumerable;

                        if (val != null)
                        {
                            var enumerable1 = val as IList<object> ?? val.Cast<object>().ToList();

                            //Since this is a nested property that we're saving
                            //we'll need to fire up run once action if not null
                            //run once action is usually to create a transaction
                            if (runOnceTransactionAction != null)
                            {
                                // Fired right before the first nested save, and then cleared so
                                // the same call never fires it twice.
                                runOnceTransactionAction();
                                runOnceTransactionAction = null;
                            }

                            // Blocks on the asynchronous save and tags the saved records as an
                            // upward sync with the caller's syncId.
                            var @result = AsyncHelper.RunSync(() => NestedObjectsSaver.SaveAsync(enumerable1,
                                syncType: Enums.Syncing.SyncTypes.Up,
                                syncId: syncId));

                            //add the result
                            output.AddRange(result);
                        }
                        else
                        {
                            Logger.Debug(property.Name + " for object " + obj.GetType().Name + " is null");
                        }
                    }
                    else
                    {
                        //if it's not an enumerable, check if it's a recursable type
                        if (unRecursableTypes.Contains(property.PropertyType))
                        {
                            //skip this
                            continue;
                        }

                        Logger.Debug("About to recurse");

                        var result = await SaveToDatabase(property.GetValue(obj),
                            syncId: syncId,
                            unRecursableTypes: unRecursableTypes,
                            runOnceTransactionAction: runOnceTransactionAction);

                        output.AddRange(result);
                        // The run-once action is also cleared after a recursion into a
                        // non-enumerable property, so later siblings at this level do not fire it
                        // again; it is still passed into that recursion, and an enumerable
                        // property at this level fires it once and then clears it.
                        runOnceTransactionAction = null;
                    }
                }

                return output;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Logged and rethrown with the original stack, so callers still see the failure.
                throw;
            }
        }


        #region Syncing from Server
        public async Task UploadAllAsync()
        {
            // State is switched to uploading before the await, so listeners are notified before
            // any upload work starts.
            SyncStateInformation.InitiateUpload();

            var @return = await UploadService.UploadAllAsync();

            Logger.Debug("Exiting upload all");

            if (UploadAllAsyncCompleted != null)
            {
                // The upload service's result is wrapped into the event args for subscribers.
                UploadAllAsyncCompleted(this, new UploadCompletedEventArgs(@return));
            }
        }

        //Download sync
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
            set { _allRecordChangedOnServer = value; }
        }

        IUploadService _uploadService;

        /// <summary>
        /// Resolves the upload service on first use and subscribes the completion relay once; later
        /// reads return the cached instance.
        /// </summary>
        private IUploadService UploadService
        {
            get
            {
                if (_uploadService == null)
                {
                    _uploadService = Resolver.Resolve<IUploadService>();

                    _uploadService.UploadCompleted += delegate (object o, UploadCompletedEventArgs e)
                     {
                         if (UploadAllAsyncCompleted != null)
                         {
                             UploadAllAsyncCompleted(this, e);
                         }
                     };
                }

                return _uploadService;
            }
        }
        public List<IDbModelsBase> GroupDataRecordhangedOnserver()
        {
            return new List<IDbModelsBase>();
        }

        /// <summary>
        /// Listeners are deduplicated by the hash of their type's full name, so a second instance
        /// of an already registered type is ignored, and two types whose names hash alike count as
        /// one.
        /// </summary>
        public ISyncService RegisterListener(ISyncStateListener listener)
        {
            try
            {
                if (SyncStateListeners == null) return this;

                // A null listener throws here; the error is logged and rethrown.
                var listenerId = listener.GetType().FullName.GetHashCode();

                //check if we have this listener
                if (SyncStateListeners.Any(l => l != null && l.GetType().FullName.GetHashCode() == listenerId))
                {
                    return this;
                }

                SyncStateListeners.Add(listener);

                return this;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes every listener of the given type, not just this instance, and the rebuilt list
        /// also drops any null entries.
        /// </summary>
        public ISyncService UnRegisterListener(ISyncStateListener listener)
        {
            if (SyncStateListeners == null || SyncStateListeners.Count == 0) return this;

            var listenerId = listener.GetType().FullName.GetHashCode();

            _syncStateListeners = SyncStateListeners.Where(l => l != null &&
            l.GetType().FullName.GetHashCode() != listenerId).ToList();

            return this;
        }

        /// <summary>
        /// Resolves the download service directly instead of using the DownloadService property, so
        /// this call does not attach the completion relay.
        /// </summary>
        public async Task DownloadByEntityAsync<TDtoType, TModel>()
            where TDtoType : class, DataTransferObjects.Onboarding.IDtoBase, new()
            where TModel : DbModelsBase, new()
        {
            await Resolver.Resolve<IDownloadService>().DownloadByEntityAsync<TDtoType, TModel>();
        }

        /// <summary>
        /// Passes the provider and the caller's listener list straight through; the service's own
        /// registered listeners are not used here.
        /// </summary>
        public async Task DownloadAsync<TDto, TModel>(DownSync.IDownSyncProvider downSyncProvider,
                    List<ISyncStateListener> syncStateListeners)
            where TDto : class, DataTransferObjects.Onboarding.IDtoBase, new()
            where TModel : DbModelsBase, new()
        {
            await Resolver.Resolve<IDownloadService>().DownloadAsync<TDto, TModel>(downSyncProvider, syncStateListeners);
        }

        /// <summary>
        /// Resolves the download service on first use and subscribes once so its completion is
        /// re-raised as this service's DownloadAllAsyncCompleted.
        /// </summary>
        private IDownloadService DownloadService
        {
            get
            {
                if (_downloadService == null)
                {
                    _downloadService = Resolver.Resolve<IDownloadService>();

                    _downloadService.DownloadAllAsyncCompleted += delegate
                    {
                        if (DownloadAllAsyncCompleted != null)
                        {
                            DownloadAllAsyncCompleted(this, EventArgs.Empty);
                        }
                    };
                }

                return _downloadService;
            }
        }

        //Download Sync
        IDownloadService _downloadService;

        /// <summary>
        /// Completion is reported through the relayed DownloadAllAsyncCompleted event rather than a
        /// return value.
        /// </summary>
        public async Task DownloadAllAsync()
        {
            try
            {
                await DownloadService.DownloadAllAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
