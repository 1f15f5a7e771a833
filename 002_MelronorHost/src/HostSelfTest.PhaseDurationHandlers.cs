/*
 * Holds small FSharpFunc subclasses. Some test one value: a scan snapshot's phase state, or a
 * diagnostic's severity or code. The others wrap a curried F# function one argument at a time.
 * Each wrapper's Invoke applies its stored Inner to the argument and puts the resulting partial
 * application in the wrapper for the next argument, so a call such as
 * factory.Invoke(scenario).Invoke(value).Invoke(expects).Invoke(snapshots) walks down a chain of
 * classes until the last one returns Unit. The two factories start from CreateScenarioChecker and
 * build parallel chains that differ from the inner function only in taking FSharpList<string>
 * where it takes IEnumerable<string>. Predicates and factories keep no per-call state and are
 * shared through static Instance fields.
 */
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Runtime;

namespace Melronor.Host;

public static partial class HostSelfTest
{
    internal sealed partial class ScanListActionForwarder : FSharpFunc<FSharpList<ScanSnapshot>, Unit>
    {
        /// <summary>
        /// Last step of the StringBinderFactory chain: hands the snapshot list unchanged to Inner
        /// and returns whatever Inner returns.
        /// </summary>
        public override Unit Invoke(FSharpList<ScanSnapshot> snapshots)
        {
            return Inner.Invoke(snapshots);
        }
    }

    internal sealed class StringListSnapshotBinder : FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>
    {
        /// <summary>
        /// Inner takes IEnumerable&lt;string&gt;, while this class is typed to take
        /// FSharpList&lt;string&gt;. The list goes through unchanged because FSharpList&lt;T&gt;
        /// implements IEnumerable&lt;T&gt;.
        /// </summary>
        public FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>> Inner;

        internal StringListSnapshotBinder(FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<FSharpList<ScanSnapshot>, Unit> Invoke(FSharpList<string> expects)
        {
            // Inner is applied right away, so any work the inner function does on getting expects
            // happens here, not later when the snapshots arrive.
            var next = Inner.Invoke(expects);
            return new ScanListActionForwarder(next);
        }
    }

    /// <summary>
    /// Second step of the StringBinderFactory chain: takes one string and moves on to the expects
    /// list.
    /// </summary>
    internal sealed class StringListBinder : FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>>
    {
        public FSharpFunc<string, FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>> Inner;

        internal StringListBinder(FSharpFunc<string, FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>> Invoke(string value)
        {
            // Each call builds a new wrapper around its own partial application, so one
            // StringListBinder can be invoked with several strings and each result stays
            // independent.
            var next = Inner.Invoke(value);
            return new StringListSnapshotBinder(next);
        }
    }

    /// <summary>
    /// Entry point of the first chain. Invoking it with a scenario string yields a function that
    /// still needs a string, a string list and a snapshot list, in that order.
    /// </summary>
    internal sealed class StringBinderFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>>>
    {
        internal StringBinderFactory()
        {
        }

        public override FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>> Invoke(string scenario)
        {
            // The checker is wrapped rather than returned directly so the next argument is
            // declared as FSharpList<string> instead of the IEnumerable<string> the checker
            // accepts. For example, Invoke("s").Invoke("a").Invoke(list).Invoke(snaps) ends with
            // checker("s")("a")(list)(snaps).
            var checker = CreateScenarioChecker(scenario);
            return new StringListBinder(checker);
        }

        /// <summary>
        /// The factory holds no fields, so a single shared instance serves every caller.
        /// </summary>
        internal static readonly StringBinderFactory Instance = new StringBinderFactory();
    }

    internal sealed class DPhaseFinishedCheck : FSharpFunc<ScanSnapshot, bool>
    {
        internal DPhaseFinishedCheck()
        {
        }

        public override bool Invoke(ScanSnapshot s)
        {
            // The static string.Equals compares ordinally and case-sensitively, and gives false
            // rather than throwing when the phase value is null, so "finish" or a null entry both
            // count as not finished.
            return string.Equals(s.Phases["D"], "Finish");
        }

        /// <summary>
        /// Shared because the test keeps no state.
        /// </summary>
        internal static readonly DPhaseFinishedCheck Instance = new DPhaseFinishedCheck();
    }

