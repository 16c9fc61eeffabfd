/*
 * Extends IDtoBase with a list of UploadResult entries, carried alongside the result code and
 * message.
 */
using System.Collections.Generic;
using Alnetor.Core.DataTransferObjects.Onboarding;

namespace Alnetor.Core.DataTransferObjects.Syncing
{
    public interface ISyncingDto : IDtoBase
    {
        List<UploadResult> UploadResults { get; set; }
    }
}
