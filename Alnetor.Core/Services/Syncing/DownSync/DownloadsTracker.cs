/*
 * Reports when every down-sync provider has been called at least once, by counting distinct
 * download endpoints against the expected total.
 */
using System.Collections.Generic;

namespace Alnetor.Core.Services.Syncing.DownSync
{
    internal class DownloadsTracker
    {
        readonly int _totalSyncProviders;
        private readonly List<string> _syncProviderDownloadUrls = new List<string>();

        public DownloadsTracker(int totalSyncProviders)
        {
            _totalSyncProviders = totalSyncProviders;
        }

        public void RegisterSyncProviderCall(IDownSyncProvider downSyncProvider)
        {
            // Endpoints already seen are ignored, so with a total of 3, registering A, A, B leaves
            // the count at 2; registering C then makes DownloadsCompleted true.
            if (_syncProviderDownloadUrls.Contains(downSyncProvider.DownloadApiEndPoint)) return;
            _syncProviderDownloadUrls.Add(downSyncProvider.DownloadApiEndPoint);
        }

        public bool DownloadsCompleted => _syncProviderDownloadUrls.Count == _totalSyncProviders;

    }
}
