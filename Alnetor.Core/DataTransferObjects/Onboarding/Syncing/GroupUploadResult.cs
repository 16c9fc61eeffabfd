/*
 * Reports an upload outcome for a group, declaring Result, Message and FailureLevel itself instead
 * of inheriting DtoBase, alongside per-record UploadResult entries and the group number held as a
 * string.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Alnetor.Core.DataTransferObjects.Syncing;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services;

namespace Alnetor.Core.DataTransferObjects.Onboarding.Syncing
{
    public class GroupUploadResult : ISyncingDto
    {
        public string Message { get; set; }
        public int FailureLevel { get; set; }
        public int Result { get; set; }
        public List<UploadResult> UploadResults { get; set; }

        public string GroupNo { get; set; }
    }
}
