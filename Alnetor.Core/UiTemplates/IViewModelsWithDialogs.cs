/*
 * Marks a view model that carries a settable ICoreDialogs instance.
 */
namespace Alnetor.Core.UiTemplates
{
    public interface IViewModelsWithDialogs
    {
        ICoreDialogs CoreDialogs { get; set; }
    }
}
