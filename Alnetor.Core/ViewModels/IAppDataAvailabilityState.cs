namespace Alnetor.Core.ViewModels
{
    /// <summary>
    /// the state of local database of the objects to be downloaded in
    /// appdictionaries syncing, questions syncing, Trainers syncing
    /// </summary>
    public interface IAppDataAvailabilityState
    {
        /// <summary>
        /// Available and Syncing are separate flags, so both can be true during a refresh.
        /// </summary>
        bool Available { get; set; }
        bool Syncing { get; set; }
    }
}
