/*
 * Holds shared timing values: a 500 ms poll interval, a 30-minute lease and a mutable tick
 * counter.
 */
using System;
using System.Diagnostics;

namespace Serialization;

internal static class Timeouts
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimeSpan PollInterval;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TimeSpan LeaseDuration;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int TickCount;

    /// <summary>
    /// Runs once before Timeouts is first used, setting both read-only intervals.
    /// </summary>
    static Timeouts()
    {
        PollInterval = TimeSpan.FromMilliseconds(500.0);
        LeaseDuration = TimeSpan.FromMinutes(30.0);
    }
}
