using System.Collections.Generic;
using System.Threading.Tasks;
using Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries;
using Alnetor.Core.Services.Syncing.DownSync;
using Alnetor.Core.Services.Syncing;

namespace Alnetor.Core.Services.OnBoarding.AppDictionaries
{
    /// <summary>
    /// A service that maintains dictionaries/lookup-list downloaded from the server at startup/App first use
    /// </summary>
    internal interface IAppDictionariesService : IDownSyncProvider
    {
        /// <summary>
        /// Reports whether the dictionaries are present locally.
        /// </summary>
        Task<bool> GetDictionariesAvailabilityAsync();
        /// <summary>
        /// Listeners are notified of sync state; each subscription should be paired with an
        /// unsubscribe.
        /// </summary>
        void SubscribeToSyncingState(ISyncStateListener listener);
        void UnSubscribeToSyncingState(ISyncStateListener listener);
        /// <summary>
        /// Lets callers avoid repeating the automatic download.
        /// </summary>
        bool AutoDownloadAttempted { get; set; }

        /// <summary>
        /// Returns a list of all the dictionaries that exist
        /// </summary>
        /// <typeparam name="TDictType"></typeparam>
        Task<List<TDictType>> GetDictionaryAsync<TDictType>() where TDictType : class, IAppDictionaryBase, new();
    }
}
