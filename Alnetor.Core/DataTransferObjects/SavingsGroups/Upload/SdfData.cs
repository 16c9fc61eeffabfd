/*
 * One SDF value as a string, tied to a data set by GroupDataId and to a field by
 * GroupDataDataFieldId.
 */
namespace Alnetor.Core.DataTransferObjects.SavingsGroups.Upload
{
    public class SdfData
    {
        public int Id { get; set; }
        public int GroupDataId { get; set; }
        public string Value { get; set; }
        public int GroupDataDataFieldId { get; set; }
    }
}
