/*
 * Declares a screen category record with a Name.
 */
namespace Alnetor.Core.Database.Models.ScreenDefinitions
{
    public interface IScreenCategory : IDbModelsBase
    {
        string Name { get; set; }
    }
}
