/*
 * Deserialised version-check reply: a result code, a message, raw errors and a Content block with
 * an app version string, a numeric flag and a message.
 */
using Alnetor.Core.DataTransferObjects.Onboarding;
using Newtonsoft.Json;

namespace Alnetor.Core.Services.OnBoarding.Versioning
{
    public class VersioningResponse : IDtoBase
    {
        public int Result { get; set; }
        public string Message { get; set; }
        public object errors { get; set; }
        public Content content { get; set; }
    }

    public class Content
    {
        public string appVersion { get; set; }
        public int flag { get; set; }
        public string message { get; set; }
    }
}
