/*
 * Gives a service a settable Resolver for looking up other services.
 */
using Alnetor.Core.InversionOfControl;

namespace Alnetor.Core.Services
{
    public interface IServicesBase
    {
        IIocWrapper Resolver { get; set; }
    }
}
