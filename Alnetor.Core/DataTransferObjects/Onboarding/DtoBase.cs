/*
 * Holds the result code, message and failure level shared by response objects.
 */
namespace Alnetor.Core.DataTransferObjects.Onboarding
{
    public abstract class DtoBase : IDtoBase
    {
        public int Result { get; set; }
        public string Message { get; set; }
        public int FailureLevel { get; set; }
    }
}
