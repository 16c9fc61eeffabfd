/*
 * Post-sync update results numbered 1 to 7, with Ok last at 7.
 */
namespace Alnetor.Core.Enums.Syncing
{
    public enum PostSyncUpdateResult
    {
        LocalRecordNull = 1,
        ServerRecordNull,
        UploadResultNull,
        RecordsMisMatch,
        WrongEntity,
        ServerResponseIncorrect,
        Ok
    }
}
