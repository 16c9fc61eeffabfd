/*
 * Role dictionary entry type that adds no members to AppDictionaryBase.
 */
namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    public class Roles : AppDictionaryBase
    {
    }
}
