/*
 * A view model for a manual sync. Its command sets Syncing, opens a progress dialog and asks the
 * versioning service whether this app version may sync. Depending on the answer it then runs the
 * synchronization or shows an update alert. After a sync it compares the upload queue size before
 * and after to report success and failure counts. Errors become alerts, and most of these offer a
 * Retry that runs the same command again. NotSyncing is computed from the synchronization
 * service's own flag, so it is raised around each run rather than stored here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using RENNOTIA.Mobile.HttpLib.ErrorHandling.Exceptions;
using Alnetor.Core.DataTransferObjects.Diaog;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services;
using Alnetor.Core.Services.Analytics;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.OnBoarding.Versioning;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.Services.Synchronization;
using Alnetor.Core.Services.Synchronization.Upload;
using Alnetor.Core.Services.Syncing.UpSync;
using IUploadService = Alnetor.Core.Services.Synchronization.Upload.IUploadService;
using Alnetor.Core.UiTemplates;
using Alnetor.Core.Enums;

namespace Alnetor.Core.ViewModels.Syncing
{
    [Obsolete("Functionality was moved to DashboardViewModel")]
    public class SyncViewModel : DialogsViewModelBase
    {
        #region Private properties

        /// <summary>
        /// Resolved once when the view model is built and used for every sync run.
        /// </summary>
        private readonly ISynchronizationService _syncService = Ioc.Resolve<ISynchronizationService>();
        private string _downloadsInformation;
        private bool _clearCompletedEnabled;
        private string _uploadsInformation;
        private bool _syncing;
        private List<SyncRecordInfo> _syncRecords;
        private IVersioningService _versioningService = Mvx.Resolve<IVersioningService>();
        private bool _handleAppStore = false;
        private MvxCommand _syncCommand;
        private MvxCommand _clearCompletedCommand;
        private string _uploadErrorText;
        private string _appName;
        private string _appVersion;
        /// <summary>
        /// Set from the last versioning response, together with flag below.
        /// </summary>
        private string nextAppVersion;
        private int flag;

        #endregion

        public AnalyticsService AnalyticsService { get; private set; }

        public bool ClearCompletedEnabled
        {
            get { return _clearCompletedEnabled; }
            set
            {
                _clearCompletedEnabled = value;
                RaisePropertyChanged(() => ClearCompletedEnabled);
            }
        }

        /// <summary>
        /// Each Start resets both flags and creates a new AnalyticsService, replacing any earlier
        /// one.
        /// </summary>
        public override void Start()
        {
            base.Start();
            ClearCompletedEnabled = false;
            Syncing = false;
            AnalyticsService = new AnalyticsService();
        }

        #region Properties

        public string DownloadsInformation
        {
            get { return _downloadsInformation; }
            set
            {
                _downloadsInformation = value;
                RaisePropertyChanged(() => DownloadsInformation);
            }
        }

        public string UploadsInformation
        {
            get { return _uploadsInformation; }
            set
            {
                _uploadsInformation = value;
                RaisePropertyChanged(() => UploadsInformation);
            }
        }

        public bool Syncing
        {
            get { return _syncing; }
            set
            {
                _syncing = value;
                RaisePropertyChanged(() => Syncing);
            }
        }

        /// <summary>
        /// Does nothing while the command has Syncing set, so a refresh cannot replace the list a
        /// sync is working on. The queue is fetched through AsyncHelper.RunSync inside this
        /// synchronous method, and its count becomes the "ready to upload" text.
        /// </summary>
        public void RefreshInfo()
        {
            if (_syncing)
            {
                return;
            }
            SyncRecords = AsyncHelper.RunSync(async () => await Ioc.Resolve<IUploadService>().GetSyncQueueAsync());
            UploadsInformation = string.Format(AppResources.SyncUploadReadyRecordCount, SyncRecords.Count);
            ClearCompletedEnabled = false;
        }

        public List<SyncRecordInfo> SyncRecords
        {
            get { return _syncRecords; }
            set
            {
                _syncRecords = value;
                RaisePropertyChanged(() => SyncRecords);
            }
        }

        #endregion

        /// <summary>
        /// Reports the platform service's ConnectionExists value; Sync checks it before contacting
        /// the server.
        /// </summary>
        private bool ConnectionExists()
        {
            var pfs = Mvx.Resolve<IPlatformFunctionalityService>();
            if (!pfs.ConnectionExists)
            {
                return false;
            }
            return true;
        }

        public string AppName
        {
            get { return _appName; }
            set
            {
                _appName = value;
                RaisePropertyChanged(() => AppName);
            }
        }

        public string AppVersion
        {
            get { return _appVersion; }
            set
            {
                _appVersion = value;
                RaisePropertyChanged(() => AppVersion);
            }
        }

        private async Task VerifyVersionAsync()
        {
            // The dialog opened here is closed by Sync's finally block, by CheckResponseAsync when
            // it does not sync, or by the command's error handler.
            ShowProgressDialog(AppResources.SyncingPleaseWait);
            await VerifyApiVersionAsync(AppName, AppVersion);
        }


        /// <summary>
        /// The try also covers reading actionResponse.content and CheckResponseAsync, so any
        /// exception there leads to Sync. A failed version check therefore still syncs instead of
        /// stopping.
        /// </summary>
        public async Task VerifyApiVersionAsync(string appName, string appVersion)
        {
            try
            {
                VersioningResponse actionResponse = await _versioningService.VerifyVersion(appName, appVersion);

                nextAppVersion = actionResponse.content.appVersion;
                flag = actionResponse.content.flag;
                await CheckResponseAsync(actionResponse);
            }
            catch (Exception e)
            {
                await Sync();
            }
        }

        /// <summary>
        /// Allow and Warn both sync in the same way. Block closes the progress dialog and shows the
        /// server message with a single Update button, whose index 0 sets HandleAppStore. Any other
        /// flag value closes the dialog without syncing.
        /// </summary>
        public async Task CheckResponseAsync(VersioningResponse actionResponse)
        {
            if (actionResponse.content.flag == (int)VersionActions.Allow)
            {
                await Sync();
            }
            else if (actionResponse.content.flag == (int)VersionActions.Warn)
            {
                await Sync();
            }
            else if (actionResponse.content.flag == (int)VersionActions.Block)
            {
                HideProgressDialog();
                ShowAlert(actionResponse.content.message, new[] { AppResources.Update }, (button) =>
                {
                    if (button == 0)
                    {
                        HandleAppStore = true;
                    }
                });
            }
            else
            {
                HideProgressDialog();
            }
        }


        /// <summary>
        /// The view observes this through the property-changed event; this class only sets it to
        /// true.
        /// </summary>
        public bool HandleAppStore
        {
            get { return _handleAppStore; }
            set
            {
                _handleAppStore = value;
                RaisePropertyChanged(() => HandleAppStore);
            }
        }


        /// <summary>
        /// Every exit from here, including the early returns, passes through the finally block.
        /// That block closes the progress dialog that VerifyVersionAsync opened.
        /// </summary>
        private async Task Sync()
        {
            try
            {
                // Another sync is already running, so this one is skipped without an alert.
                if (Services.Synchronization.SynchronizationService.IsSyncing)
                {
                    return;
                }

                if (!ConnectionExists())
                {
                    ShowSyncError(new NotConnectedToInternetException());
                    return;
                }

                // Raised before and after the run so that bindings read the service's syncing flag
                // again.
                RaisePropertyChanged(() => NotSyncing);

                // Captured before SynchronizeAsync replaces SyncRecords. It is null if RefreshInfo
                // never loaded the queue, and that case is counted as 0.
                var currentSyncRecordsCount = SyncRecords?.Count;
                SyncRecords = await _syncService.SynchronizeAsync(true);

                // An empty or null result counts as everything uploaded. With 4 queued before, the
                // summary shows 4 successes and 0 failures.
                if (SyncRecords == null || SyncRecords.Count == 0)
                {
                    ShowAlert(AppResources.SyncingCompletedSuccessfully, null);
                    PostSyncSummary(currentSyncRecordsCount ?? 0, 0);
                }
                else
                {
                    // Worked example: with 5 queued before and 2 returned, failureCount is 2, and
                    // successCount is 5 - 2 = 3.
                    var failureCount = SyncRecords.Count;
                    var successCount = (currentSyncRecordsCount ?? 0) - failureCount;
                    PostSyncSummary(successCount, failureCount);
                }
            }
            catch (Exception exception)
            {
                ShowSyncError(exception);
            } finally
            {
                HideProgressDialog();
                RaisePropertyChanged(() => NotSyncing);
            }
        }

        /// <summary>
        /// Created on first access and cached, so every caller and every Retry uses the same
        /// command. Syncing stays true across the version check and the sync, and is reset in
        /// finally even on failure.
        /// </summary>
        public MvxCommand SyncCommand
        {
            get
            {
                _syncCommand = _syncCommand ?? new MvxCommand(async () =>
                {
                    try
                    {
                        Syncing = true;
                        await VerifyVersionAsync();
                    }
                    catch (Exception e)
                    {
                        // Reached only by exceptions that escape VerifyVersionAsync. Sync and
                        // VerifyApiVersionAsync catch their own, so those are mostly errors from
                        // opening the progress dialog.
                        Logger.Debug(e);

                        // Something went wrong but the user did get a notification.
                        HideProgressDialog();
                        ShowSyncError(e);
                    }
                    finally
                    {
                        Syncing = false;
                    }
                });

                return _syncCommand;
            }
        }

        /// <summary>
        /// A missing connection gets a single Ok button with no callback, so it offers no retry.
        /// The type checks run before the JSON check, and anything unmatched shows its own
        /// exception message.
        /// </summary>
        private void ShowSyncError(Exception exception)
        {
            // Translate the exception into a user-friendly error message.
            string title = "";
            string message = "";
            if (exception is NotConnectedToInternetException)
            {
                ShowAlert(AppResources.GenericNoConnection, new[] { AppResources.Ok }, null);
                return;
            }

            if (exception is HttpResponse400Exception)
            {
                title = AppResources.HttpError400Title;
                message = AppResources.HttpError400SyncText;
            }
            else if (exception is HttpResponse500Exception)
            {
                title = AppResources.HttpError500Title;
                message = AppResources.HttpError500SyncText;
            }
            else if (Mvx.Resolve<ICoreJsonService>().IsJsonSerializationException(exception))
            {
                title = AppResources.HttpErrorJsonTitle;
                message = AppResources.HttpErrorJsonSyncText;
            }
            else if (exception is TaskCanceledException)
            {
                title = AppResources.HttpErrorTimeoutTitle;
                message = AppResources.HttpErrorSyncTimeoutText;
            }
            else
            {
                title = AppResources.HttpErrorUnknowTitle;
                message = exception.Message;
            }

            ShowAlert(
                title,
                message,
                new[] { AppResources.Cancel, AppResources.Retry },
                (button =>
                {
                    // Index 1 is Retry in the button array above. It re-executes SyncCommand,
                    // which repeats the version check before syncing.
                    if (button == 1)
                    {
                        SyncCommand.Execute();
                    }
                }));
        }

        /// <summary>
        /// Same alert with an empty title.
        /// </summary>
        private void ShowAlert(string text, string[] buttons, Action<int> buttonClickedCallback = null)
        {
            ShowAlert("", text, buttons, buttonClickedCallback);
        }

        private void ShowAlert(string title, string text, string[] buttons, Action<int> buttonClickedCallback)
        {
            // When CoreDialogs is not the concrete CoreDialogs type, the null-conditional call
            // shows nothing and the button callback never runs.
            var coreDialogs = CoreDialogs as CoreDialogs;
            coreDialogs?.Alert(
                title,
                text,
                buttons,
                buttonClickedCallback, 5 * 1000);
        }

        /// <summary>
        /// Rebuilds SyncRecords with only the entries whose DisplayInfo has no key equal to the
        /// SyncInfoError resource string. Assigning the property raises the change event for the
        /// list.
        /// </summary>
        public MvxCommand ClearCompletedCommand
        {
            get
            {
                _clearCompletedCommand = _clearCompletedCommand ?? new MvxCommand(() =>
                {
                    SyncRecords = SyncRecords.Where(a => !a.DisplayInfo.ContainsKey(AppResources.SyncInfoError)).ToList();
                });

                return _clearCompletedCommand;
            }
        }

        public string UploadErrorText
        {
            get { return _uploadErrorText; }
            set
            {
                _uploadErrorText = value;
                RaisePropertyChanged(() => UploadErrorText);
            }
        }

        /// <summary>
        /// Computed on every read and not stored, so the view only sees a change when NotSyncing is
        /// raised explicitly.
        /// </summary>
        public bool NotSyncing
        {
            get
            {
                return !SynchronizationService.IsSyncing;
            }
        }

        /// <summary>
        /// Both counts are formatted into resource strings. The download text is fixed and does not
        /// depend on any count.
        /// </summary>
        private void PostSyncSummary(int uploadSuccessCount, int uploadFailureCount)
        {
            UploadsInformation = String.Format(AppResources.SyncUploadResultSuccess, uploadSuccessCount);
            UploadErrorText = String.Format(AppResources.SyncUploadResultFail, uploadFailureCount);
            DownloadsInformation = AppResources.SyncDownloadResultSuccess;
        }
    }
}
