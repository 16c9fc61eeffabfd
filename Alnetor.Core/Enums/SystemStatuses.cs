/*
 * Status codes with explicit values 0 to 8; Unknown, 0, is what an unset value holds.
 */
namespace Alnetor.Core.Enums
{
    public enum SystemStatuses
    {
        Unknown = 0,

        Deleted = 1,

        Ok = 2,

        Rejected = 3,

        Approved = 4,

        Pending = 5,

        Inactive = 6,

        Accepted = 7,

        Active = 8

    }
}
