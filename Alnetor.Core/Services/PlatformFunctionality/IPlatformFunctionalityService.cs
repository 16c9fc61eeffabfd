/*
 * Platform services for shared code: connectivity, active language, OS version checks, platform
 * identity, a callback timer through SetTimeOut and DisableTimer, on-demand permission support and
 * a settable LocationHelper.
 */
using Alnetor.Core.Enums;
using System;

namespace Alnetor.Core.Services.PlatformFunctionality
{
    public interface IPlatformFunctionalityService
    {
        bool ConnectionExists { get; }
        string ActiveLanguage { get; }
        bool CheckSystemVersion(int major, int minor);
        Platforms Platform { get; }
        ILocationHelper LocationHelper { get; set; }
        void SetTimeOut(Action callback, double timeout);
        void DisableTimer();
        bool SupportsOnDemandPermissions { get; }
    }
}
