/*
 * Supplies build settings as static read-only properties: the service root address, relative
 * endpoint paths, a debug flag and two location timeouts. Only RootUrl reads anything at run time;
 * every other property returns a constant.
 */
using Alnetor.Core.Extensions;

namespace Alnetor.Core.Config
{
    public class BuildSpecificVars
    {
        
        
        /// <summary>
        /// Reads the ALNETOR_ROOT_URL environment variable on every access, so a changed variable
        /// shows on the next read; when it is unset the built-in default is returned.
        /// </summary>
        public static string RootUrl
        {
            get
            {
                return System.Environment.GetEnvironmentVariable("ALNETOR_ROOT_URL") ?? "http://mis.portal.example:8006/";
            }
        }

        public static string MisSync
        {
            get
            {
                return "MisInformation/getMisList/v2";
            }
        }

        public static string Login
        {
            get
            {
                return "Authentication/login/v2";
            }
        }

        public static string FetchTrainers
        {
            get
            {
                return "LegacyTrainers/getTrainers/v2";
            }
        }

        public static string Verify
        {
            get
            {
                return "versioning";
            }
        }

        public static bool IsDebug
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Evaluates to 120000, four times the iOS value of 30000.
        /// </summary>
        public static int AndroidLocationTimeout
        {
            get
            {
                return 2*60*1000;
            }
        }

        public static int IOSLocationTimeout
        {
            get
            {
                return 30 * 1000;
            }
        }
    }
}
