/*
 * Declares the Result code and Message that ISyncingDto builds on.
 */
namespace Alnetor.Core.DataTransferObjects.Onboarding
{
    public interface IDtoBase
    {
        int Result { get; set; }
        string Message { get; set; }
    }
}
