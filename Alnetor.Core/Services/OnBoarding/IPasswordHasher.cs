/*
 * Turns a string into its offline hash string.
 */
namespace Alnetor.Core.Services.OnBoarding
{
    public interface IPasswordHasher
    {
        string GetOfflineHash(string stringToHash);
    }
}
