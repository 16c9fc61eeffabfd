/*
 * Field definition in a private network category, with two links to the same category: CategoryId
 * takes the category's IdOnServer and PrivateNetworkId takes the category's own PrivateNetworkId.
 * Setting PrivateNetworkId also writes the unstored PnId, and setting IsDeleted rewrites
 * SystemStatus.
 */
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Extensions;
using SQLite.Net.Attributes;
using Alnetor.Core.Enums;

namespace Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks
{
    [ForeignKey(typeof(PrivateNetworkCategory),"CategoryId", true)]
    [ForeignKey(typeof(PrivateNetworkCategory),"PrivateNetworkId", true, "PrivateNetworkId")]
    public class PrivateNetworkScreenField : ScreenFieldBase, IPrivateNetworkScreenField
    {
        private int _privateNetworkId;
        private bool _isDeleted;

        public int PrivateNetworkId
        {
            get
            {
                return _privateNetworkId;
            }
            // Mirrors the value into PnId, so PnId matches PrivateNetworkId only when it is set
            // through this setter.
            set
            {
                _privateNetworkId = value;
                PnId = value;
            }
        }

        [Ignore]
        public override int PnId { get; set; }

        public override bool IsDeleted 
        {
            get 
            {
                return _isDeleted;
            }

            // true gives SystemStatus Deleted and false gives Approved; writing SystemStatus
            // directly afterwards can make the two disagree.
            set 
            {
                _isDeleted = value;

                if(!value)
                {
                    SystemStatus = (int)SystemStatuses.Approved;
                }
                else 
                {
                    SystemStatus = (int)SystemStatuses.Deleted;
                }
            }
        }
    }
}
