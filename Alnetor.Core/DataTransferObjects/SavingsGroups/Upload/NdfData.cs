/*
 * One NDF value as a string, tied to a data set by GroupDataId and to a PrivateNetworkId.
 */
namespace Alnetor.Core.DataTransferObjects.SavingsGroups.Upload
{
    public class NdfData
    {
        public int PrivateNetworkId { get; set; }
        public int GroupDataId { get; set; }
        public string Value { get; set; }
        public int Id { get; set; }
    }
}
