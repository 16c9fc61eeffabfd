/*
 * Runs one full synchronization: it logs in again with the stored session, downloads dictionaries,
 * trainer data and screen definitions, optionally uploads local changes, and then downloads
 * groups. A static flag stops a second run from starting while one is active. Both flags are
 * cleared in a finally block, so an exception from login, a download or the upload never leaves
 * them set. The download and upload services are resolved from the container when the instance is
 * built.
 */
using System;
using System.Threading.Tasks;
using Alnetor.Core.DataTransferObjects.Onboarding.Login;
using Alnetor.Core.Enums;
using Alnetor.Core.Extensions;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.Services.Syncing.UpSync;
using Alnetor.Core.Services.Synchronization.Download;
using Alnetor.Core.Services.Synchronization.Upload;
using System.Collections.Generic;

namespace Alnetor.Core.Services.Synchronization
{
    /// <inheritdoc />
    public class SynchronizationService : ISynchronizationService
    {
        /// <summary>
        /// Static, so it blocks overlapping runs across every instance, unlike the per-instance
        /// flag below.
        /// </summary>
        public static bool IsSyncing { get; private set; }
        public bool SynchronizationInProgress { get; private set; }
        /// <summary>
        /// Resolved in field initializers, so the container must already hold both registrations
        /// when this class is constructed.
        /// </summary>
        private Alnetor.Core.Services.Synchronization.Download.IDownloadService DownloadService = Ioc.Resolve<Alnetor.Core.Services.Synchronization.Download.IDownloadService>();
        private Alnetor.Core.Services.Synchronization.Upload.IUploadService _uploadService = Ioc.Resolve<Alnetor.Core.Services.Synchronization.Upload.IUploadService>();

        /// <inheritdoc />
        public async Task<List<SyncRecordInfo>> SynchronizeAsync(bool doUpload = true)
        {
            // A call made while a run is active returns null at once. A completed run also returns
            // null when the upload returned no records or was skipped.
            if (IsSyncing)
                return null;

            IsSyncing = true;
            SynchronizationInProgress = true;
            try
            {
                await LoginAsync();

                await DownloadService.AppDictionariesDownload();
                await DownloadService.TrainerDownload();
                await DownloadService.ScreenDefinitionDownload();

                List<SyncRecordInfo> uploadInfo = null;

                if (doUpload)
                {
                    // Any non-null result from the upload ends the sync before groups are pulled;
                    // the failed records go back to the caller, which lists them.
                    uploadInfo = await _uploadService.UploadAllAsync();
                    if (uploadInfo != null)
                        return uploadInfo;
                }

                await DownloadService.GroupsDownload();
                return uploadInfo;
            }
            finally
            {
                IsSyncing = false;
                SynchronizationInProgress = false;
            }
        }

        private async Task LoginAsync()
        {
            var userService = Ioc.Resolve<IUserService>();

            // Clearing the token first lets the check below detect a failed login, since a token
            // left from an earlier session would otherwise pass it.
            userService.UserSession.Token = string.Empty;
            if (Ioc.Resolve<IPlatformFunctionalityService>().Platform == Platforms.Android)
                await userService.TrainerLoginAsync(userService.UserSession);
            else
                await userService.LoginAsync(
                    userService.UserSession.Username,
                    userService.UserSession.ClearTextPassword,
                    userService.UserSession.MisId);

            // The exception propagates out of SynchronizeAsync before any download starts, and the
            // finally block there still resets the flags.
            if (string.IsNullOrEmpty(userService.UserSession.Token))
                throw new LoginFailedException();
        }
    }
}
