/*
 * Small F# function objects nested in HostStateModule, each doing one step that can be passed
 * wherever an FSharpFunc is expected. They fall into four groups: curried adapters that take
 * string (or int and double) arguments one at a time, numeric and character predicates, selectors
 * and matchers over IrWork and IrMutex, and readers that turn JSON entries or an asset id into F#
 * options. The curried adapters chain together: each Invoke applies its wrapped function to one
 * argument and wraps the partial result in the next class, until a forwarder returns the final
 * value. Classes without captured state expose one shared Instance, while matchers and the target
 * predicate keep the values they compare against in fields set by their constructors.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

#nullable enable

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        internal sealed partial class CurriedStringFuncFifteen : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Two-argument string function wrapped by this stage; it stays null until the
            /// constructor sets it, and Invoke would then throw.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedStringFuncFifteen(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies Inner to the first string and wraps the one-argument result in
            /// StringForwarder3; for an Inner that joins a and b, Invoke("x") then Invoke("y")
            /// returns "xy", the same as calling Inner directly.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringForwarder3(next);
            }
        }

        /// <summary>
        /// Outermost stage of a three-string chain: Invoke consumes one argument and hands back
        /// CurriedStringFuncFifteen, which hands back StringForwarder3, so the string is produced
        /// only after the third argument.
        /// </summary>
        internal sealed class ThreeStepStringCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal ThreeStepStringCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                // Partial application of the wrapped function; the first argument is already
                // applied here and is not applied again by later stages.
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
                return new CurriedStringFuncFifteen(next);
            }
        }

        /// <summary>
        /// Last link of the chains built by CurriedStringFuncFifteen and StringCurryStage; it adds
        /// nothing beyond calling Inner with the final string.
        /// </summary>
        internal sealed class StringForwarder3 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringForwarder3(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-step shape as CurriedStringFuncFifteen and also ends in StringForwarder3, so
        /// both chains give the same result as calling Inner directly.
        /// </summary>
        internal sealed class StringCurryStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringForwarder3(next);
            }
        }

        /// <summary>
        /// Final stage of the CurryStringAdapter chain; returns Inner's result unchanged.
        /// </summary>
        internal sealed class StringPassThrough2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringPassThrough2(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-string adapter whose partial result is wrapped in StringPassThrough2.
        /// </summary>
        internal sealed class CurryStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurryStringAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringPassThrough2(next);
            }
        }

        /// <summary>
        /// Final stage of the CurryChainAdapter chain; forwards the last string to Inner.
        /// </summary>
        internal sealed class StringIdentity2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringIdentity2(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-string adapter ending in StringIdentity2; like the other adapters, it works only
        /// while Inner is non-null.
        /// </summary>
        internal sealed class CurryChainAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurryChainAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringIdentity2(next);
            }
        }

        /// <summary>
        /// Accepts a double only when it is a real number whose magnitude is at most 10000.0, with
        /// the bound inclusive.
        /// </summary>
        internal sealed class WithinLimitPredicate : FSharpFunc<double, bool>
        {
            internal WithinLimitPredicate()
            {
            }

            public override bool Invoke(double v)
            {
                // Worked cases: 10000.0 and -9999.5 pass, 10000.01 fails, and NaN and both
                // infinities fail at the first two checks.
                return !double.IsNaN(v) && !double.IsInfinity(v) && Math.Abs(v) <= 10000.0;
            }

            /// <summary>
            /// One shared instance is enough because the predicate holds no state.
            /// </summary>
            internal static readonly WithinLimitPredicate Instance = new WithinLimitPredicate();
        }

        /// <summary>
        /// Same test as WithinLimitPredicate without the magnitude bound, so 1e300 passes while NaN
        /// and infinities fail.
        /// </summary>
        internal sealed class FinitePredicate : FSharpFunc<double, bool>
        {
            internal FinitePredicate()
            {
            }

            public override bool Invoke(double v)
            {
                return !double.IsNaN(v) && !double.IsInfinity(v);
            }

            internal static readonly FinitePredicate Instance = new FinitePredicate();
        }

        internal sealed class WorkSystemNameSelector : FSharpFunc<IrWork, string>
        {
            internal WorkSystemNameSelector()
            {
            }

            /// <summary>
            /// Projects each work item to its SystemName, for grouping or listing by system.
            /// </summary>
            public override string Invoke(IrWork w) => w.SystemName;

            internal static readonly WorkSystemNameSelector Instance = new WorkSystemNameSelector();
        }

        internal sealed class StringPassThroughB : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringPassThroughB(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-string adapter ending in StringPassThroughB.
        /// </summary>
        internal sealed class StringCurryAdapterC : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapterC(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringPassThroughB(next);
            }
        }

        /// <summary>
        /// Accepts only digits and lowercase a to f, so 'A' to 'F' fail; checking every character
        /// of "3fa9" succeeds, while "3FA9" fails at 'F'.
        /// </summary>
        internal sealed class HexDigitPredicate3 : FSharpFunc<char, bool>
        {
            internal HexDigitPredicate3()
            {
            }

            public override bool Invoke(char c)
            {
                if (c >= '0' && c <= '9')
                {
                    return true;
                }
                return c >= 'a' && c <= 'f';
            }

            internal static readonly HexDigitPredicate3 Instance = new HexDigitPredicate3();
        }

        /// <summary>
        /// Two-argument closure that keeps the SHA it tests for; because it derives from the
        /// optimized closure base, both arguments can be passed in one Invoke call.
        /// </summary>
        internal sealed class ShaSetMembership : OptimizedClosures.FSharpFunc<string, FSharpSet<string>, bool>
        {
            public string Sha;

            internal ShaSetMembership(string sha)
            {
                Sha = sha;
            }

            /// <summary>
            /// The first (string) argument is ignored; the result depends only on whether Sha is a
            /// member of the given F# set.
            /// </summary>
            public override bool Invoke(string _, FSharpSet<string> shaSet)
            {
                return SetModule.Contains<string>(Sha, shaSet);
            }
        }

        /// <summary>
        /// Keeps only the JSON entries for which ParsePoseArrays gives null.
        /// </summary>
        internal sealed class NullJsonEntryFilter : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
        {
            internal NullJsonEntryFilter()
            {
            }

            public override bool Invoke(KeyValuePair<string, JsonNode> kvp)
            {
                // Casting to object makes this a plain reference test against null rather than any
                // overloaded equality.
                return (object)ParsePoseArrays(kvp.Value) == null;
            }

            internal static readonly NullJsonEntryFilter Instance = new NullJsonEntryFilter();
        }

        /// <summary>
        /// Turns an asset id into the JSON object returned by HostLibrary.mcpGet, or None when that
        /// call reports an error.
        /// </summary>
        internal sealed class AssetQueryBuilder : FSharpFunc<string, FSharpOption<JsonObject>>
        {
            internal AssetQueryBuilder()
            {
            }

            public override FSharpOption<JsonObject> Invoke(string assetId)
            {
                // The request body is {"id": assetId, "includeDs2Source": false}, and it is passed
                // to mcpGet wrapped in Some.
                var query = new JsonObject();
                query["id"] = JsonValue.Create(assetId);
                query["includeDs2Source"] = JsonValue.Create(false);
                FSharpResult<JsonObject, Tuple<string, string>> result = HostLibrary.mcpGet(FSharpOption<JsonObject>.Some(query));
                // The error tuple of two strings is discarded here, so callers see only None and
                // get no detail about the failure.
                if (result.IsError)
                {
                    return null;
                }
                return FSharpOption<JsonObject>.Some(result.ResultValue);
            }

            /// <summary>
            /// One shared instance, since each call builds its own query object.
            /// </summary>
            internal static readonly AssetQueryBuilder Instance = new AssetQueryBuilder();
        }

        /// <summary>
        /// Reads one JSON entry as a (key, double) pair, giving None instead of throwing when the
        /// value cannot be read as a number.
        /// </summary>
        internal sealed class NumericEntryReader : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, double>>>
        {
            internal NumericEntryReader()
            {
            }

            public override FSharpOption<Tuple<string, double>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                // A JSON null is held as a null JsonNode, so an entry like "x": null gives None
                // here before GetValue is reached.
                if (kv.Value == null)
                {
                    return null;
                }
                try
                {
                    // GetValue<double> throws for arrays, objects and non-numeric values, and the
                    // catch below turns that into None; {"a": 1.5} gives Some("a", 1.5), while
                    // {"a": "abc"} gives None.
                    return FSharpOption<Tuple<string, double>>.Some(new Tuple<string, double>(kv.Key, kv.Value.GetValue<double>()));
                }
                catch (Exception)
                {
                    return null;
                }
            }

            internal static readonly NumericEntryReader Instance = new NumericEntryReader();
        }

        internal sealed class WorkSystemNameMatcher : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// The system name to match, captured when the closure is built.
            /// </summary>
            public string sysName;

            internal WorkSystemNameMatcher(string sysName)
            {
                this.sysName = sysName;
            }

            public override bool Invoke(IrWork w)
            {
                // string.Equals is ordinal and case-sensitive, so "Line1" does not match "line1",
                // and two nulls count as equal.
                return string.Equals(w.SystemName, sysName);
            }
        }

        internal sealed class StringPassThroughC : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringPassThroughC(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-string adapter ending in StringPassThroughC.
        /// </summary>
        internal sealed class StringCurryAdapterD : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapterD(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringPassThroughC(next);
            }
        }

        internal sealed class SingleStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal SingleStringForwarder(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of the StringCurryAdapterF chain; after the second argument it returns
        /// SingleStringForwarder, which applies the third.
        /// </summary>
        internal sealed class StringCurryAdapterE : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapterE(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new SingleStringForwarder(next);
            }
        }

        /// <summary>
        /// Three-string chain: StringCurryAdapterF, then StringCurryAdapterE, then
        /// SingleStringForwarder, each consuming one argument in order.
        /// </summary>
        internal sealed class StringCurryAdapterF : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringCurryAdapterF(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
                return new StringCurryAdapterE(next);
            }
        }

        /// <summary>
        /// Same reading rules as NumericEntryReader: a null value or any exception from
        /// GetValue&lt;double&gt; gives None, and otherwise it gives the key paired with the
        /// number.
        /// </summary>
        internal sealed class NumericValueReader : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, double>>>
        {
            internal NumericValueReader()
            {
            }

            public override FSharpOption<Tuple<string, double>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                if (kv.Value == null)
                {
                    return null;
                }
                try
                {
                    return FSharpOption<Tuple<string, double>>.Some(new Tuple<string, double>(kv.Key, kv.Value.GetValue<double>()));
                }
                catch (Exception)
                {
                    return null;
                }
            }

            internal static readonly NumericValueReader Instance = new NumericValueReader();
        }

        internal sealed class WorkIdPairSelector : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal WorkIdPairSelector()
            {
            }

            /// <summary>
            /// Pairs each work with its Id so a sequence of works can be keyed by Id.
            /// </summary>
            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                return new Tuple<string, IrWork>(w.Id, w);
            }

            internal static readonly WorkIdPairSelector Instance = new WorkIdPairSelector();
        }

        /// <summary>
        /// Selects mutex records that involve a given work on either side.
        /// </summary>
        internal sealed class MutexWidMatcher : FSharpFunc<IrMutex, bool>
        {
            public string WorkId;

            internal MutexWidMatcher(string workId)
            {
                WorkId = workId;
            }

            public override bool Invoke(IrMutex m)
            {
                // The Left side is tested first, and Right is compared only when Left differs; a
                // mutex with Left "w1" and Right "w2" matches both "w1" and "w2".
                if (string.Equals(m.Left, WorkId))
                {
                    return true;
                }
                return string.Equals(m.Right, WorkId);
            }
        }

        internal sealed class WorkSystemNameProjector : FSharpFunc<IrWork, string>
        {
            internal WorkSystemNameProjector()
            {
            }

            /// <summary>
            /// Same projection as WorkSystemNameSelector.
            /// </summary>
            public override string Invoke(IrWork w) => w.SystemName;

            internal static readonly WorkSystemNameProjector Instance = new WorkSystemNameProjector();
        }

        internal sealed class StringPassThroughD : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringPassThroughD(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-string adapter ending in StringPassThroughD.
        /// </summary>
        internal sealed class StringCurryAdapterG : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringCurryAdapterG(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringPassThroughD(next);
            }
        }

        /// <summary>
        /// Tests whether a target position can be resolved for a work, using the project, explicit
        /// targets and works-by-id map captured when it is built.
        /// </summary>
        internal sealed class ResolvedTargetPredicate : FSharpFunc<IrWork, bool>
        {
            public ControlProjectIr ProjectIr;
            public FSharpMap<string, double> explicitTargets;
            public FSharpMap<string, IrWork> worksByIdMap;

            internal ResolvedTargetPredicate(ControlProjectIr projectIr, FSharpMap<string, double> explicitTargets, FSharpMap<string, IrWork> worksByIdMap)
            {
                ProjectIr = projectIr;
                this.explicitTargets = explicitTargets;
                this.worksByIdMap = worksByIdMap;
            }

            public override bool Invoke(IrWork w)
            {
                // Only the work's Id is passed on; the result is true exactly when
                // ResolveTargetPosition returns a non-null value.
                return (object)ResolveTargetPosition(ProjectIr, explicitTargets, worksByIdMap, w.Id) != null;
            }
        }

        internal sealed class InitiallyFinishedPredicate : FSharpFunc<IrWork, bool>
        {
            internal InitiallyFinishedPredicate()
            {
            }

            /// <summary>
            /// Reads the InitialFinished flag, for filtering works that start out finished.
            /// </summary>
            public override bool Invoke(IrWork w) => w.InitialFinished;

            internal static readonly InitiallyFinishedPredicate Instance = new InitiallyFinishedPredicate();
        }

        /// <summary>
        /// Last stage of the format chain; it returns Inner's string for the double unchanged.
        /// </summary>
        internal sealed class DoubleFormatter : FSharpFunc<double, string>
        {
            public FSharpFunc<double, string> Inner;

            internal DoubleFormatter(FSharpFunc<double, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(double arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the int argument and wraps the resulting double-to-string function in
        /// DoubleFormatter.
        /// </summary>
        internal sealed class IntDoubleFormatAdapter : FSharpFunc<int, FSharpFunc<double, string>>
        {
            public FSharpFunc<int, FSharpFunc<double, string>> Inner;

            internal IntDoubleFormatAdapter(FSharpFunc<int, FSharpFunc<double, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(int arg)
            {
                FSharpFunc<double, string> next = Inner.Invoke(arg);
                return new DoubleFormatter(next);
            }
        }

        internal sealed partial class FormatCurryStage : FSharpFunc<string, FSharpFunc<int, FSharpFunc<double, string>>>
        {
            /// <summary>
            /// Curried formatter taking a string, then an int, then a double; no constructor
            /// assigns it in this class, so it must be set before Invoke is called.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<double, string>>> Inner;

            /// <summary>
            /// Applies the string argument and passes the partial result to IntDoubleFormatAdapter,
            /// so the int and the double are supplied by later calls in that order.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<double, string>> Invoke(string arg)
            {
                return new IntDoubleFormatAdapter(Inner.Invoke(arg));
            }
        }
    }
}
