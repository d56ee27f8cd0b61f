// Stand-in for Mono.Android's Android.OS: the phone's main looper (UI thread), Bundle, PersistableBundle and Build.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("Device")]

namespace Android.OS
{
    // The phone's UI thread: the thread that called Prepare runs the posted actions in RunPending.
    internal static class MainLooper
    {
        sealed class Item { public TimeSpan Due; public long Seq; public Action Action; }

        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly List<Item> queue = new List<Item>();
        static long seq;
        static Thread uiThread;

        // Runs after every RunPending on the UI thread (the headless renderer's Appearing/Disappearing); true when it did anything.
        internal static Func<bool> AfterRun;

        internal static bool IsUiThread => Thread.CurrentThread == uiThread;

        internal static void Prepare()
        {
            // A new process: nothing of an earlier run (a Device.StartTimer still ticking) is queued.
            lock (queue)
                queue.Clear();
            uiThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
        }

        internal static void Post(Action a) => PostDelayed(a, TimeSpan.Zero);

        internal static void PostDelayed(Action a, TimeSpan delay)
        {
            lock (queue)
                queue.Add(new Item { Due = clock.Elapsed + (delay > TimeSpan.Zero ? delay : TimeSpan.Zero), Seq = ++seq, Action = a });
        }

        internal static TimeSpan? NextDue
        {
            get
            {
                lock (queue)
                {
                    if (queue.Count == 0)
                        return null;
                    var due = TimeSpan.MaxValue;
                    foreach (var item in queue)
                        if (item.Due < due)
                            due = item.Due;
                    var left = due - clock.Elapsed;
                    return left > TimeSpan.Zero ? left : TimeSpan.Zero;
                }
            }
        }

        // Runs, in order, the actions due when called (those they post wait for the next call); an exception
        // thrown by one leaves the rest queued, as it would crash the app on a phone.
        internal static bool RunPending()
        {
            long last;
            TimeSpan now;
            lock (queue) { last = seq; now = clock.Elapsed; }
            var ran = false;
            while (true)
            {
                Item next = null;
                lock (queue)
                {
                    foreach (var item in queue)
                        if (item.Due <= now && item.Seq <= last && (next == null || item.Due < next.Due || (item.Due == next.Due && item.Seq < next.Seq)))
                            next = item;
                    if (next == null)
                        break;
                    queue.Remove(next);
                }
                ran = true;
                next.Action();
            }
            return (AfterRun?.Invoke() ?? false) || ran;
        }

        // Posts the app's await continuations back to the looper.
        sealed class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLooper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Bundle
    {
    }

    public class PersistableBundle
    {
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }

    public static class Build
    {
        // The stand-in phone's serial number.
        public static string Serial { get; internal set; } = "SP1-000001";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; internal set; } = BuildVersionCodes.Tiramisu;
        }
    }
}
