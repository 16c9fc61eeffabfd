/*
 * Declares a standard field value whose screen is exposed both as the ScreenType enum and as the
 * raw int ScreenType.
 */
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Enums.Screens;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    public interface IStandardDefinedField : IDbModelsBase
    {
        int GroupDataDataFieldId { get; set; }
        ScreenType ScreenTypeEnum { get; set; }
        int ScreenType { get; set; }
        int GroupDataId { get; set; }
        int FieldId { get; set; }
        string Value { get; set; }
    }
}
