// Stand-in for Android: Android.OS (Bundle as a dictionary, the main looper that runs all UI work on
// one thread, Handler posting to it, the SDK level).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private T Get<T>(string key, T fallback = default(T)) => _values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutStringArray(string key, string[] value) => _values[key] = value;
        public string GetString(string key) => Get<string>(key);
        public int GetInt(string key) => Get<int>(key);
        public bool GetBoolean(string key) => Get<bool>(key);
        public string[] GetStringArray(string key) => Get<string[]>(key);
    }

    /// <summary>
    /// The UI thread's message queue, also the SynchronizationContext of that thread, so awaits in UI
    /// code come back to it. Pump runs the queue until the app is idle: nothing queued and no async
    /// void work (a command, an event handler) still running.
    /// </summary>
    public class Looper : SynchronizationContext
    {
        public static Looper MainLooper { get; } = new Looper();

        private readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        private int _operations;
        private Thread _thread;

        public bool IsCurrentThread => _thread == Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
                Monitor.PulseAll(_queue);
            }
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread)
                d(state);
            else
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Post(_ =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    }, null);
                    done.Wait();
                    if (error != null)
                        throw error;
                }
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            lock (_queue) Monitor.PulseAll(_queue);
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs posted work on the calling thread (which becomes the UI thread) until idle.</summary>
        public void Pump(int settleMilliseconds = 100, int timeoutMilliseconds = 60000)
        {
            _thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (DateTime.UtcNow < deadline)
            {
                (SendOrPostCallback, object) item;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        // async work still running (a server call) gets longer to post its result
                        if (!Monitor.Wait(_queue, Volatile.Read(ref _operations) > 0 ? 3000 : settleMilliseconds))
                            return;
                        continue;
                    }
                    item = _queue.Dequeue();
                }
                item.Item1(item.Item2);
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        public bool Post(Java.Lang.IRunnable runnable)
        {
            Looper.MainLooper.Post(runnable.Run);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                Looper.MainLooper.Post(runnable.Run);
            }, null, delayMillis, Timeout.Infinite);
            return true;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; } = BuildVersionCodes.N;
        }
    }
}
