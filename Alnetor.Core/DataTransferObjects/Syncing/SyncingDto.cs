/*
 * Sync response made of the shared result fields plus a list of per-record UploadResult entries.
 */
using System.Collections.Generic;
using Alnetor.Core.DataTransferObjects.Onboarding;

namespace Alnetor.Core.DataTransferObjects.Syncing
{
    public class SyncingDto : DtoBase, ISyncingDto
    {
        public List<UploadResult> UploadResults { get; set; }
    }
}
