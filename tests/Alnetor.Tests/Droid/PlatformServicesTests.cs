/*
 * Checks that AndroidJsonConverter's IsJsonSerializationException accepts the exception thrown
 * when parsing malformed JSON and rejects an unrelated TimeoutException.
 */
using System;
using Alnetor.Droid.Services.Json;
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
    }
}
