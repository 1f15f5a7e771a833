using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class CpmAndScanQuantizedTimingEngine
    {

        /// <summary>
        /// Immutable record of a cycle-time result: the nominal physical time, the scan period, hop
        /// counts by kind, the scan overhead, the quantized time and the hop path. It implements
        /// generic and structural equality and ordering, so instances can be used as keys in F#
        /// sets and maps and can be sorted.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class ScanQuantizedCycleTime : IEquatable<ScanQuantizedCycleTime>, IStructuralEquatable, IComparable<ScanQuantizedCycleTime>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Backing fields for the read-only properties below. They are set only by the
            /// constructor and are hidden from the debugger, so the properties are what a debugger
            /// shows.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double nominalPhysicalCtMs;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int scanPeriodMs;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int precedenceHops;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int callHops;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int skipWhenHops;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int criticalHops;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double scanOverheadMs;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double scanQuantizedCtMs;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<string> criticalHopPath;

            /// <summary>
            /// The index in each CompilationMapping attribute gives the field's position in record
            /// order, from 0 to 8, which matches the constructor's parameter order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public double NominalPhysicalCtMs { get { return nominalPhysicalCtMs; } }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int ScanPeriodMs { get { return scanPeriodMs; } }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int PrecedenceHops { get { return precedenceHops; } }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public int CallHops { get { return callHops; } }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public int SkipWhenHops { get { return skipWhenHops; } }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public int CriticalHops { get { return criticalHops; } }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public double ScanOverheadMs { get { return scanOverheadMs; } }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public double ScanQuantizedCtMs { get { return scanQuantizedCtMs; } }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public FSharpList<string> CriticalHopPath { get { return criticalHopPath; } }

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime))]
            public ScanQuantizedCycleTime(double nominalPhysicalCtMs, int scanPeriodMs, int precedenceHops, int callHops, int skipWhenHops, int criticalHops, double scanOverheadMs, double scanQuantizedCtMs, FSharpList<string> criticalHopPath)
            {
                this.nominalPhysicalCtMs = nominalPhysicalCtMs;
                this.scanPeriodMs = scanPeriodMs;
                this.precedenceHops = precedenceHops;
                this.callHops = callHops;
                this.skipWhenHops = skipWhenHops;
                this.criticalHops = criticalHops;
                this.scanOverheadMs = scanOverheadMs;
                this.scanQuantizedCtMs = scanQuantizedCtMs;
                this.criticalHopPath = criticalHopPath;
            }

            /// <summary>
            /// Formats the record with the F# "%+A" structured printer, which lists its fields by
            /// name.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScanQuantizedCycleTime, string>>(new PrintfFormat<FSharpFunc<ScanQuantizedCycleTime, string>, Unit, string, string, ScanQuantizedCycleTime>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders records field by field in declaration order and returns at the first field
            /// that differs. For example, a record with nominalPhysicalCtMs 10.0 sorts before one
            /// with 12.0, whatever their scan periods or hop counts.
            /// </summary>
            public int CompareTo(ScanQuantizedCycleTime obj)
            {
                if ((object)this == null)
                {
                    return (object)obj == null ? 0 : -1;
                }

                if ((object)obj != null)
                {
                    // Operators.Compare returns a signed value, so both the negative and the
                    // positive branch return it as it is.
                    int flag = Operators.Compare(nominalPhysicalCtMs, obj.nominalPhysicalCtMs);
                    if (flag < 0)
                    {
                        return flag;
                    }

                    if (flag > 0)
                    {
                        return flag;
                    }

                    // Only reached when the nominal times compare equal. For example, 10.0 with a
                    // period of 5 sorts before 10.0 with a period of 10.
                    int flag2 = Operators.Compare(scanPeriodMs, obj.scanPeriodMs);
                    if (flag2 < 0)
                    {
                        return flag2;
                    }

                    if (flag2 > 0)
                    {
                        return flag2;
                    }

                    // When the first two fields tie, the order of the remaining fields is decided
                    // by CompareScanTail.
                    return CompareScanTail(this, obj, null);
                }

                // A non-null record always sorts after a null one.
                return 1;
            }

            /// <summary>
            /// Casts before comparing, so an argument of any other type throws
            /// InvalidCastException, while null casts to a null record and gives 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((ScanQuantizedCycleTime)obj);
            }

            /// <summary>
            /// Structural version of the ordering: it follows the same field order but lets the
            /// supplied comparer decide each field's comparison, so an F# structural comparison of
            /// a containing value stays consistent with this one.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                ScanQuantizedCycleTime other = (ScanQuantizedCycleTime)obj;
                if ((object)this == null)
                {
                    return (object)other == null ? 0 : -1;
                }

                if ((object)other != null)
                {
                    int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, nominalPhysicalCtMs, other.nominalPhysicalCtMs);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, scanPeriodMs, other.scanPeriodMs);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    return CompareScanTailWith(comp, this, other, null);
                }

                return 1;
            }

            /// <summary>
            /// Structural hash. Its value is computed by ScanCycleHash with the given comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if ((object)this == null)
                {
                    return 0;
                }

                return ScanCycleHash(comp, this, null);
            }

            /// <summary>
            /// Uses F#'s generic equality comparer, so the plain hash goes through the same path as
            /// the structural one.
            /// </summary>
            public override sealed int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality under the given comparer. A non-null record never equals null,
            /// and the field checks are done by ScanTailEquals.
            /// </summary>
            public bool Equals(ScanQuantizedCycleTime obj, IEqualityComparer comp)
            {
                if ((object)this == null)
                {
                    return (object)obj == null;
                }

                if ((object)obj != null)
                {
                    return ScanTailEquals(this, obj, comp, null);
                }

                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                ScanQuantizedCycleTime scanQuantizedCycleTime = this;
                // A null argument or an object of another type fails the pattern test and gives
                // false before any field is read.
                if (!(obj is ScanQuantizedCycleTime obj2))
                {
                    return false;
                }

                return scanQuantizedCycleTime.Equals(obj2, comp);
            }

            /// <summary>
            /// Equality in which a NaN nominal time equals another NaN. For example, two records
            /// whose nominalPhysicalCtMs are both NaN and whose scan periods are both 10 go on to
            /// the tail check, whereas the plain == operator alone would treat NaN as unequal and
            /// return false.
            /// </summary>
            public bool Equals(ScanQuantizedCycleTime obj)
            {
                if ((object)this == null)
                {
                    return (object)obj == null;
                }

                // The nominal time and the scan period are checked here, before the tail helper
                // runs, so a mismatch in either one short-circuits the rest.
                if ((object)obj != null
                    && (nominalPhysicalCtMs == obj.nominalPhysicalCtMs || (double.IsNaN(nominalPhysicalCtMs) && double.IsNaN(obj.nominalPhysicalCtMs)))
                    && scanPeriodMs == obj.scanPeriodMs)
                {
                    // The fields after the first two are checked by ScanTailEqualsER.
                    return ScanTailEqualsER(this, obj, null);
                }

                return false;
            }

            /// <summary>
            /// Object equality goes through the NaN-aware Equals above, so NaN nominal times also
            /// match when the record is compared as an object.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                if (!(obj is ScanQuantizedCycleTime other))
                {
                    return false;
                }

                return Equals(other);
            }
        }

        /// <summary>
        /// Key selector that maps a call spec to its CallIndex. It captures no state, so one shared
        /// static instance serves every caller.
        /// </summary>
        [Serializable]
        internal sealed class CallIndexSelector : FSharpFunc<IrCallSpec, int>
        {
            public override int Invoke(IrCallSpec c)
            {
                return c.CallIndex;
            }

            internal static readonly CallIndexSelector CallIndexSelectorInstance = new CallIndexSelector();
        }

        internal sealed partial class CpmRowToJson : FSharpFunc<SharedCpmRow, JsonNode>
        {
            /// <summary>
            /// Builds one JSON object per CPM row. Keys are added in the order workId, durationMs,
            /// esMs, efMs, lsMs, lfMs, totalFloatMs, freeFloatMs, predecessors, successors,
            /// callCriticalChain, and the three id lists become JSON arrays with one value per
            /// string.
            /// </summary>
            public override JsonNode Invoke(SharedCpmRow r)
            {
                // The F# list is built by nested Cons calls that end in Empty; the outermost Cons
                // holds workId, so the pairs reach CreateJsonObject in key order.
                return EngineeringCommon.CreateJsonObject(
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("workId", JsonValue.Create(r.WorkId)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("durationMs", JsonValue.Create(r.DurationMs)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("esMs", JsonValue.Create(r.EarliestStartMs)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("efMs", JsonValue.Create(r.EarliestFinishMs)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("lsMs", JsonValue.Create(r.LatestStartMs)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("lfMs", JsonValue.Create(r.LatestFinishMs)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("totalFloatMs", JsonValue.Create(r.TotalFloatMs)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("freeFloatMs", JsonValue.Create(r.FreeFloatMs)),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("predecessors", EngineeringCommon.array(SeqModule.Map<string, JsonNode>(StringToJsonValueConverter.Instance, r.Predecessors))),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("successors", EngineeringCommon.array(SeqModule.Map<string, JsonNode>(StringJsonNodeMapper.Instance, r.Successors))),
                    FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("callCriticalChain", EngineeringCommon.array(SeqModule.Map<string, JsonNode>(StringJsonNodeWrapper.Instance, r.CallCriticalChain))),
                    FSharpList<Tuple<string, JsonNode>>.Empty))))))))))));
            }

            internal static readonly CpmRowToJson CpmRowToJsonInstance = new CpmRowToJson();
        }

        [Serializable]
        internal sealed partial class EdgeGroupToPairs : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            /// <summary>
            /// Captures resolve, a function from a work id to its IrWork, for mapping an edge group
            /// to id pairs.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EdgeGroupToPairs(FSharpFunc<string, IrWork> resolve)
            {
                this.resolve = resolve;
            }

            public FSharpFunc<string, IrWork> resolve;
        }

        [Serializable]
        internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            /// <summary>
            /// Keeps every edge group whose Op is not CausalOp.ExplicitReset. The check uses F#
            /// generic equality on the Op value, so explicit-reset edges drop out of whatever
            /// sequence this filters.
            /// </summary>
            public override bool Invoke(IrEdgeGroup e)
            {
                return !e.Op.Equals(CausalOp.ExplicitReset, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly EdgeGroupFilter NonResetEdgeFilterInstance = new EdgeGroupFilter();
        }

        [Serializable]
        internal sealed class PairToIds : FSharpFunc<Tuple<string, string>, FSharpList<string>>
        {
            /// <summary>
            /// Turns an id pair into a two-element list in pair order: ("A", "B") becomes ["A";
            /// "B"]. Collecting over many pairs gives a flat list of every id that appears in them.
            /// </summary>
            public override FSharpList<string> Invoke(Tuple<string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                return FSharpList<string>.Cons(item, FSharpList<string>.Cons(item2, FSharpList<string>.Empty));
            }

            internal static readonly PairToIds PairToListInstance = new PairToIds();
        }

        [Serializable]
        internal sealed class CallTargetIdSelector : FSharpFunc<IrCallSpec, string>
        {
            /// <summary>
            /// Selects the TargetWorkId of a call spec.
            /// </summary>
            public override string Invoke(IrCallSpec c)
            {
                return c.TargetWorkId;
            }

            internal static readonly CallTargetIdSelector CallTargetIdSelectorInstance = new CallTargetIdSelector();
        }

        [Serializable]
        internal sealed class WorkCallTargets : FSharpFunc<IrWork, FSharpList<string>>
        {
            /// <summary>
            /// Lists the target work ids of a work's CallBindings in binding order. A work with no
            /// bindings gives an empty list, and repeated targets are kept.
            /// </summary>
            public override FSharpList<string> Invoke(IrWork w)
            {
                return ListModule.Map<IrCallSpec, string>(CallTargetIdSelector.CallTargetIdSelectorInstance, w.CallBindings);
            }

            internal static readonly WorkCallTargets WorkCallTargetsInstance = new WorkCallTargets();
        }

        [Serializable]
        internal sealed class UnresolvedWorkFilter : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Keeps a work if it is not a call target at all, or if it is a call target that also
            /// appears in referenced. For example, with callTargets {B} and an empty referenced
            /// set, A is kept and B is dropped; once B is in referenced, B is kept as well.
            /// </summary>
            public override bool Invoke(IrWork w)
            {
                if (!SetModule.Contains<string>(w.Id, callTargets))
                {
                    return true;
                }

                return SetModule.Contains<string>(w.Id, referenced);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal UnresolvedWorkFilter(FSharpSet<string> referenced, FSharpSet<string> callTargets)
            {
                this.referenced = referenced;
                this.callTargets = callTargets;
            }

            public FSharpSet<string> referenced;

            public FSharpSet<string> callTargets;
        }

        [Serializable]
        internal sealed class WorkIdSelector2 : FSharpFunc<IrWork, string>
        {
            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly WorkIdSelector2 WorkIdSelectorInstance = new WorkIdSelector2();
        }

        [Serializable]
        internal sealed class PairWithinSetFilter : FSharpFunc<Tuple<string, string>, bool>
        {
            /// <summary>
            /// True only when both ids of the pair are in ids, so pairs that cross the set's
            /// boundary are dropped. For example, with ids {A, B}, ("A", "B") passes but ("A", "C")
            /// does not.
            /// </summary>
            public override bool Invoke(Tuple<string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                if (SetModule.Contains<string>(item, ids))
                {
                    return SetModule.Contains<string>(item2, ids);
                }

                return false;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal PairWithinSetFilter(FSharpSet<string> ids)
            {
                this.ids = ids;
            }

            public FSharpSet<string> ids;
        }

        [Serializable]
        internal sealed class PairMatchesIdFilter : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
        {
            /// <summary>
            /// Used with a choose over id pairs: it yields the first id of each pair whose second
            /// id equals id. For example, with id "C", ("A", "C") gives Some "A" and ("C", "D")
            /// gives nothing.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                // string.Equals is an ordinal comparison and accepts null on either side without
                // throwing.
                if (string.Equals(item2, id))
                {
                    return FSharpOption<string>.Some(item);
                }

                // A null FSharpOption is F#'s None, so the choose skips this pair.
                return null;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal PairMatchesIdFilter(string id)
            {
                this.id = id;
            }

            public string id;
        }

        [Serializable]
        internal sealed class NotInTodoFilter : FSharpFunc<string, bool>
        {
            public override bool Invoke(string p)
            {
                return !SetModule.Contains<string>(p, todo.contents);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NotInTodoFilter(FSharpRef<FSharpSet<string>> todo)
            {
                this.todo = todo;
            }

            public FSharpRef<FSharpSet<string>> todo;
        }

        [Serializable]
        internal sealed class AllPredecessorsDoneCheck : FSharpFunc<string, bool>
        {
            public override bool Invoke(string id)
            {
                return ListModule.ForAll<string>(new NotInTodoFilter(todo), CpmAndScanQuantizedTimingEngine.ChooseValuesForId(pairs, id));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AllPredecessorsDoneCheck(FSharpList<Tuple<string, string>> pairs, FSharpRef<FSharpSet<string>> todo)
            {
                this.pairs = pairs;
                this.todo = todo;
            }

            public FSharpList<Tuple<string, string>> pairs;

            public FSharpRef<FSharpSet<string>> todo;
        }

        [Serializable]
        internal sealed class DoneCallsContainsKey : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Checks whether p already has an entry in the shared done-call map. Each entry maps
            /// an id to a number and a list of ids. The map is read through the ref cell on every
            /// call, so entries added later are seen.
            /// </summary>
            public override bool Invoke(string p)
            {
                return MapModule.ContainsKey<string, Tuple<double, FSharpList<string>>>(p, doneCalls.contents);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DoneCallsContainsKey(FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls)
            {
                this.doneCalls = doneCalls;
            }

            public FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls;
        }

        [Serializable]
        internal sealed partial class AllPredecessorsDone : FSharpFunc<IrCallSpec, bool>
        {
            /// <summary>
            /// Captures the shared done-call ref cell, so a check made by this object reflects
            /// every call recorded there up to that moment.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AllPredecessorsDone(FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls)
            {
                this.doneCalls = doneCalls;
            }

            public FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls;
        }
    }
}
