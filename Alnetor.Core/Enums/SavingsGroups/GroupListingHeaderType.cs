/*
 * Header kinds for the group listing, numbered 1 to 3 from None.
 */
namespace Alnetor.Core.Enums.SavingsGroups
{
    public enum GroupListingHeaderType
    {
        None = 1,
        DownloadingGroups,
        OfferDownloadResumption
    }
}
