namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    /// <seealso cref="Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries.AppDictionaryBase" />
    public class GroupStatus : AppDictionaryBase
    {
    }
}
