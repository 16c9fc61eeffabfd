/*
 * Decides whether a given exception counts as a JSON serialization exception.
 */
using System;

namespace Alnetor.Core.Services.Json
{
    public interface IJsonExceptionEvaluator
    {
        bool IsJsonSerializationException(Exception exception);
    }
}
