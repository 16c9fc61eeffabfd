/*
 * Combines the two HttpLib helper interfaces it extends into one type and adds no members of its
 * own.
 */
using RENNOTIA.Mobile.HttpLib.Helpers;

namespace Alnetor.Core.Services.Json
{
    public interface ICoreJsonService : IJsonConverter, IJsonExceptionEvaluator
    {
    }
}