    /// <summary>
    /// Final step of the name-then-duration chain: forwards the double to Inner.
    /// </summary>
    internal sealed class DurationHandler : FSharpFunc<double, Unit>
    {
        public FSharpFunc<double, Unit> Inner;

        internal DurationHandler(FSharpFunc<double, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(double value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class NamedDurationHandler : FSharpFunc<string, FSharpFunc<double, Unit>>
    {
        /// <summary>
        /// Curried function that takes a string and then a double.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<double, Unit>> Inner;

        internal NamedDurationHandler(FSharpFunc<string, FSharpFunc<double, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<double, Unit> Invoke(string name)
        {
            // The name is applied to Inner now; only the double is left for DurationHandler to
            // pass on.
            var next = Inner.Invoke(name);
            return new DurationHandler(next);
        }
    }

    internal sealed class ErrorSeverityTest : FSharpFunc<Diagnostic, bool>
    {
        internal ErrorSeverityTest()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // Ordinal comparison, so only the exact lowercase text matches; "Error" or a null
            // severity yields false.
            return string.Equals(d.Severity, "error");
        }

        internal static readonly ErrorSeverityTest Instance = new ErrorSeverityTest();
    }

    internal sealed class NotSuppressedCodeTest : FSharpFunc<Diagnostic, bool>
    {
        internal NotSuppressedCodeTest()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            // True for every diagnostic whose code is not exactly this text, including one whose
            // code is null, so a filter built on it drops only that one code.
            return !string.Equals(d.Code, "DS2-E018");
        }

        internal static readonly NotSuppressedCodeTest Instance = new NotSuppressedCodeTest();
    }

    /// <summary>
    /// Last stage of the string chains: passes the final string to Inner.
    /// </summary>
    internal sealed class StringActionHandler : FSharpFunc<string, Unit>
    {
        public FSharpFunc<string, Unit> Inner;

        internal StringActionHandler(FSharpFunc<string, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class PairedStringHandler : FSharpFunc<string, FSharpFunc<string, Unit>>
    {
        public FSharpFunc<string, FSharpFunc<string, Unit>> Inner;

        internal PairedStringHandler(FSharpFunc<string, FSharpFunc<string, Unit>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the second-to-last string and leaves one string for StringActionHandler.
        /// </summary>
        public override FSharpFunc<string, Unit> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new StringActionHandler(next);
        }
    }

    internal sealed class TripleStringHandler : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>
    {
        /// <summary>
        /// Curried function over three strings; each Invoke consumes one and hands the rest to the
        /// next wrapper.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>> Inner;

        internal TripleStringHandler(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, Unit>> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new PairedStringHandler(next);
        }
    }

    /// <summary>
    /// Accepts the int argument and then the three strings through TripleStringHandler.
    /// </summary>
    internal sealed class IntTripleStringHandler : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>> Inner;

        internal IntTripleStringHandler(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new TripleStringHandler(next);
        }
    }

    /// <summary>
    /// Outermost wrapper of a five-argument chain taking string, int, string, string, string, in
    /// that order.
    /// </summary>
    internal sealed class StringIntTripleStringHandler : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>>> Inner;

        internal StringIntTripleStringHandler(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Unit>>>> Invoke(string value)
        {
            // Applying the first string here fixes it for every later call made through the
            // returned IntTripleStringHandler.
            var next = Inner.Invoke(value);
            return new IntTripleStringHandler(next);
        }
    }

    /// <summary>
    /// Last step of the StringListBinderFactory chain, with the same forwarding as
    /// ScanListActionForwarder.
    /// </summary>
    internal sealed class SnapshotListCallback : FSharpFunc<FSharpList<ScanSnapshot>, Unit>
    {
        public FSharpFunc<FSharpList<ScanSnapshot>, Unit> Inner;

        internal SnapshotListCallback(FSharpFunc<FSharpList<ScanSnapshot>, Unit> inner)
        {
            Inner = inner;
        }

        public override Unit Invoke(FSharpList<ScanSnapshot> snapshots)
        {
            return Inner.Invoke(snapshots);
        }
    }

    internal sealed class StringListSnapshotHandler : FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>
    {
        public FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>> Inner;

        internal StringListSnapshotHandler(FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// The FSharpList is passed where Inner expects IEnumerable&lt;string&gt;. The returned
        /// function waits for the snapshot list.
        /// </summary>
        public override FSharpFunc<FSharpList<ScanSnapshot>, Unit> Invoke(FSharpList<string> expects)
        {
            var next = Inner.Invoke(expects);
            return new SnapshotListCallback(next);
        }
    }

    /// <summary>
    /// Second step of the StringListBinderFactory chain, built from the partial application
    /// returned by CreateScenarioChecker.
    /// </summary>
    internal sealed class EnumerableBinder : FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>>
    {
        public FSharpFunc<string, FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>> Inner;

        internal EnumerableBinder(FSharpFunc<string, FSharpFunc<IEnumerable<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new StringListSnapshotHandler(next);
        }
    }

    /// <summary>
    /// Builds the same argument order as StringBinderFactory (scenario, string, string list,
    /// snapshot list) from a separate set of classes.
    /// </summary>
    internal sealed class StringListBinderFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>>>
    {
        internal StringListBinderFactory()
        {
        }

        public override FSharpFunc<string, FSharpFunc<FSharpList<string>, FSharpFunc<FSharpList<ScanSnapshot>, Unit>>> Invoke(string scenario)
        {
            // The checker gets the scenario before any other argument is supplied.
            var checker = CreateScenarioChecker(scenario);
            return new EnumerableBinder(checker);
        }

        /// <summary>
        /// Stateless, so shared.
        /// </summary>
        internal static readonly StringListBinderFactory Instance = new StringListBinderFactory();
    }

    internal sealed class BoolHandler : FSharpFunc<bool, Unit>
    {
        public FSharpFunc<bool, Unit> Inner;

        internal BoolHandler(FSharpFunc<bool, Unit> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Forwards the second bool to Inner and completes the call.
        /// </summary>
        public override Unit Invoke(bool value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class BoolPairHandler : FSharpFunc<bool, FSharpFunc<bool, Unit>>
    {
        public FSharpFunc<bool, FSharpFunc<bool, Unit>> Inner;

        internal BoolPairHandler(FSharpFunc<bool, FSharpFunc<bool, Unit>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies the first bool, leaving a one-bool function for BoolHandler.
        /// </summary>
        public override FSharpFunc<bool, Unit> Invoke(bool value)
        {
            var next = Inner.Invoke(value);
            return new BoolHandler(next);
        }
    }

    internal sealed class DispatchPhaseFinishedTest : FSharpFunc<ScanSnapshot, bool>
    {
        internal DispatchPhaseFinishedTest()
        {
        }

        public override bool Invoke(ScanSnapshot s)
        {
            // Same test as DPhaseFinishedCheck but on the "Dispatch" phase entry. A missing or
            // differently cased value yields false.
            return string.Equals(s.Phases["Dispatch"], "Finish");
        }

        internal static readonly DispatchPhaseFinishedTest Instance = new DispatchPhaseFinishedTest();
    }

    internal sealed class IntHandler : FSharpFunc<int, Unit>
    {
        public FSharpFunc<int, Unit> Inner;

        internal IntHandler(FSharpFunc<int, Unit> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Last stage of the double-then-int chain.
        /// </summary>
        public override Unit Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class DoubleIntHandler : FSharpFunc<double, FSharpFunc<int, Unit>>
    {
        public FSharpFunc<double, FSharpFunc<int, Unit>> Inner;

        internal DoubleIntHandler(FSharpFunc<double, FSharpFunc<int, Unit>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, Unit> Invoke(double value)
        {
            // The double is applied to Inner now, and the int waits for IntHandler.
            var next = Inner.Invoke(value);
            return new IntHandler(next);
        }
    }

    internal sealed partial class IntDoubleIntApplierStage : FSharpFunc<int, FSharpFunc<double, FSharpFunc<int, Unit>>>
    {
        /// <summary>
        /// Curried function taking an int, then a double, then an int. After its first argument it
        /// has the same shape that DoubleIntHandler wraps.
        /// </summary>
        public FSharpFunc<int, FSharpFunc<double, FSharpFunc<int, Unit>>> Inner;

        /// <summary>
        /// Stores the function as given. Like the other wrappers, the field is public and can be
        /// replaced, and later calls use the new value.
        /// </summary>
        internal IntDoubleIntApplierStage(FSharpFunc<int, FSharpFunc<double, FSharpFunc<int, Unit>>> inner)
        {
            Inner = inner;
        }
    }
}
