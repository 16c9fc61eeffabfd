/*
 * One UDF value as a string, tied to a data set by GroupDataId.
 */
namespace Alnetor.Core.DataTransferObjects.SavingsGroups.Upload
{
    public class UdfData
    {
        public int GroupDataId { get; set; }
        public string Value { get; set; }
        public int Id { get; set; }
    }
}
