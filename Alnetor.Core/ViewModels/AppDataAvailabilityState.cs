/*
 * Holds whether app data is available and whether it is syncing; GetNewState returns a fresh
 * instance and ignores this one's values.
 */
namespace Alnetor.Core.ViewModels
{
    public class AppDataAvailabilityState : IAppDataAvailabilityState
    {
        public bool Available { get; set; }

        public bool Syncing { get; set; }

        internal AppDataAvailabilityState GetNewState(bool available, bool syncing)
        {
            return new AppDataAvailabilityState { Syncing = syncing, Available = available };
        }
    }
}
