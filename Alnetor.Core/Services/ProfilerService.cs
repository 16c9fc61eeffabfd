/*
 * Times a block of code as an IDisposable. Construction records the caller's member, file and line
 * and starts a stopwatch. Dispose records the elapsed time and passes the filled
 * ProfilingInformation to the given log target.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Alnetor.Core.Services.Models;

namespace Alnetor.Core.Services
{
    public class ProfilerService : IDisposable
    {
        private Stopwatch _stopWatch;

        private Expression<Action<ProfilingInformation>> _logTarget;
        private ProfilingInformation _profilingInfo;

        public ProfilerService(Expression<Action<ProfilingInformation>> logTarget,
                               string tag,
                               [CallerMemberName]string memberName = "",
                               [CallerFilePath]string sourceFilePath = "",
                               [CallerLineNumber]int sourceLineNumber = 0)
        {
            _profilingInfo = new ProfilingInformation();
            _profilingInfo.MemberName = memberName;
            _profilingInfo.SourceFilePath = sourceFilePath;
            _profilingInfo.SourceLineNumber = sourceLineNumber;
            _profilingInfo.Tag = tag;

            _logTarget = logTarget;

            _stopWatch = new Stopwatch();
            _stopWatch.Start();
        }

        public void Dispose()
        {
            // Elapsed is read before the expression is compiled, so compile time is not counted in
            // Duration; the expression is compiled again on every Dispose.
            _profilingInfo.Duration = _stopWatch.Elapsed;
            _logTarget.Compile().Invoke(_profilingInfo);

            _stopWatch.Stop();
            // Because the stopwatch is set to null here, Dispose must run only once.
            _stopWatch = null;
        }
    }
}
