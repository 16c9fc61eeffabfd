/*
 * Declares the login response: user, token, result and message. It repeats Result and Message
 * instead of extending IDtoBase.
 */
using Alnetor.Core.Database.Models.OnBoarding;

namespace Alnetor.Core.DataTransferObjects.Onboarding.Login
{
    public interface ILoginDto
    {
        IUser User { get; set; }
        string Token { get; set; }
        int Result { get; set; }
        string Message { get; set; }
    }
}
