/*
 * Runs an async delegate to completion from synchronous code: the shared factory starts it on the
 * thread pool, Unwrap gives back the delegate's own task, and the caller blocks until that task
 * ends with a result or an exception.
 */
using System;
using System.Runtime;
using System.Threading;

namespace Alnetor.Core.Services
{
    using System;
    using System.Threading.Tasks;

    public static class AsyncHelper
    {
        private static readonly TaskFactory MyTaskFactory = new TaskFactory(CancellationToken.None,
            TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);
                
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // GetAwaiter().GetResult() rethrows the task's own exception instead of wrapping it in
            // an AggregateException.
            return
                MyTaskFactory.StartNew(func)
                    .Unwrap()
                    .GetAwaiter()
                    .GetResult();
        }
        
        public static void RunSync(Func<Task> func)
        {
            try
            {
                MyTaskFactory.StartNew(func)
                    .Unwrap()
                    .GetAwaiter()
                    .GetResult();
            }
            catch (Exception e)
            {
                throw e;
            }
           
        }
    }
}
