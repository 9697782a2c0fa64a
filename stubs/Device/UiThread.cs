// Stand-in for the phone's UI thread: a looper that pumps posted work and knows when the app is idle.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace talreZa.Commerce.Device
{
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Work, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;
        private int _pending;
        private int _operations;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == _thread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception exception)
                    {
                        error = exception;
                    }
                    done.Set();
                }, null);
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override SynchronizationContext CreateCopy() => this;

        public T Invoke<T>(Func<T> work)
        {
            T result = default;
            Send(_ => result = work(), null);
            return result;
        }

        // Idle: nothing queued and no async void work outstanding (or only work waiting for the user), for a short settle time.
        public void WaitIdle(Func<bool> waitingForUser, int timeoutMs = 30000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                if (Volatile.Read(ref _pending) > 0 || (Volatile.Read(ref _operations) > 0 && !waitingForUser()))
                {
                    quietSince = DateTime.UtcNow;
                }
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds > 150)
                {
                    return;
                }
                Thread.Sleep(10);
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (work, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work(state);
                }
                catch (Exception exception)
                {
                    // A callback that throws is written to the console here and the loop keeps
                    // running, whereas an unhandled exception on a real phone's UI thread ends the
                    // app.
                    Console.WriteLine("! " + exception.GetType().Name + ": " + exception.Message);
                    Console.Error.WriteLine(exception);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }
}
