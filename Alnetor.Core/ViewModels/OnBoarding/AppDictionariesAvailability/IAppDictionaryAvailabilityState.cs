/*
 * Two settable flags: whether app dictionaries are available and whether they are syncing.
 */
namespace Alnetor.Core.ViewModels.OnBoarding.AppDictionariesAvailability
{
    public interface IAppDictionaryAvailabilityState
    {
        bool Available { get; set; }
        bool Syncing { get; set; }
    }
}
