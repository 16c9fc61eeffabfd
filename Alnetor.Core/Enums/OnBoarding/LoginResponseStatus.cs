/*
 * Login outcomes, from Success (1) to InvalidCredentials (4).
 */
namespace Alnetor.Core.Enums.OnBoarding
{
    public enum LoginResponseStatus
    {
        Success = 1,
        NoConnection,
        ErrorOccured,
        InvalidCredentials 
    }
}
