/*
 * Navigation types 1 to 4; Add, Create and NewItemFromDashboard equal New, and DetailsFromList
 * equals Edit.
 */
namespace Alnetor.Core.Enums
{
    public enum ViewModelNavType
    {
        New=1,
        Edit,
        UserSearch,
        ProgressNav,
        Add = New,
        Create = New,
        NewItemFromDashboard = New,
        DetailsFromList = Edit
    }
}
