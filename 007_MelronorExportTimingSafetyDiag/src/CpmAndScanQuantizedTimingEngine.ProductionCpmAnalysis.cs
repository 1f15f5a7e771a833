/*
 * Defines an immutable record that bundles one production CPM analysis with structural equality,
 * ordering and hashing, plus small function objects that the timing engine applies to IR works,
 * call specs, edge groups and id pairs. The record compares and hashes its six fields
 * structurally, so two analyses built from equal inputs are interchangeable as set elements or map
 * keys. Each parameterless function object is stateless and is reached through one shared static
 * Instance. The others store what their constructor receives (resolver functions, active-system
 * sets, id sets, a reference to a done-calls map) and read it on every Invoke. Some capturing
 * objects read shared mutable state each time they run, so their answers can change between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class CpmAndScanQuantizedTimingEngine
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class ProductionCpmAnalysis : IEquatable<ProductionCpmAnalysis>, IStructuralEquatable, IComparable<ProductionCpmAnalysis>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// First key in ordering and equality, and the last value mixed into the hash.
        /// </summary>
        internal readonly SharedCpmResult Cpm2;
        internal readonly ScanQuantizedCycleTime Quantized2;
        internal readonly string ScheduleMode2;
        /// <summary>
        /// Pairs of work ids; comparison and equality walk these F# lists element by element and
        /// treat a shorter prefix as smaller.
        /// </summary>
        internal readonly FSharpList<Tuple<string, string>> DelimitedResetBackEdges2;
        internal readonly FSharpList<string> ExcludedOriginWorkIds2;
        /// <summary>
        /// Station entries as (string, double, int) triples; the typed Equals compares them with ER
        /// equality, so a NaN demand equals itself there, while Equals(object, comp) leaves the NaN
        /// rule to the comparer.
        /// </summary>
        internal readonly FSharpList<Tuple<string, double, int>> StationDemands2;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProductionCpmAnalysis))]
        public ProductionCpmAnalysis(SharedCpmResult cpm, ScanQuantizedCycleTime quantized, string scheduleMode, FSharpList<Tuple<string, string>> delimitedResetBackEdges, FSharpList<string> excludedOriginWorkIds, FSharpList<Tuple<string, double, int>> stationDemands)
        {
            // Arguments are stored as given with no null check or copy; the string and F# list
            // fields are immutable types, so their contents stay fixed after construction.
            Cpm2 = cpm;
            Quantized2 = quantized;
            ScheduleMode2 = scheduleMode;
            DelimitedResetBackEdges2 = delimitedResetBackEdges;
            ExcludedOriginWorkIds2 = excludedOriginWorkIds;
            StationDemands2 = stationDemands;
        }

        public override string ToString()
        {
            // "%+A" prints the record structurally, with field names and nested values, which
            // makes it readable in diagnostics output.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ProductionCpmAnalysis, string>, Unit, string, string, ProductionCpmAnalysis>("%+A")).Invoke(this);
        }

        public int CompareTo(ProductionCpmAnalysis obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The typed overload has no caller-supplied comparer, so nested fields are
                    // ordered with F# generic comparison.
                    IComparer comparer = LanguagePrimitives.GenericComparer;
                    int tmp = Cpm2.CompareTo((object)obj.Cpm2, comparer);
                    if (tmp != 0)
                    {
                        return tmp;
                    }
                    comparer = LanguagePrimitives.GenericComparer;
                    int quantizedResult = Quantized2.CompareTo((object)obj.Quantized2, comparer);
                    if (quantizedResult < 0)
                    {
                        return quantizedResult;
                    }
                    // A negative quantized result decides the order here. A zero or positive
                    // result is passed to CompareProductionCpmAnalysis along with both records, which settles the order
                    // from that point.
                    return CpmAndScanQuantizedTimingEngine.CompareProductionCpmAnalysis(this, obj, quantizedResult, null);
                }
                // A non-null record sorts after null; null against non-null gives -1 and two nulls
                // give 0.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // A direct cast: an argument of another type throws InvalidCastException, while null
            // passes through and yields 1.
            return CompareTo((ProductionCpmAnalysis)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            ProductionCpmAnalysis productionCpmAnalysis = (ProductionCpmAnalysis)obj;
            if (this != null)
            {
                if (productionCpmAnalysis != null)
                {
                    // Fields are compared in declaration order and the first nonzero result wins;
                    // for example, with equal Cpm2 and Quantized2, ScheduleMode2 values "A" and
                    // "B" give a negative result and later fields are never looked at.
                    int tmp = Cpm2.CompareTo((object)productionCpmAnalysis.Cpm2, comp);
                    if (tmp != 0)
                    {
                        return tmp;
                    }
                    tmp = Quantized2.CompareTo((object)productionCpmAnalysis.Quantized2, comp);
                    if (tmp != 0)
                    {
                        return tmp;
                    }
                    // Ordinal comparison works on UTF-16 code units, so culture settings cannot
                    // change the order; a null mode sorts before any non-null mode.
                    tmp = string.CompareOrdinal(ScheduleMode2, productionCpmAnalysis.ScheduleMode2);
                    if (tmp != 0)
                    {
                        return tmp;
                    }
                    tmp = DelimitedResetBackEdges2.CompareTo((object)productionCpmAnalysis.DelimitedResetBackEdges2, comp);
                    if (tmp != 0)
                    {
                        return tmp;
                    }
                    tmp = ExcludedOriginWorkIds2.CompareTo((object)productionCpmAnalysis.ExcludedOriginWorkIds2, comp);
                    if (tmp != 0)
                    {
                        return tmp;
                    }
                    return StationDemands2.CompareTo((object)productionCpmAnalysis.StationDemands2, comp);
                }
                return 1;
            }
            if (productionCpmAnalysis != null)
            {
                return -1;
            }
            return 0;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Fields are mixed from last to first, each step adding the field hash to a
                // shifted copy of the running value; starting from 0, the first step yields the
                // constant plus the StationDemands2 hash. Equal records hash equally only while
                // every field that Equals compares is mixed in here.
                num = -1640531527 + (StationDemands2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (ExcludedOriginWorkIds2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (DelimitedResetBackEdges2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // A null schedule mode contributes 0 instead of throwing, which matches
                // string.Equals treating two null modes as equal.
                num = -1640531527 + ((ScheduleMode2 == null ? 0 : ScheduleMode2.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Quantized2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return -1640531527 + (Cpm2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Hashing through GenericEqualityComparer keeps GetHashCode() consistent with the
            // structural Equals overloads.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ProductionCpmAnalysis obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Each nested field receives the caller's comparer, so the doubles inside
                    // StationDemands2 follow that comparer's rule for NaN.
                    if (Cpm2.Equals((object)obj.Cpm2, comp))
                    {
                        if (Quantized2.Equals(obj.Quantized2, comp))
                        {
                            if (string.Equals(ScheduleMode2, obj.ScheduleMode2))
                            {
                                if (DelimitedResetBackEdges2.Equals((object)obj.DelimitedResetBackEdges2, comp))
                                {
                                    if (ExcludedOriginWorkIds2.Equals((object)obj.ExcludedOriginWorkIds2, comp))
                                    {
                                        return StationDemands2.Equals((object)obj.StationDemands2, comp);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            // When this is null, the result is true only if obj is also null.
            return !(obj != null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            ProductionCpmAnalysis obj2 = this;
            ProductionCpmAnalysis productionCpmAnalysis = obj as ProductionCpmAnalysis;
            if (productionCpmAnalysis != null)
            {
                // A null or non-record argument yields false instead of throwing, unlike
                // CompareTo(object).
                return obj2.Equals(productionCpmAnalysis, comp);
            }
            return false;
        }

        public bool Equals(ProductionCpmAnalysis obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (Cpm2.Equals(obj.Cpm2))
                    {
                        if (Quantized2.Equals(obj.Quantized2))
                        {
                            if (string.Equals(ScheduleMode2, obj.ScheduleMode2))
                            {
                                // The ER intrinsic compares the lists element-wise and treats NaN
                                // as equal to NaN, so a record holding a NaN demand still equals
                                // itself.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(DelimitedResetBackEdges2, obj.DelimitedResetBackEdges2))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(ExcludedOriginWorkIds2, obj.ExcludedOriginWorkIds2))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, double, int>>>(StationDemands2, obj.StationDemands2);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            ProductionCpmAnalysis productionCpmAnalysis = obj as ProductionCpmAnalysis;
            if (productionCpmAnalysis != null)
            {
                // Returns false for null or for any object that is not a ProductionCpmAnalysis.
                return Equals(productionCpmAnalysis);
            }
            return false;
        }
    }

    /// <summary>
    /// Projects a work to its Id; because it holds no state, one shared Instance serves every
    /// caller.
    /// </summary>
    internal sealed class WorkIdProjection : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdProjection()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdProjection Instance = new WorkIdProjection();
    }

    internal sealed class OriginWorkSelector : FSharpFunc<IrWork, bool>
    {
        [DebuggerNonUserCode]
        internal OriginWorkSelector()
        {
        }

        public override bool Invoke(IrWork w)
        {
            // True exactly for works flagged as origin works.
            return w.IsOriginWork;
        }

        internal static readonly OriginWorkSelector Instance = new OriginWorkSelector();
    }

    internal sealed class InactiveWorkFilter : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// Captured context that the inactivity test passes to IsActiveRoleSystem on each call.
        /// </summary>
        public ControlProjectIr ir;

        public bool isV2;

        public FSharpSet<string> activeSet;

        [DebuggerNonUserCode]
        internal InactiveWorkFilter(ControlProjectIr ir, bool isV2, FSharpSet<string> activeSet)
        {
            this.ir = ir;
            this.isV2 = isV2;
            this.activeSet = activeSet;
        }

        public override bool Invoke(IrWork w)
        {
            // Origin works fall through to false, so they are never reported as inactive, whatever
            // system they belong to.
            if (w.IsOriginWork)
            {
            }
            else
            {
                // A non-origin work is reported when IsActiveRoleSystem, given the captured ir,
                // isV2 and activeSet, returns false for its SystemName.
                return !CpmAndScanQuantizedTimingEngine.IsActiveRoleSystem(ir, isV2, activeSet, w.SystemName);
            }
            return false;
        }
    }

    internal sealed class WorkIdMapper : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdMapper()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdMapper Instance = new WorkIdMapper();
    }

    internal sealed class CallTargetWorkIdResolver : FSharpFunc<IrCallSpec, string>
    {
        /// <summary>
        /// Resolver from a work id to its work; any failure it raises propagates out of Invoke.
        /// </summary>
        public FSharpFunc<string, IrWork> resolve;

        [DebuggerNonUserCode]
        internal CallTargetWorkIdResolver(FSharpFunc<string, IrWork> resolve)
        {
            this.resolve = resolve;
        }

        public override string Invoke(IrCallSpec c)
        {
            // Returns the Id of the resolved work rather than c.TargetWorkId itself, so the result
            // follows whatever work resolve returns for that id.
            return resolve.Invoke(c.TargetWorkId).Id;
        }
    }

    internal sealed class CallBindingTargetIds : FSharpFunc<IrWork, FSharpList<string>>
    {
        public FSharpFunc<string, IrWork> resolve;

        [DebuggerNonUserCode]
        internal CallBindingTargetIds(FSharpFunc<string, IrWork> resolve)
        {
            this.resolve = resolve;
        }

        public override FSharpList<string> Invoke(IrWork w)
        {
            // Yields one target id per call binding, in binding order; duplicates are kept and a
            // work with no bindings gives an empty list.
            return ListModule.Map(new CallTargetWorkIdResolver(resolve), w.CallBindings);
        }
    }

    internal sealed class WorkSelectionFilter : FSharpFunc<IrWork, bool>
    {
        public bool isV2;

        public FSharpSet<string> activeSet;

        public FSharpSet<string> callTargets;

        [DebuggerNonUserCode]
        internal WorkSelectionFilter(bool isV2, FSharpSet<string> activeSet, FSharpSet<string> callTargets)
        {
            this.isV2 = isV2;
            this.activeSet = activeSet;
            this.callTargets = callTargets;
        }

        public override bool Invoke(IrWork w)
        {
            // Two modes. With isV2 and a non-empty active set, a work is kept when its SystemName
            // is in that set. Otherwise, whether not V2 or V2 with an empty set, it is kept when
            // its Id is not a call target. For example, with isV2 true and activeSet {"S1"}, a
            // work of system "S2" is dropped even if no call targets it.
            if (isV2 && !activeSet.IsEmpty)
            {
                return SetModule.Contains(w.SystemName, activeSet);
            }
            return !SetModule.Contains(w.Id, callTargets);
        }
    }

    internal sealed class WorkIdKeyProjection : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdKeyProjection()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdKeyProjection Instance = new WorkIdKeyProjection();
    }

    internal sealed class WorkIdListing : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdListing()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdListing Instance = new WorkIdListing();
    }

    internal sealed class WorkIdNameSelector : FSharpFunc<IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdNameSelector()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdNameSelector Instance = new WorkIdNameSelector();
    }

    internal sealed class InitialFinishedPredicate : FSharpFunc<IrWork, bool>
    {
        [DebuggerNonUserCode]
        internal InitialFinishedPredicate()
        {
        }

        public override bool Invoke(IrWork w)
        {
            // True for works marked as already finished at the start.
            return w.InitialFinished;
        }

        internal static readonly InitialFinishedPredicate Instance = new InitialFinishedPredicate();
    }

    internal sealed partial class ResetBackEdgeCollector : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
    {
        /// <summary>
        /// Captured flag and lookup data shared by every invocation of this collector.
        /// </summary>
        public bool allowResetRoundDelimit;

        public FSharpFunc<string, IrWork> resolve;

        public FSharpSet<string> ids;

        public FSharpSet<string> entrySet;

        /// <summary>
        /// A mutable List received by reference, so the collector and whoever built it hold the
        /// same list object.
        /// </summary>
        public List<Tuple<string, string>> delimited;

        [DebuggerNonUserCode]
        internal ResetBackEdgeCollector(bool allowResetRoundDelimit, FSharpFunc<string, IrWork> resolve, FSharpSet<string> ids, FSharpSet<string> entrySet, List<Tuple<string, string>> delimited)
        {
            this.allowResetRoundDelimit = allowResetRoundDelimit;
            this.resolve = resolve;
            this.ids = ids;
            this.entrySet = entrySet;
            this.delimited = delimited;
        }
    }

    internal sealed class NonExplicitResetPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        [DebuggerNonUserCode]
        internal NonExplicitResetPredicate()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            CausalOp op = e.Op;
            CausalOp explicitReset = CausalOp.ExplicitReset;
            // True for every causal op except ExplicitReset, tested with F# generic equality.
            return !op.Equals(explicitReset, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly NonExplicitResetPredicate Instance = new NonExplicitResetPredicate();
    }

    internal sealed class FirstMatchingPairChooser : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
    {
        public string id;

        [DebuggerNonUserCode]
        internal FirstMatchingPairChooser(string id)
        {
            this.id = id;
        }

        public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
        {
            string item = tupledArg.Item1;
            string item2 = tupledArg.Item2;
            // Matches on the second element and returns the first: with id "W2", the pair
            // ("W1","W2") gives Some "W1"; a null result is F#'s None.
            if (string.Equals(item2, id))
            {
                return FSharpOption<string>.Some(item);
            }
            return null;
        }
    }

    internal sealed class SecondMatchingPairChooser : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
    {
        public string id;

        [DebuggerNonUserCode]
        internal SecondMatchingPairChooser(string id)
        {
            this.id = id;
        }

        public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
        {
            string item = tupledArg.Item1;
            string item2 = tupledArg.Item2;
            // The mirror of the previous chooser: with id "W1", the pair ("W1","W2") gives Some
            // "W2", and a pair whose first element differs gives None.
            if (string.Equals(item, id))
            {
                return FSharpOption<string>.Some(item2);
            }
            return null;
        }
    }

    internal sealed partial class EdgeGroupTargets : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        public FSharpFunc<string, IrWork> resolve;

        /// <summary>
        /// Set of candidate work ids and the entry work, stored as given for later invocations.
        /// </summary>
        public FSharpSet<string> candidateWorkSet;

        public IrWork entry;

        [DebuggerNonUserCode]
        internal EdgeGroupTargets(FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, IrWork entry)
        {
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.entry = entry;
        }
    }

    internal sealed class EdgeGroupPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        [DebuggerNonUserCode]
        internal EdgeGroupPredicate()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            // Explicit resets fall through to false, and other groups pass only when IsReset is
            // also false, so only non-reset groups are selected.
            if (e.IsExplicitReset)
            {
            }
            else
            {
                return !e.IsReset;
            }
            return false;
        }

        internal static readonly EdgeGroupPredicate Instance = new EdgeGroupPredicate();
    }

    internal sealed class WorkIdMatcher2 : FSharpFunc<IrWork, bool>
    {
        public string nxtId;

        [DebuggerNonUserCode]
        internal WorkIdMatcher2(string nxtId)
        {
            this.nxtId = nxtId;
        }

        public override bool Invoke(IrWork x)
        {
            // Ordinal id equality, used to find a work by id in a list search.
            return string.Equals(x.Id, nxtId);
        }
    }

    internal sealed class ChainDurationMapper : FSharpFunc<string, double>
    {
        public ControlProjectIr ir;

        public FSharpMap<string, double> durationOverrides;

        public FSharpFunc<string, IrWork> resolve;

        public FSharpSet<string> candidateWorkSet;

        public string obsWorkId;

        public FSharpSet<string> visitedNext;

        [DebuggerNonUserCode]
        internal ChainDurationMapper(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, string obsWorkId, FSharpSet<string> visitedNext)
        {
            this.ir = ir;
            this.durationOverrides = durationOverrides;
            this.resolve = resolve;
            this.candidateWorkSet = candidateWorkSet;
            this.obsWorkId = obsWorkId;
            this.visitedNext = visitedNext;
        }

        public override double Invoke(string nxtId)
        {
            // ListModule.Find searches ir.Works in order and throws KeyNotFoundException when no
            // work has this id, so nxtId must name an existing work.
            IrWork irWork = ListModule.Find(new WorkIdMatcher2(nxtId), ir.Works);
            // When the next work is the observed work itself, its own duration is returned rather
            // than continuing through ChainDurationMs.
            if (string.Equals(nxtId, obsWorkId))
            {
                return CpmAndScanQuantizedTimingEngine.ownWorkDurationMs(durationOverrides, irWork);
            }
            // Otherwise the chain is continued from that work, passing the captured visitedNext
            // set and the observed work id as Some.
            return CpmAndScanQuantizedTimingEngine.ChainDurationMs(ir, durationOverrides, resolve, candidateWorkSet, visitedNext, irWork, FSharpOption<string>.Some(obsWorkId));
        }
    }

    internal sealed class DurationAdder : OptimizedClosures.FSharpFunc<double, double, double>
    {
        [DebuggerNonUserCode]
        internal DurationAdder()
        {
        }

        public override double Invoke(double e1, double e2)
        {
            // Returns the larger of the two values, for example 120.0 and 85.5 give 120.0;
            // Math.Max returns NaN if either argument is NaN.
            return Math.Max(e1, e2);
        }

        internal static readonly DurationAdder Instance = new DurationAdder();
    }

    internal sealed class CallIndexSelector2 : FSharpFunc<IrCallSpec, int>
    {
        [DebuggerNonUserCode]
        internal CallIndexSelector2()
        {
        }

        public override int Invoke(IrCallSpec c)
        {
            // Projects a call spec to its CallIndex, giving an integer key for each call.
            return c.CallIndex;
        }

        internal static readonly CallIndexSelector2 Instance = new CallIndexSelector2();
    }

    internal sealed class CallIdSelector3 : FSharpFunc<IrCallSpec, string>
    {
        [DebuggerNonUserCode]
        internal CallIdSelector3()
        {
        }

        public override string Invoke(IrCallSpec c)
        {
            // Projects a call spec to its CallId string.
            return c.CallId;
        }

        internal static readonly CallIdSelector3 Instance = new CallIdSelector3();
    }

    internal sealed class DoneCallsContainsKey2 : FSharpFunc<string, bool>
    {
        public FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls;

        [DebuggerNonUserCode]
        internal DoneCallsContainsKey2(FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls)
        {
            this.doneCalls = doneCalls;
        }

        public override bool Invoke(string p)
        {
            // Reads doneCalls.contents at call time, so a map that the owner of the reference
            // later replaces is seen by the next check.
            return MapModule.ContainsKey(p, doneCalls.contents);
        }
    }

    internal sealed class PredecessorsDonePredicate : FSharpFunc<IrCallSpec, bool>
    {
        public FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls;

        [DebuggerNonUserCode]
        internal PredecessorsDonePredicate(FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>> doneCalls)
        {
            this.doneCalls = doneCalls;
        }

        public override bool Invoke(IrCallSpec c)
        {
            // True when every predecessor call id is already a key in the done-calls map; an empty
            // predecessor list makes ForAll return true, so a call without predecessors always
            // passes.
            return ListModule.ForAll(new DoneCallsContainsKey2(doneCalls), c.PredecessorCallIds);
        }
    }

    internal sealed class CallIdSetMember : FSharpFunc<string, bool>
    {
        public FSharpSet<string> callIds;

        [DebuggerNonUserCode]
        internal CallIdSetMember(FSharpSet<string> callIds)
        {
            this.callIds = callIds;
        }

        public override bool Invoke(string p)
        {
            // Membership test against the captured set of call ids; the set is immutable, so the
            // answer for a given id never changes.
            return SetModule.Contains(p, callIds);
        }
    }
}
