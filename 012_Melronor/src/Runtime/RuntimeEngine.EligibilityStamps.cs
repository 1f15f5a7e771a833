/*
 * Builds comparable eligibility stamps and a set of small F# function objects that turn maps of
 * scan values, ranks and work state into stamps, filters and sort tuples. EligStampKey holds one
 * integer and orders it with wraparound, putting any value below zero or from 2147483645 upward
 * after every in-range value. The stamp selectors read a per-work or per-target scan value and
 * fall back to a captured clock value when that value is negative. Stamps and ranks are packed
 * into four-item tuples of one shape for both works and edge groups. The remaining objects test
 * work phase, elapsed time and endpoint role, forward a work id and a shared ref cell to the
 * engine's resolvers, or peel string arguments off a curried mapper one call at a time.
 */
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        internal partial struct EligStampKey : IComparable<RuntimeEngine.EligStampKey>, IEquatable<RuntimeEngine.EligStampKey>, IComparable
        {
            /// <summary>
            /// Raw stamp. Equality, hashing and ordering read only this field, and CompareTo treats
            /// negatives and values from 2147483645 upward as out of range.
            /// </summary>
            internal int item;

            /// <summary>
            /// Fills a default struct and sets the stamp, so any int is accepted, including
            /// out-of-range values that CompareTo then sorts last.
            /// </summary>
            internal static EligStampKey NewEligStampKey(int item)
            {
                EligStampKey key = default;
                key.item = item;
                return key;
            }

            /// <summary>
            /// Always 0, because the key has a single case, so the tag never tells keys apart.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [DebuggerNonUserCode, DebuggerHidden]
                get
                {
                    return 0;
                }
            }

            /// <summary>
            /// Debugger text made with F# structured printf formatting of the whole key.
            /// </summary>
            [DebuggerNonUserCode]
            [SpecialName]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RuntimeEngine.EligStampKey, string>>(new PrintfFormat<FSharpFunc<RuntimeEngine.EligStampKey, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Formats the key with F# "%+A" structured printing.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RuntimeEngine.EligStampKey, string>>(new PrintfFormat<FSharpFunc<RuntimeEngine.EligStampKey, string>, Unit, string, string, RuntimeEngine.EligStampKey>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Exposes the stored stamp unchanged, with no range check.
            /// </summary>
            internal int Raw
            {
                get
                {
                    return this.item;
                }
            }

            /// <summary>
            /// Exact equality on the raw stamp, with no wraparound.
            /// </summary>
            internal bool Equals(EligStampKey other)
            {
                return this.item == other.item;
            }

            /// <summary>
            /// A boxed value that is not an EligStampKey, including null, is never equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is RuntimeEngine.EligStampKey)
                {
                    RuntimeEngine.EligStampKey a = (RuntimeEngine.EligStampKey)obj;
                    return this.item == a.item;
                }
                return false;
            }

            /// <summary>
            /// The hash is the raw stamp, so keys that are Equals always hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return this.item;
            }

            /// <summary>
            /// Orders stamps as a counter that wraps within 0..2147483644, so a stamp just past the
            /// wrap point still counts as later than one near the top. Out-of-range stamps sort
            /// after all in-range ones.
            /// </summary>
            internal int CompareTo(RuntimeEngine.EligStampKey other)
            {
                int a = this.item;
                int b = other.item;
                // flag3 and flag6 mark a and b as out of range: below zero or at least 2147483645.
                bool flag = a < 0;
                bool flag2 = a >= 2147483645;
                bool flag3 = flag || flag2;
                bool flag4 = b < 0;
                bool flag5 = b >= 2147483645;
                bool flag6 = flag4 || flag5;
                // Two out-of-range stamps compare equal whatever their values, for example -1
                // against 2147483646 gives 0.
                if (flag3 && flag6)
                {
                    return 0;
                }
                // When only a is out of range it sorts after b, so with a = -1 and b = 7 the
                // result is 1.
                if (flag3)
                {
                    return 1;
                }
                if (flag6)
                {
                    return -1;
                }
                // From here both stamps are in range and differ.
                if (a == b)
                {
                    return 0;
                }
                bool lessSeq;
                // 1073741822 is half of the 2147483645-wide range, rounded down. A later b within
                // that distance means a comes first: a = 5, b = 10 gives -1.
                if (b > a && b - a <= 1073741822)
                {
                    lessSeq = true;
                }
                else
                {
                    // A gap larger than half the range is read as b having wrapped past a. With a
                    // = 2000000000 and b = 10 the gap is 1999999990, so a is earlier and the
                    // result is -1. With a = 10 and b = 2000000000 neither test holds and the
                    // result is 1.
                    lessSeq = (a > b && a - b > 1073741822);
                }
                if (lessSeq)
                {
                    return -1;
                }
                return 1;
            }

            /// <summary>
            /// Interface form of the raw-value equality.
            /// </summary>
            bool IEquatable<RuntimeEngine.EligStampKey>.Equals(RuntimeEngine.EligStampKey other)
            {
                return this.item == other.item;
            }

            /// <summary>
            /// Forwards to the wraparound CompareTo.
            /// </summary>
            int IComparable<RuntimeEngine.EligStampKey>.CompareTo(RuntimeEngine.EligStampKey other)
            {
                return this.CompareTo(other);
            }

            /// <summary>
            /// A null argument sorts before the key (returns 1). Any object that is not an
            /// EligStampKey throws ArgumentException.
            /// </summary>
            int IComparable.CompareTo(object obj)
            {
                if (obj != null)
                {
                    if (obj is RuntimeEngine.EligStampKey)
                    {
                        return this.CompareTo((RuntimeEngine.EligStampKey)obj);
                    }
                }
                else
                {
                    return 1;
                }
                throw new ArgumentException("Expected EligStampKey", "obj");
            }
        }
        /// <summary>
        /// Function of a work id and a bool that gives that work's stamp when the shared
        /// pre-eligibility map marks it true, and -1 otherwise. The bool argument is ignored.
        /// </summary>
        [Serializable]
        internal class PreEligStampByWork : OptimizedClosures.FSharpFunc<string, bool, int>
        {
            [DebuggerNonUserCode]
            internal PreEligStampByWork(FSharpMap<string, WorkRuntimeState> snap, int eligClock, FSharpRef<FSharpMap<string, bool>> preElig)
            {
                this.snap = snap;
                this.eligClock = eligClock;
                this.preElig = preElig;
            }

            public override int Invoke(string wid, bool _arg1)
            {
                // Reads preElig.contents on every call, so values assigned to the ref cell after
                // construction are seen. An id missing from the map makes the F# map indexer throw
                // KeyNotFoundException.
                bool epsOk = this.preElig.contents[wid];
                if (epsOk)
                {
                    // The snapshot must also contain the id, or the indexer throws.
                    WorkRuntimeState ws = this.snap[wid];
                    int t;
                    // A negative eligibleSinceScanValue falls back to the clock: with -1 and
                    // eligClock 42 the stamp is 42, while with 17 the stamp stays 17.
                    if (ws.eligibleSinceScanValue >= 0)
                    {
                        t = ws.eligibleSinceScanValue;
                    }
                    else
                    {
                        t = this.eligClock;
                    }
                    return t;
                }
                // -1 is the result for a work whose pre-eligibility entry is false.
                return -1;
            }

            /// <summary>
            /// Work state snapshot that supplies eligibleSinceScanValue.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;

            /// <summary>
            /// Fallback stamp for works whose eligibleSinceScanValue is negative.
            /// </summary>
            public int eligClock;

            /// <summary>
            /// Shared ref cell holding the pre-eligibility map, read on each Invoke.
            /// </summary>
            public FSharpRef<FSharpMap<string, bool>> preElig;
        }

        /// <summary>
        /// Maps a work id to its stamp and rank by passing the captured rank and scan-value maps to
        /// EligStampAndRank.
        /// </summary>
        [Serializable]
        internal class EligStampByWork : FSharpFunc<string, Tuple<RuntimeEngine.EligStampKey, int>>
        {
            [DebuggerNonUserCode]
            internal EligStampByWork(FSharpMap<string, int> uidRank, FSharpMap<string, int> eligScanNow)
            {
                this.uidRank = uidRank;
                this.eligScanNow = eligScanNow;
            }

            public override Tuple<RuntimeEngine.EligStampKey, int> Invoke(string wid)
            {
                return RuntimeEngine.EligStampAndRank(this.uidRank, this.eligScanNow, wid);
            }

            public FSharpMap<string, int> uidRank;

            public FSharpMap<string, int> eligScanNow;
        }

        /// <summary>
        /// Same lookup as EligStampByWork, widened to the four-item tuple that EdgeGroupOrder also
        /// produces.
        /// </summary>
        [Serializable]
        internal class EligStampWithRank : FSharpFunc<string, Tuple<RuntimeEngine.EligStampKey, int, int, int>>
        {
            [DebuggerNonUserCode]
            internal EligStampWithRank(FSharpMap<string, int> uidRank, FSharpMap<string, int> eligScanNow)
            {
                this.uidRank = uidRank;
                this.eligScanNow = eligScanNow;
            }

            public override Tuple<RuntimeEngine.EligStampKey, int, int, int> Invoke(string wid)
            {
                Tuple<RuntimeEngine.EligStampKey, int> tuple = RuntimeEngine.EligStampAndRank(this.uidRank, this.eligScanNow, wid);
                int a = tuple.Item2;
                // Packs the result as (stamp, rank, 0, rank). EdgeGroupOrder puts 1 in the third
                // slot and the edge index in the fourth, so the third item tells work entries and
                // edge-group entries apart.
                return new Tuple<RuntimeEngine.EligStampKey, int, int, int>(tuple.Item1, a, 0, a);
            }

            public FSharpMap<string, int> uidRank;

            public FSharpMap<string, int> eligScanNow;
        }

        /// <summary>
        /// Keeps endpoints that are not exits and whose Ref has an entry in eligScanNow.
        /// </summary>
        [Serializable]
        internal class EligibleTargetFilter : FSharpFunc<EndpointItem, bool>
        {
            [DebuggerNonUserCode]
            internal EligibleTargetFilter(FSharpMap<string, int> eligScanNow)
            {
                this.eligScanNow = eligScanNow;
            }

            public override bool Invoke(EndpointItem t)
            {
                // Exit endpoints are rejected before the map is consulted, even when their Ref is
                // present in it.
                bool flag = !t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer);
                bool result;
                if (flag)
                {
                    result = this.eligScanNow.ContainsKey(t.Ref);
                }
                else
                {
                    result = false;
                }
                return result;
            }

            public FSharpMap<string, int> eligScanNow;
        }

        /// <summary>
        /// Turns an endpoint into a stamp key from its Ref's scan value.
        /// </summary>
        [Serializable]
        internal class EndpointStampSelector : FSharpFunc<EndpointItem, RuntimeEngine.EligStampKey>
        {
            [DebuggerNonUserCode]
            internal EndpointStampSelector(int eligClock, FSharpMap<string, int> eligScanNow)
            {
                this.eligClock = eligClock;
                this.eligScanNow = eligScanNow;
            }

            public override RuntimeEngine.EligStampKey Invoke(EndpointItem t)
            {
                // The indexer throws if Ref is absent, so only endpoints whose Ref is a key of
                // eligScanNow can be passed in, which is the test EligibleTargetFilter applies.
                int a = this.eligScanNow[t.Ref];
                int stamp;
                // Negative scan values take the clock: -1 with eligClock 42 gives stamp 42, and 0
                // stays 0.
                if (a >= 0)
                {
                    stamp = a;
                }
                else
                {
                    stamp = this.eligClock;
                }
                return RuntimeEngine.EligStampKey.NewEligStampKey(stamp);
            }

            public int eligClock;

            public FSharpMap<string, int> eligScanNow;
        }

        /// <summary>
        /// Gives an endpoint's rank from uidRank, or None for exits and for refs that have no rank.
        /// </summary>
        [Serializable]
        internal class EndpointRankLookup : FSharpFunc<EndpointItem, FSharpOption<int>>
        {
            [DebuggerNonUserCode]
            internal EndpointRankLookup(FSharpMap<string, int> uidRank)
            {
                this.uidRank = uidRank;
            }

            public override FSharpOption<int> Invoke(EndpointItem t)
            {
                bool flag = !t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer);
                FSharpOption<int> result;
                if (flag)
                {
                    result = MapModule.TryFind<string, int>(t.Ref, this.uidRank);
                }
                else
                {
                    // null is how FSharpOption represents None.
                    result = null;
                }
                return result;
            }

            public FSharpMap<string, int> uidRank;
        }

        /// <summary>
        /// Builds the sort tuple for an edge group: (stamp, lowest target rank, 1, edge index).
        /// </summary>
        [Serializable]
        internal class EdgeGroupOrder : FSharpFunc<IrEdgeGroup, Tuple<RuntimeEngine.EligStampKey, int, int, int>>
        {
            [DebuggerNonUserCode]
            internal EdgeGroupOrder(int eligClock, FSharpMap<int, bool> edgeBaseOk, FSharpMap<string, int> uidRank, FSharpMap<string, int> eligScanNow)
            {
                this.eligClock = eligClock;
                this.edgeBaseOk = edgeBaseOk;
                this.uidRank = uidRank;
                this.eligScanNow = eligScanNow;
            }

            public override Tuple<RuntimeEngine.EligStampKey, int, int, int> Invoke(IrEdgeGroup ed)
            {
                // ComputeEligStamp and MinTargetRank do the work. The constant 1 and the edge
                // index fill the slots that EligStampWithRank fills with 0 and the rank.
                return new Tuple<RuntimeEngine.EligStampKey, int, int, int>(RuntimeEngine.ComputeEligStamp(this.eligClock, this.edgeBaseOk, this.eligScanNow, ed), RuntimeEngine.MinTargetRank(this.uidRank, ed), 1, ed.EdgeIndex);
            }

            public int eligClock;

            public FSharpMap<int, bool> edgeBaseOk;

            public FSharpMap<string, int> uidRank;

            public FSharpMap<string, int> eligScanNow;
        }

        /// <summary>
        /// True for a work that is in the Going phase, has an exec id above zero and has run longer
        /// than its watchdog limit.
        /// </summary>
        [Serializable]
        internal class IsGoingWorkAdvanced : FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal IsGoingWorkAdvanced(FSharpMap<string, WorkRuntimeState> snap, WorkIndex index)
            {
                this.snap = snap;
                this.index = index;
            }

            public override bool Invoke(string wid)
            {
                // Unlike IsWorkFinished, this indexes the snapshot directly, so an unknown id
                // throws instead of returning false.
                WorkRuntimeState s = this.snap[wid];
                // Works that are not Going, or whose execIdValue is zero or negative, are never
                // reported, whatever their elapsed time.
                bool flag = s.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer) && s.execIdValue > 0;
                bool result;
                if (flag)
                {
                    // The comparison is strict: elapsed 5000 against a 5000 ms watchdog is false,
                    // and 5001 is true.
                    result = (s.elapsedMsValue > this.index.WatchdogMsMap[wid]);
                }
                else
                {
                    result = false;
                }
                return result;
            }

            public FSharpMap<string, WorkRuntimeState> snap;

            public WorkIndex index;
        }

        /// <summary>
        /// True only when the id is in the snapshot and its phase is Finish.
        /// </summary>
        [Serializable]
        internal class IsWorkFinished : FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal IsWorkFinished(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(string wid)
            {
                bool result;
                FSharpOption<WorkRuntimeState> fsharpOption = MapModule.TryFind<string, WorkRuntimeState>(wid, this.snap);
                // An id absent from the snapshot counts as not finished rather than throwing.
                bool flag = fsharpOption == null;
                if (!flag)
                {
                    FSharpOption<WorkRuntimeState> fsharpOption2 = fsharpOption;
                    WorkRuntimeState ws = fsharpOption2.Value;
                    result = ws.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer);
                }
                else
                {
                    result = false;
                }
                return result;
            }

            public FSharpMap<string, WorkRuntimeState> snap;
        }

        /// <summary>
        /// Resolves a work's map of scalar values through ResolveWorkTf, using the captured scan
        /// state and shared ref cell.
        /// </summary>
        [Serializable]
        internal class WorkTfLookup : FSharpFunc<string, FSharpMap<string, ScalarValue>>
        {
            [DebuggerNonUserCode]
            internal WorkTfLookup(ScanState state, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf)
            {
                this.state = state;
                this.workTf = workTf;
            }

            public override FSharpMap<string, ScalarValue> Invoke(string wid)
            {
                // Passes the ref cell itself, not a map taken from it, so the resolver gets the
                // cell as it is when the call is made.
                return RuntimeEngine.ResolveWorkTf(this.state, this.workTf, wid);
            }

            public ScanState state;

            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
        }

        /// <summary>
        /// Resolves a work's string set through ResolveWorkOwn, using the shared ref cell.
        /// </summary>
        [Serializable]
        internal class WorkOwnLookup : FSharpFunc<string, FSharpSet<string>>
        {
            [DebuggerNonUserCode]
            internal WorkOwnLookup(FSharpRef<FSharpMap<string, FSharpSet<string>>> workOwn)
            {
                this.workOwn = workOwn;
            }

            public override FSharpSet<string> Invoke(string wid)
            {
                return RuntimeEngine.ResolveWorkOwn(this.workOwn, wid);
            }

            public FSharpRef<FSharpMap<string, FSharpSet<string>>> workOwn;
        }

        /// <summary>
        /// Resolves a work's string set through ResolveWorkWm, using the shared ref cell.
        /// </summary>
        [Serializable]
        internal class WorkWmLookup : FSharpFunc<string, FSharpSet<string>>
        {
            [DebuggerNonUserCode]
            internal WorkWmLookup(FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm)
            {
                this.workWm = workWm;
            }

            public override FSharpSet<string> Invoke(string wid)
            {
                return RuntimeEngine.ResolveWorkWm(this.workWm, wid);
            }

            public FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm;
        }

        /// <summary>
        /// Keeps every endpoint except those with DropRole.
        /// </summary>
        [Serializable]
        internal class ForkSourceFilter : FSharpFunc<EndpointItem, bool>
        {
            [DebuggerNonUserCode]
            internal ForkSourceFilter()
            {
            }

            public override bool Invoke(EndpointItem s)
            {
                return !s.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly RuntimeEngine.ForkSourceFilter Instance = new RuntimeEngine.ForkSourceFilter();
        }

        /// <summary>
        /// Tests whether a fork write track does not list the captured edge group's index among its
        /// join edge indices.
        /// </summary>
        [Serializable]
        internal class ForkWriteCheck : FSharpFunc<ForkWriteTrack, bool>
        {
            [DebuggerNonUserCode]
            internal ForkWriteCheck(IrEdgeGroup ed)
            {
                this.ed = ed;
            }

            public override bool Invoke(ForkWriteTrack tr)
            {
                int eg = this.ed.EdgeIndex;
                // True when ed.EdgeIndex is not found by ListContainsValue in tr.JoinEdgeIndices,
                // so tracks that already join this edge are filtered out.
                return !RuntimeEngine.ListContainsValue<int>(eg, eg, tr.JoinEdgeIndices);
            }

            public IrEdgeGroup ed;
        }

        /// <summary>
        /// Projects an endpoint to its Ref string. One stateless shared instance serves every
        /// caller.
        /// </summary>
        [Serializable]
        internal class EndpointRefSelector3 : FSharpFunc<EndpointItem, string>
        {
            [DebuggerNonUserCode]
            internal EndpointRefSelector3()
            {
            }

            public override string Invoke(EndpointItem s)
            {
                return s.Ref;
            }

            internal static readonly RuntimeEngine.EndpointRefSelector3 Instance = new RuntimeEngine.EndpointRefSelector3();
        }

        /// <summary>
        /// Last link of the curried string mappers: applies the wrapped one-argument function and
        /// returns its string.
        /// </summary>
        [Serializable]
        internal class StringMapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public readonly FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringMapper(FSharpFunc<string, string> clo7)
            {
                this.Inner = clo7;
            }

            /// <summary>
            /// Delegates directly to Inner, with no checks or changes to the argument or result.
            /// </summary>
            public override string Invoke(string arg70)
            {
                return this.Inner.Invoke(arg70);
            }
        }

        /// <summary>
        /// Applies one string to a two-argument curried function and wraps the remaining
        /// one-argument function in a StringMapper.
        /// </summary>
        [Serializable]
        internal class CurriedMapper2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public readonly FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedMapper2(FSharpFunc<string, FSharpFunc<string, string>> clo6)
            {
                this.Inner = clo6;
            }

            public override FSharpFunc<string, string> Invoke(string arg60)
            {
                FSharpFunc<string, string> clo7 = this.Inner.Invoke(arg60);
                return new RuntimeEngine.StringMapper(clo7);
            }
        }

        /// <summary>
        /// Applies one string to a three-argument curried function and wraps the rest in
        /// CurriedMapper2.
        /// </summary>
        [Serializable]
        internal class CurriedMapper3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedMapper3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo5)
            {
                this.Inner = clo5;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg50)
            {
                FSharpFunc<string, FSharpFunc<string, string>> clo6 = this.Inner.Invoke(arg50);
                return new RuntimeEngine.CurriedMapper2(clo6);
            }
        }

        /// <summary>
        /// Applies one string to a four-argument curried function and wraps the rest in
        /// CurriedMapper3.
        /// </summary>
        [Serializable]
        internal class CurriedMapper4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedMapper4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo4)
            {
                this.Inner = clo4;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg40)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo5 = this.Inner.Invoke(arg40);
                return new RuntimeEngine.CurriedMapper3(clo5);
            }
        }

        /// <summary>
        /// Applies one string to a five-argument curried function and wraps the rest in
        /// CurriedMapper4.
        /// </summary>
        [Serializable]
        internal class CurriedMapper5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedMapper5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo3)
            {
                this.Inner = clo3;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg30)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo4 = this.Inner.Invoke(arg30);
                return new RuntimeEngine.CurriedMapper4(clo4);
            }
        }

        /// <summary>
        /// Applies one string to a six-argument curried function and wraps the rest in
        /// CurriedMapper5. Each call in the chain removes exactly one argument, so six further
        /// single-string calls end in a string.
        /// </summary>
        [Serializable]
        internal class CurriedMapper6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedMapper6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo2)
            {
                this.Inner = clo2;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo3 = this.Inner.Invoke(arg20);
                return new RuntimeEngine.CurriedMapper5(clo3);
            }
        }

        [Serializable]
        internal partial class CurriedMapper7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            /// <summary>
            /// Curried function taking seven strings in turn and yielding a string. Each Invoke in
            /// the chain removes one argument and returns the next smaller wrapper.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

            /// <summary>
            /// Stores the seven-argument curried function without applying it. Nothing runs until
            /// strings are supplied.
            /// </summary>
            [DebuggerNonUserCode]
            internal CurriedMapper7(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> clo1)
            {
                this.Inner = clo1;
            }
        }
    }
}
