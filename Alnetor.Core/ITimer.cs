/*
 * Declares one method, SetTimerOut, which takes an Action callback.
 */
using System;

namespace Alnetor.Core
{
    public interface ITimer
    {
        void SetTimerOut(Action callback);
    }
}
