using System;
using Alnetor.Droid.Services.Json;
using Alnetor.Droid.Services.OnBoarding;
using Xunit;

namespace Alnetor.Tests.Droid
{
    public class PlatformServicesTests
    {
        [Fact]
        public void OnlyJsonErrorsCountAsJsonErrors()
        {
            var converter = new AndroidJsonConverter();
            var jsonError = Record.Exception(() => converter.DeserializeObject<int[]>("{ not json"));

            Assert.True(converter.IsJsonSerializationException(jsonError));
            Assert.False(converter.IsJsonSerializationException(new TimeoutException()));
        }

        [Fact]
        public void OfflineHashIsTheServersLowercaseHexSha256OfUtf8()
        {
            Assert.Equal("a6bd5489c1154907d7858ecd70a2feac17159100aaef51e8d56cdd3cfd1790de", new PasswordHasher().GetOfflineHash("amina#2siri€"));
        }
    }
}
