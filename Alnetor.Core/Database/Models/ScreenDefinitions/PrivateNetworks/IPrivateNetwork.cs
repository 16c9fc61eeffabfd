/*
 * Declares a private network record that adds only a Name.
 */
namespace Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks
{
    public interface IPrivateNetwork : IDbModelsBase
    {        
        string Name { get; set; }
    }    
}
