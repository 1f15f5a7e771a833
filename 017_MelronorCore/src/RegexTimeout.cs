using System;

namespace Melronor.Core;

/// <summary>Regex timeout wrapper for ReDoS protection.</summary>
public sealed class RegexTimeout
{
    /// <summary>
    /// Execute an action with a timeout.
    /// Returns <c>true</c> if the action completed within the allowed time, <c>false</c> otherwise.
    /// Negative timeouts are treated as zero (immediate timeout).
    /// </summary>
    public static bool executeWithTimeout(double timeoutSeconds, Func<bool> action)
    {
        if (action is null)
            throw new ArgumentNullException(nameof(action));

        // .NET Task.Wait treats negative millisecondsTimeout as "wait indefinitely",
        // which breaks the documented contract that negative == immediate timeout (false).
        if (timeoutSeconds < 0)
            return false;

        // The task is not cancelled on timeout and keeps running in the background after false is
        // returned.
        var task = System.Threading.Tasks.Task.Run<bool>(action);
        // A zero timeout still gives the task a single check, so an action that has already
        // finished can return true.
        bool completed = task.Wait(TimeSpan.FromSeconds(timeoutSeconds));
        return completed;
    }
}
