/*
 * Makes typed server calls from an HttpCallArgsBuilder and returns a ServerResponse wrapping the
 * DTO. One overload adds an explicit root URL, and TResponse must be a DTO class with a
 * parameterless constructor.
 */
using Alnetor.Core.DataTransferObjects.Onboarding;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Api
{
    public interface IApiService
    {
        Task<ServerResponse<TResponse>> CallAsync<TResponse>(HttpCallArgsBuilder argsBuilder) where TResponse : class, IDtoBase, new();
        Task<ServerResponse<TResponse>> CallAsync<TResponse>(string rootUrl, HttpCallArgsBuilder argsBuilder) where TResponse : class, IDtoBase, new();
    }
}
