/*
 * Holds one record's upload message with its failure level, text and numeric rank.
 */
using Alnetor.Core.Enums.Syncing;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    public class RecordUploadMessage
    {
        public RecordFailureLevels FailureLevel { get; set; }
        public string Message { get; set; }
        public int Rank { get; set; }
    }
}
