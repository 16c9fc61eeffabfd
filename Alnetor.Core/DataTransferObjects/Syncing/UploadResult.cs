/*
 * Describes the outcome for one uploaded record: its old and new ids, its kind and any failure
 * messages.
 */
using System.Collections.Generic;

using Alnetor.Core.Services.Synchronization.Upload;

namespace Alnetor.Core.DataTransferObjects.Syncing
{
    public class UploadResult
    {
        /// <summary>
        /// Record kinds that EntityType can be compared against.
        /// </summary>
        public const string CycleType = "cycle";
        public const string DataSetType = "group-data";
        public const string SdfType = "sdf";
        public const string UdfType = "udf";
        public const string NdfType = "ndf";

        public int NewId { get; set; }
        public int OldId { get; set; }
        public string EntityType { get; set; }

        public List<RecordUploadMessage> FailureMessages { get; set; }
    }
}
