/*
 * Abstracts a container that resolves services, restricted to reference types.
 */
namespace Alnetor.Core.InversionOfControl
{
    public interface IIocWrapper
    {
        TService Resolve<TService>() where TService : class;
    }
}
