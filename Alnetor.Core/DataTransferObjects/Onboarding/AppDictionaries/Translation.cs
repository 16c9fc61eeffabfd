/*
 * Dictionary entry holding one text for each of five languages, each as its own string property.
 */
using Alnetor.Core.Database.Attributes;

namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    public class Translation : AppDictionaryBase
    {
        public string English { get; set; }

        public string french { get; set; }

        public string spanish { get; set; }

        public string portuguese { get; set; }

        public string swahili { get; set; }
    }
}
