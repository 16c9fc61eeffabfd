using Newtonsoft.Json;

namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    /// <summary>
    /// Gender settings
    /// </summary>
    /// <seealso cref="IAppDictionaryBase" />
    public class Gender : AppDictionaryBase, IAppDictionaryBase
    {
      
    }
}
