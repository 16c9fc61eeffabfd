/*
 * Declares an integer Id and a Name, both settable.
 */
namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    public interface IAppDictionaryBase
    {
        int Id { get; set; }
        string Name { get; set; }
    }
}
