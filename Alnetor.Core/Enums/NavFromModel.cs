/*
 * Navigation origins 1 to 6; GroupRegistration equals NewGroup (4) and AddEditGroup equals
 * GroupList (3).
 */
namespace Alnetor.Core.Enums
{
    public enum NavFromModel
    {
        Login = 1,
        Dashboard,
        GroupList,
        NewGroup,
        AddDataset,
        Sync,
        GroupRegistration = NewGroup,
        AddEditGroup = GroupList,
    }
}
