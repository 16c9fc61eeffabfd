/*
 * One selectable value of a screen field. Both foreign keys use ScreenFieldId with
 * ObtainValueFromParent true and parent field IdOnServer, one naming StandardScreenDataField and
 * the other PrivateNetworkScreenField as parent. ScreenType is the stored integer form of
 * ScreenTypeEnum, cast without checks.
 */
using Alnetor.Core.Database.Attributes;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen;
using Alnetor.Core.Enums.Screens;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.ScreenDefinitions
{
    [ForeignKey(typeof(StandardScreenDataField),"ScreenFieldId", true)]
    [ForeignKey(typeof(PrivateNetworkScreenField),"ScreenFieldId", true)]
    public class ScreenFieldOptions : DbModelsBase, IScreenFieldOptions
    {
        public int ScreenFieldId { get; set; }

        public string Value { get; set; }

        [Ignore]
        public ScreenType ScreenTypeEnum { get; set; }

        public int ScreenType 
        {
            get 
            {
                return (int)ScreenTypeEnum;
            }
            set 
            {
                ScreenTypeEnum = (ScreenType)value;
            }
        }
    }
}
