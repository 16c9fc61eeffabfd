/*
 * Declares a network field value: its network, group data link, field id, text value and server
 * id.
 */
namespace Alnetor.Core.Database.Models.SavingsGroups
{
    public interface INetworkDefinedFields
    {
        int PrivateNetworkId { get; set; }
        int GroupDataId { get; set; }
        int FieldId { get; set; }
        string Value { get; set; }
        int IdOnServer { get; set; }
    }
}
