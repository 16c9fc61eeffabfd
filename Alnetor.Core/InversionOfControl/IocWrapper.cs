/*
 * Default IIocWrapper that forwards each lookup to Mvx.Resolve; the method is virtual so
 * subclasses can override it.
 */
namespace Alnetor.Core.InversionOfControl
{
    public class IocWrapper : IIocWrapper
    {
        public virtual TService Resolve<TService>()
            where TService : class
        {
            return MvvmCross.Platform.Mvx.Resolve<TService>();
        }
        
    }
}
