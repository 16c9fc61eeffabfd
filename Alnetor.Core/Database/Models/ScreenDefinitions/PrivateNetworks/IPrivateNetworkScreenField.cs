/*
 * Declares a record tying a PrivateNetworkId to a screen type, held both as a ScreenType enum and
 * as an int.
 */
using Alnetor.Core.Enums.Screens;

namespace Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks
{
    public interface IPrivateNetworkScreenField : IDbModelsBase
    {
        ScreenType ScreenFieldTypeEnum { get; set; }
        int ScreenType { get; set; }
        int PrivateNetworkId { get; set; }
    }
}
