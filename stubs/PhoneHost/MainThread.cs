// Phone stand-in: the phone's main (UI) thread, a work queue with a SynchronizationContext on it, so that
// Device.BeginInvokeOnMainThread, timers and await continuations of the app all run there, one at a time.
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using System.Threading;
using System.Threading.Tasks;

namespace PhoneHost
{
    public sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<(Action Work, bool Tick)> queue = new BlockingCollection<(Action, bool)>();
        readonly Thread thread;
        readonly MeterListener http = new MeterListener();
        long lastWork = Environment.TickCount64;
        long busy;
        long requests;

        /// <summary>Called with every exception that escapes a work item (a crash on a real phone).</summary>
        public Action<Exception> Error;

        /// <summary>Called on the main thread after every work item that was not an animation tick.</summary>
        public Action AfterWork;

        public MainThread()
        {
            // HttpClient reports its requests in flight; the phone counts them as pending work.
            http.InstrumentPublished = (instrument, listener) =>
            {
                if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                {
                    listener.EnableMeasurementEvents(instrument);
                }
            };
            http.SetMeasurementEventCallback<long>((i, value, tags, state) => Interlocked.Add(ref requests, value));
            http.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "phone-main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public void Post(Action work, bool tick = false)
        {
            if (!tick)
            {
                Interlocked.Increment(ref busy);
            }
            try
            {
                queue.Add((work, tick));
            }
            catch (InvalidOperationException)
            {
                // The phone was switched off; late timers and continuations are dropped.
            }
        }

        /// <summary>Stops the loop once the queued work has run.</summary>
        public void Stop()
        {
            queue.CompleteAdding();
            http.Dispose();
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs a function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() =>
        {
            action();
            return 0;
        });

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (work, tick) in queue.GetConsumingEnumerable())
            {
                Run(work);
                if (!tick)
                {
                    Run(AfterWork);
                    Interlocked.Exchange(ref lastWork, Environment.TickCount64);
                    Interlocked.Decrement(ref busy);
                }
            }
        }

        void Run(Action work)
        {
            try
            {
                work?.Invoke();
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
            }
        }

        /// <summary>
        /// Waits (off the main thread) until nothing is queued, no HTTP request is in flight and no work
        /// has run for <paramref name="quietMs"/>; gives up after <paramref name="maxMs"/>.
        /// </summary>
        public bool Settle(int quietMs, int maxMs)
        {
            var end = Environment.TickCount64 + maxMs;
            while (Environment.TickCount64 < end)
            {
                if (Interlocked.Read(ref busy) == 0 && Interlocked.Read(ref requests) <= 0
                    && Environment.TickCount64 - Interlocked.Read(ref lastWork) >= quietMs)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }
    }
}
