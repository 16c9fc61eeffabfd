/*
 * Extends the shared result fields with a User record and a Token string for login responses.
 */
using Newtonsoft.Json;

using Alnetor.Core.Database.Models.OnBoarding;

namespace Alnetor.Core.DataTransferObjects.Onboarding.Login
{
    internal class LoginDto : DtoBase
    {
        

        public User User { get; set; }
        public string Token { get; set; }
    }
}
