/*
 * A group member with number, name, gender, a linked-account signatory flag and an official status
 * id. It is declared as linked to SavingsGroup through GroupId.
 */
using Alnetor.Core.Database.Attributes.ForeignKeys;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    [ForeignKey(typeof(SavingsGroup), "GroupId")]
    public class Member : DbModelsBase
    {
        public int GroupId { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public int GenderId { get; set; }
        public bool HasLinkedAccountSignatory { get; set; }
        public int OfficialStatusId { get; set; }
    }
}
