/*
 * A field value for one MemberData row, linked by MemberDataId, with an extra MdfId.
 */
using Alnetor.Core.Database.Attributes.ForeignKeys;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    [ForeignKey(typeof (MemberData), "MemberDataId")]
    public class MemberDataField : DataFieldBase
    {
        public int MemberDataId { get; set; }
        public int MdfId { get; set; }
    }
}
