/*
 * Declares a public Session holder and an internal login service built on it, with user and
 * trainer logins taking a misId.
 */
using Alnetor.Core.DataTransferObjects.Onboarding.Login;
using RENNOTIA.Mobile.HttpLib;
using System.Threading.Tasks;

namespace Alnetor.Core.Services.OnBoarding.Users
{
    public interface ISessionProvider
    {
        Session UserSession { get; set; }
    }

    //Login
    internal interface IUserService : ISessionProvider
    {
        Task<ServerResponse<LoginDto>> LoginAsync(string username, string clearTextPassword, int misId);
        Task<ServerResponse<LoginDto>> Login(string username, string clearTextPassword, int misId);
      
        /// <summary>
        /// trainerId defaults to 0 when omitted; the other overload accepts a Session instead of
        /// credentials.
        /// </summary>
        Task<ServerResponse<TrainerLoginDto>> TrainerLoginAsync(string username, string clearTextPassword, int misId, int trainerId=0);
        Task<ServerResponse<TrainerLoginDto>> TrainerLoginAsync(Session session);
    }
}
