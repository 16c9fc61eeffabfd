/*
 * Holds whether an app dictionary is available and whether it is syncing.
 */
namespace Alnetor.Core.ViewModels.OnBoarding.AppDictionariesAvailability
{
    public class AppDictionaryAvailabilityState : IAppDictionaryAvailabilityState
    {
        public bool Available { get; set; }
        public bool Syncing { get; set; }

        /// <summary>
        /// Builds a separate instance from the arguments alone, leaving this one's values
        /// unchanged.
        /// </summary>
        internal AppDictionaryAvailabilityState GetNewState(bool available, bool syncing)
        {
            return new AppDictionaryAvailabilityState
            {           
                Syncing = syncing,
                Available = available
            };
        }
    }
}
