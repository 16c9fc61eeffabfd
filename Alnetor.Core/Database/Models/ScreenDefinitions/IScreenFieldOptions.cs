/*
 * Declares an option value linked to a screen field by ScreenFieldId.
 */
namespace Alnetor.Core.Database.Models.ScreenDefinitions
{
    public interface IScreenFieldOptions: IDbModelsBase
    {        
        int ScreenFieldId { get; set; }        
        string Value { get; set; }
    }
}
