/*
 * Group operations; Sync takes the value after Delete, so it is 4.
 */
namespace Alnetor.Core.Enums.SavingsGroups
{
    public enum GroupOperationType
    {
        Add = 1,

        Edit = 2,

        Delete =3,

        Sync   
    }
}
