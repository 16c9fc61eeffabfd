/*
 * Holds names and values for stored settings; InitialSyncSuccess gives a different key for each
 * signed-in user.
 */
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.OnBoarding.Users;

namespace Alnetor.Core.Config
{
    public class SettingKeys
    {
        public static string Fail = "0";
        public static string Success = "1";

        /// <summary>
        /// Resolves IUserService on every read and appends the session's LocalUserId, so the
        /// service must be registered and a session present.
        /// </summary>
        public static string InitialSyncSuccess
        {
            get
            {
                return "InitialSyncSuccess" + Ioc.Resolve<IUserService>().UserSession.LocalUserId.ToString();
            }
        }

        public static string AllowGPSLocation
        {
            get
            {
                return "AllowGPSLocation";
            }
        }

    }
}
