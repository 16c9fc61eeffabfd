/*
 * Tracks the state of one synchronization run and raises SyncStateChanged on every assignment to
 * SyncState. In upload mode, each assignment of SyncingSucceeded adds one to the uploaded count,
 * and SyncingFailed sets the error flag. InitiateUpload resets these values and switches to upload
 * mode, so it has to run before an upload starts reporting states. The remaining properties carry
 * progress, records and errors for listeners.
 */
using System;
using System.Collections.Generic;
using Alnetor.Core.Services.Syncing.UpSync;
using Alnetor.Core.Enums.Syncing;

namespace Alnetor.Core.Services.Syncing
{
public class SyncStateInformation
{
    public event EventHandler SyncStateChanged;

    private SynchronizationStates _syncState;
    public SynchronizationStates SyncState
    {
        get => _syncState;
        set
        {
            _syncState = value;
            // Every assignment counts, even a repeated value: setting SyncingSucceeded three times
            // gives UploadedRecordsCount 3.
            if (SynchronizationMode == SynchronizationMode.Upload)
            {
                if (value == SynchronizationStates.SyncingSucceeded)
                {
                    UploadedRecordsCount++;
                }
                else if (value == SynchronizationStates.SyncingFailed)
                {
                    ErrorUploading = true;
                }
            }

            // Raised for every assignment, whatever the mode.
            SyncStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void InitiateUpload()
    {
        UploadedRecordsCount = 0;
        ErrorUploading = false;

        // The mode is set before the state, so listeners reacting to SyncingInProgress already see
        // Upload mode.
        SynchronizationMode = SynchronizationMode.Upload;
        SyncState = SynchronizationStates.SyncingInProgress;
    }

    public SynchronizationMode SynchronizationMode { get; set; }
    public int UploadedRecordsCount { get; private set; }
    public bool ErrorUploading { get; private set; }

    public Exception SyncException { get; set; }
    public List<SyncRecordInfo> SyncRecords { get; set; }
    public int ExpectedSyncProvidersCount { get; set; }
    public int FinishedSyncProvidersCount { get; set; }
    public string CurrentSyncDescription { get; set; }
}
}
