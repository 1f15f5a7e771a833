/*
 * Closure objects that F# list, map and set functions take as callbacks to search a control
 * project's works and edge groups. Each derives from FSharpFunc, stores what it captures in public
 * fields set by its constructor, and does its work in Invoke; those that capture nothing share one
 * static Instance. The edge filters here skip explicit-reset groups, then test a group's Sources
 * and Targets refs for ordinal equality with a work Id or for membership in an Id-keyed map.
 * Composite predicates build smaller ones per call, as UnreferencedIdPredicate →
 * EdgeToKnownTargetFilter → SourceRefEqualsId and OtherKnownTargetFilter. WorkSlotRefs is a record
 * pairing a work with optional slot indices and its declared output channels.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime;

public static partial class DsRtSilsRuntime
{
    /// <summary>
    /// Finds a work in the project by a reference string; the result is the first work in ir.Works,
    /// in list order, that the matcher built from the reference accepts, or None when no work
    /// matches or the list is empty.
    /// </summary>
    [Serializable]
    internal sealed class WorkByIdFinder : FSharpFunc<string, FSharpOption<IrWork>>
    {
        /// <summary>
        /// Project whose Works list is searched on every call; captured at construction, so later
        /// calls see whatever list this instance holds.
        /// </summary>
        public ControlProjectIr ir;
        [DebuggerNonUserCode]
        internal WorkByIdFinder(Melronor.Ir.ControlProjectIr ir)
        {
            this.ir = ir;
        }
        public override FSharpOption<IrWork> Invoke(string id)
        {
            return ListModule.TryFind<IrWork>(new ActiveSystemWorkMatcher(id), ir.Works);
        }
    }
    /// <summary>
    /// Projects an endpoint to its Ref string; the body is the same as TargetRefSelector's, the two
    /// being kept apart only by name.
    /// </summary>
    [Serializable]
    internal sealed class SourceRefSelector : FSharpFunc<EndpointItem, string>
    {
        [DebuggerNonUserCode]
        internal SourceRefSelector()
        {
        }
        public override string Invoke(EndpointItem s)
        {
            return s.Ref;
        }
        internal static readonly SourceRefSelector Instance = new DsRtSilsRuntime.SourceRefSelector();
    }
    /// <summary>
    /// Maps an edge group to the Ref of each of its Sources, keeping list order and duplicates;
    /// explicit-reset groups are not skipped, so callers that need that must filter first, as
    /// EdgeGroupFilter does.
    /// </summary>
    [Serializable]
    internal sealed class EdgeTargetSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal EdgeTargetSelector()
        {
        }
        public override FSharpList<string> Invoke(IrEdgeGroup ed)
        {
            return ListModule.Map<EndpointItem, string>(SourceRefSelector.Instance, ed.Sources);
        }
        internal static readonly EdgeTargetSelector Instance = new DsRtSilsRuntime.EdgeTargetSelector();
    }
    /// <summary>
    /// Keeps only edge groups that are not explicit resets; used with a list filter, a list made
    /// only of reset groups yields an empty list.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        [DebuggerNonUserCode]
        internal EdgeGroupFilter()
        {
        }
        public override bool Invoke(IrEdgeGroup ed)
        {
            return !ed.IsExplicitReset;
        }
        internal static readonly EdgeGroupFilter Instance = new DsRtSilsRuntime.EdgeGroupFilter();
    }
    /// <summary>
    /// Accepts a work when its Id is a member of the captured set; the match is on Id only, so a
    /// QualifiedId or source name in the set matches nothing.
    /// </summary>
    [Serializable]
    internal sealed class OutgoingSourceFilter : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// Set of Ids tested on each call; an empty set rejects every work.
        /// </summary>
        public FSharpSet<string> outgoingSources;
        [DebuggerNonUserCode]
        internal OutgoingSourceFilter(Microsoft.FSharp.Collections.FSharpSet<string> outgoingSources)
        {
            this.outgoingSources = outgoingSources;
        }
        public override bool Invoke(IrWork w)
        {
            return SetModule.Contains<string>(w.Id, outgoingSources);
        }
    }
    /// <summary>
    /// Accepts a work when the reference equals any of five forms, tried in order: Id, QualifiedId,
    /// "System.Flow.Source", "System.Source", or bare SourceName. For a work with SystemName "S",
    /// FlowName "F" and SourceName "W", the refs "S.F.W", "S.W" and "W" all match, besides its Id
    /// and QualifiedId.
    /// </summary>
    [Serializable]
    internal sealed class WorkRefMatcher : FSharpFunc<IrWork, bool>
    {
        public string wref;
        [DebuggerNonUserCode]
        internal WorkRefMatcher(string wref)
        {
            this.wref = wref;
        }
        public override bool Invoke(IrWork w)
        {
            // All comparisons are ordinal and case-sensitive; the composed forms are concatenated
            // afresh for every work tested.
            if (string.Equals(w.Id, wref) || string.Equals(w.QualifiedId, wref) || string.Equals(w.SystemName + "." + w.FlowName + "." + w.SourceName, wref) || string.Equals(w.SystemName + "." + w.SourceName, wref))
            {
                return true;
            }
            // The bare SourceName is checked last; several works in different systems or flows can
            // share a SourceName, so this form alone can match more than one work.
            return string.Equals(w.SourceName, wref);
        }
    }
    /// <summary>
    /// Turns a work into an (Id, work) tuple, the shape F# map builders take, so that a map made
    /// from it is keyed on Id rather than QualifiedId.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdPairing : FSharpFunc<IrWork, System.Tuple<string, IrWork>>
    {
        [DebuggerNonUserCode]
        internal WorkIdPairing()
        {
        }
        public override System.Tuple<string, IrWork> Invoke(Melronor.Ir.IrWork w)
        {
            return new System.Tuple<string, Melronor.Ir.IrWork>(w.Id, w);
        }
        internal static readonly WorkIdPairing Instance = new DsRtSilsRuntime.WorkIdPairing();
    }
    /// <summary>
    /// Tests whether a key is present in the captured Id map; used as a predicate over lists of Ref
    /// strings to keep those that name a known work.
    /// </summary>
    [Serializable]
    internal sealed class ContainsIdPredicate : FSharpFunc<string, bool>
    {
        public FSharpMap<string, IrWork> byId;
        [DebuggerNonUserCode]
        internal ContainsIdPredicate(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId)
        {
            this.byId = byId;
        }
        public override bool Invoke(string key)
        {
            return byId.ContainsKey(key);
        }
    }
    /// <summary>
    /// Projects a target endpoint to its Ref string; used by EdgeTargetList.
    /// </summary>
    [Serializable]
    internal sealed class TargetRefSelector : FSharpFunc<EndpointItem, string>
    {
        [DebuggerNonUserCode]
        internal TargetRefSelector()
        {
        }
        public override string Invoke(EndpointItem t)
        {
            return t.Ref;
        }
        internal static readonly TargetRefSelector Instance = new DsRtSilsRuntime.TargetRefSelector();
    }
    /// <summary>
    /// Maps an edge group to the Ref of each of its Targets in list order; reset groups are
    /// included, and an empty Targets list gives an empty result.
    /// </summary>
    [Serializable]
    internal sealed class EdgeTargetList : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        [DebuggerNonUserCode]
        internal EdgeTargetList()
        {
        }
        public override FSharpList<string> Invoke(IrEdgeGroup ed)
        {
            return ListModule.Map<EndpointItem, string>(TargetRefSelector.Instance, ed.Targets);
        }
        internal static readonly EdgeTargetList Instance = new DsRtSilsRuntime.EdgeTargetList();
    }
    /// <summary>
    /// Ordinal, exact match of an endpoint Ref against the captured id; a null Ref equals a null
    /// id.
    /// </summary>
    [Serializable]
    internal sealed class SourceRefEquals : FSharpFunc<EndpointItem, bool>
    {
        public string id;
        [DebuggerNonUserCode]
        internal SourceRefEquals(string id)
        {
            this.id = id;
        }
        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, id);
        }
    }
    /// <summary>
    /// Accepts a non-reset edge group that lists the captured id among its Sources; a group with
    /// empty Sources never matches.
    /// </summary>
    [Serializable]
    internal sealed class EdgeSourceFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public string id;
        [DebuggerNonUserCode]
        internal EdgeSourceFilter(string id)
        {
            this.id = id;
        }
        public override bool Invoke(IrEdgeGroup ed)
        {
            // Reset groups fall through to the final return false, so they are never counted as
            // leaving the work.
            if (ed.IsExplicitReset)
            {
            }
            else
            {
                return ListModule.Exists<EndpointItem>(new DsRtSilsRuntime.SourceRefEquals(id), ed.Sources);
            }
            return false;
        }
    }
    /// <summary>
    /// Orders works by Uid, then by Id, both ordinal and descending: the operands are swapped, so b
    /// is compared against a. With a.Uid "A" and b.Uid "B" the result is positive, placing b first;
    /// equal Uids fall back to Id the same way, and only equal Uid and Id give 0.
    /// </summary>
    [Serializable]
    internal sealed class WorkOrderComparer : OptimizedClosures.FSharpFunc<IrWork, IrWork, int>
    {
        [DebuggerNonUserCode]
        internal WorkOrderComparer()
        {
        }
        public override int Invoke(IrWork a, IrWork b)
        {
            var uid = b.Uid;
            var id = b.Id;
            string uid2 = a.Uid;
            var id2 = a.Id;
            int num = string.CompareOrdinal(uid, uid2);
            if (num != 0)
            {
                return num;
            }
            return string.CompareOrdinal(id, id2);
        }
        /// <summary>
        /// Shared comparer; it holds no state, so one instance serves every sort.
        /// </summary>
        internal static readonly WorkOrderComparer Instance = new DsRtSilsRuntime.WorkOrderComparer();
    }
    /// <summary>
    /// Looks a work up by exact Id in the captured map, returning None for an unknown Id rather
    /// than throwing; the body is the same as WorkLookupByIdFunc's.
    /// </summary>
    [Serializable]
    internal sealed class WorkLookup : FSharpFunc<string, FSharpOption<Melronor.Ir.IrWork>>
    {
        public FSharpMap<string, IrWork> byId;
        [DebuggerNonUserCode]
        internal WorkLookup(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId)
        {
            this.byId = byId;
        }
        public override FSharpOption<IrWork> Invoke(string id)
        {
            return MapModule.TryFind<string, IrWork>(id, byId);
        }
    }
    /// <summary>
    /// Ordinal equality of an endpoint Ref with the captured id, applied to an edge group's Sources
    /// by EdgeToKnownTargetFilter.
    /// </summary>
    [Serializable]
    internal sealed class SourceRefEqualsId : FSharpFunc<EndpointItem, bool>
    {
        public string id;
        [DebuggerNonUserCode]
        internal SourceRefEqualsId(string id)
        {
            this.id = id;
        }
        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, id);
        }
    }
    /// <summary>
    /// Accepts a target endpoint that names a work in the map other than the captured id;
    /// self-references and refs that are not map keys are rejected.
    /// </summary>
    [Serializable]
    internal sealed class OtherKnownTargetFilter : FSharpFunc<EndpointItem, bool>
    {
        public FSharpMap<string, IrWork> byId;
        public string id;
        [DebuggerNonUserCode]
        internal OtherKnownTargetFilter(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId, string id)
        {
            this.byId = byId;
            this.id = id;
        }
        public override bool Invoke(EndpointItem t)
        {
            // The map check comes first, so an unknown Ref returns false without the id
            // comparison. For an edge from "A" with targets ["A","B"] and "B" mapped, "B" passes;
            // targets ["A"] or ["X"] with "X" unmapped do not.
            if (byId.ContainsKey(t.Ref))
            {
                return !string.Equals(t.Ref, id);
            }
            return false;
        }
    }
    /// <summary>
    /// Accepts a non-reset edge group whose Sources include the captured id and whose Targets
    /// include at least one other known work; the target check is skipped when either of the first
    /// two tests fails.
    /// </summary>
    [Serializable]
    internal sealed class EdgeToKnownTargetFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public FSharpMap<string, IrWork> byId;
        public string id;
        [DebuggerNonUserCode]
        internal EdgeToKnownTargetFilter(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId, string id)
        {
            this.byId = byId;
            this.id = id;
        }
        public override bool Invoke(IrEdgeGroup ed)
        {
            if (!ed.IsExplicitReset && ListModule.Exists<EndpointItem>(new DsRtSilsRuntime.SourceRefEqualsId(id), ed.Sources))
            {
                return ListModule.Exists<EndpointItem>(new DsRtSilsRuntime.OtherKnownTargetFilter(byId, id), ed.Targets);
            }
            return false;
        }
    }
    /// <summary>
    /// Accepts an id that is the source of no non-reset edge group leading to another known work.
    /// An id whose only edges loop back to itself, point at unmapped refs, or are resets passes,
    /// and so does every id when ir.Edges is empty.
    /// </summary>
    [Serializable]
    internal sealed class UnreferencedIdPredicate : FSharpFunc<string, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> byId;
        [DebuggerNonUserCode]
        internal UnreferencedIdPredicate(Melronor.Ir.ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId)
        {
            this.ir = ir;
            this.byId = byId;
        }
        public override bool Invoke(string id)
        {
            // Each call walks all of ir.Edges and builds a new filter per call, so the cost grows
            // with the edge count for every id tested.
            return !ListModule.Exists<IrEdgeGroup>(new DsRtSilsRuntime.EdgeToKnownTargetFilter(byId, id), ir.Edges);
        }
    }
    /// <summary>
    /// Same ordering as WorkOrderComparer: descending by Uid, then descending by Id, both ordinal.
    /// </summary>
    [Serializable]
    internal sealed class WorkPriorityComparer : OptimizedClosures.FSharpFunc<IrWork, IrWork, int>
    {
        [DebuggerNonUserCode]
        internal WorkPriorityComparer()
        {
        }
        public override int Invoke(IrWork a, IrWork b)
        {
            var uid = b.Uid;
            var id = b.Id;
            string uid2 = a.Uid;
            var id2 = a.Id;
            int num = string.CompareOrdinal(uid, uid2);
            if (num != 0)
            {
                return num;
            }
            return string.CompareOrdinal(id, id2);
        }
        internal static readonly WorkPriorityComparer Instance = new DsRtSilsRuntime.WorkPriorityComparer();
    }
    /// <summary>
    /// Map lookup by exact Id returning an option; an Id missing from the map gives None.
    /// </summary>
    [Serializable]
    internal sealed class WorkLookupByIdFunc : FSharpFunc<string, FSharpOption<Melronor.Ir.IrWork>>
    {
        public FSharpMap<string, IrWork> byId;
        [DebuggerNonUserCode]
        internal WorkLookupByIdFunc(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId)
        {
            this.byId = byId;
        }
        public override FSharpOption<IrWork> Invoke(string id)
        {
            return MapModule.TryFind<string, IrWork>(id, byId);
        }
    }
    /// <summary>
    /// Ordinal match of an endpoint Ref against the captured work's Id, read on each call rather
    /// than copied at construction.
    /// </summary>
    [Serializable]
    internal sealed class SourceMatchesWorkId : FSharpFunc<EndpointItem, bool>
    {
        public IrWork w;
        [DebuggerNonUserCode]
        internal SourceMatchesWorkId(Melronor.Ir.IrWork w)
        {
            this.w = w;
        }
        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, w.Id);
        }
    }

    /// <summary>
    /// Ordinal match of an endpoint Ref against the entry work's Id; used on an edge group's
    /// Targets.
    /// </summary>
    [Serializable]
    internal sealed class TargetMatchesEntryId : FSharpFunc<EndpointItem, bool>
    {
        public IrWork entryWork;
        [DebuggerNonUserCode]
        internal TargetMatchesEntryId(Melronor.Ir.IrWork entryWork)
        {
            this.entryWork = entryWork;
        }
        public override bool Invoke(EndpointItem t)
        {
            return string.Equals(t.Ref, entryWork.Id);
        }
    }

    /// <summary>
    /// Accepts a non-reset edge group that has w among its Sources and entryWork among its Targets;
    /// both must hold within the same group, so two separate groups, one from w and one into
    /// entryWork, do not count.
    /// </summary>
    [Serializable]
    internal sealed class EdgeFromWorkToEntry : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork entryWork;
        public IrWork w;
        [DebuggerNonUserCode]
        internal EdgeFromWorkToEntry(Melronor.Ir.IrWork entryWork, Melronor.Ir.IrWork w)
        {
            this.entryWork = entryWork;
            this.w = w;
        }
        public override bool Invoke(IrEdgeGroup ed)
        {
            if (!ed.IsExplicitReset && ListModule.Exists<EndpointItem>(new DsRtSilsRuntime.SourceMatchesWorkId(w), ed.Sources))
            {
                return ListModule.Exists<EndpointItem>(new DsRtSilsRuntime.TargetMatchesEntryId(entryWork), ed.Targets);
            }
            return false;
        }
    }

    /// <summary>
    /// Tests whether any edge group in the project runs from the given work directly to the
    /// captured entry work; only single direct edges count, not paths through other works.
    /// </summary>
    [Serializable]
    internal sealed class HasEdgeForWork : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr ir;
        public IrWork entryWork;
        [DebuggerNonUserCode]
        internal HasEdgeForWork(Melronor.Ir.ControlProjectIr ir, Melronor.Ir.IrWork entryWork)
        {
            this.ir = ir;
            this.entryWork = entryWork;
        }
        public override bool Invoke(IrWork w)
        {
            return ListModule.Exists<IrEdgeGroup>(new DsRtSilsRuntime.EdgeFromWorkToEntry(entryWork, w), ir.Edges);
        }
    }
    /// <summary>
    /// Resolves a target endpoint's Ref to a work through the captured map, giving None for refs
    /// that are not keys.
    /// </summary>
    [Serializable]
    internal sealed class TargetWorkLookup : FSharpFunc<EndpointItem, FSharpOption<IrWork>>
    {
        public FSharpMap<string, IrWork> byId;
        [DebuggerNonUserCode]
        internal TargetWorkLookup(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId)
        {
            this.byId = byId;
        }
        public override FSharpOption<IrWork> Invoke(EndpointItem t)
        {
            return MapModule.TryFind<string, IrWork>(t.Ref, byId);
        }
    }
    /// <summary>
    /// Lists the works an edge group targets, in Targets order; Choose drops refs missing from the
    /// map, so the result can be shorter than Targets or empty. Reset groups are not skipped here.
    /// </summary>
    [Serializable]
    internal sealed class EdgeWorkSelector : FSharpFunc<IrEdgeGroup, FSharpList<IrWork>>
    {
        public FSharpMap<string, IrWork> byId;
        [DebuggerNonUserCode]
        internal EdgeWorkSelector(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byId)
        {
            this.byId = byId;
        }
        public override FSharpList<IrWork> Invoke(IrEdgeGroup ed)
        {
            return ListModule.Choose<EndpointItem, IrWork>(new DsRtSilsRuntime.TargetWorkLookup(byId), ed.Targets);
        }
    }
    /// <summary>
    /// Ordinal match of an endpoint Ref against the cycle-end work's Id.
    /// </summary>
    [Serializable]
    internal sealed class CycleEndRefMatches : FSharpFunc<EndpointItem, bool>
    {
        public IrWork cycleEnd;
        [DebuggerNonUserCode]
        internal CycleEndRefMatches(Melronor.Ir.IrWork cycleEnd)
        {
            this.cycleEnd = cycleEnd;
        }
        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, cycleEnd.Id);
        }
    }

    /// <summary>
    /// Accepts a non-reset edge group that lists the cycle-end work among its Sources; the group's
    /// targets are not examined.
    /// </summary>
    [Serializable]
    internal sealed class CycleEndSourceEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork cycleEnd;
        [DebuggerNonUserCode]
        internal CycleEndSourceEdgeFilter(Melronor.Ir.IrWork cycleEnd)
        {
            this.cycleEnd = cycleEnd;
        }
        public override bool Invoke(IrEdgeGroup ed)
        {
            // Reset groups reach the final return false without their sources being checked.
            if (ed.IsExplicitReset)
            {
            }
            else
            {
                return ListModule.Exists<EndpointItem>(new DsRtSilsRuntime.CycleEndRefMatches(cycleEnd), ed.Sources);
            }
            return false;
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class WorkSlotRefs : IEquatable<WorkSlotRefs>, IStructuralEquatable, IComparable<WorkSlotRefs>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field of the Work property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IrWork Work2;

        /// <summary>
        /// Backing field of GoingSlot despite its name; it is not related to ExecIdSlot, which is
        /// stored in execIdSlotValue.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> ExecSlot;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> finishSlotValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> phaseSlotValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> elapsedSlotValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> execIdSlotValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> tokenRootSlotValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> outputIntentSlotValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<int> faultHs03SlotValue;

        /// <summary>
        /// Output channel names declared for the work, exposed through DeclaredOutChannels.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> declaredOutChannelsValue;

        /// <summary>
        /// The record's fields are numbered 0 to 9 by these mapping attributes, in the same order
        /// as the constructor's parameters.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal IrWork Work
        {
            [DebuggerNonUserCode]
            get
            {
                return Work2;
            }
        }

        /// <summary>
        /// Optional slot index read from the field named ExecSlot; None means the record carries no
        /// such slot.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal FSharpOption<int> GoingSlot
        {
            [DebuggerNonUserCode]
            get
            {
                return ExecSlot;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal FSharpOption<int> FinishSlot
        {
            [DebuggerNonUserCode]
            get
            {
                return finishSlotValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal FSharpOption<int> PhaseSlot
        {
            [DebuggerNonUserCode]
            get
            {
                return phaseSlotValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal FSharpOption<int> ElapsedSlot
        {
            [DebuggerNonUserCode]
            get
            {
                return elapsedSlotValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal FSharpOption<int> ExecIdSlot
        {
            [DebuggerNonUserCode]
            get
            {
                return execIdSlotValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        internal FSharpOption<int> TokenRootSlot
        {
            [DebuggerNonUserCode]
            get
            {
                return tokenRootSlotValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        internal FSharpOption<int> OutputIntentSlot
        {
            [DebuggerNonUserCode]
            get
            {
                return outputIntentSlotValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        internal FSharpOption<int> FaultHs03Slot
        {
            [DebuggerNonUserCode]
            get
            {
                return faultHs03SlotValue;
            }
        }

        /// <summary>
        /// Channel list set at construction; this type never changes it.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        internal FSharpList<string> DeclaredOutChannels
        {
            [DebuggerNonUserCode]
            get
            {
                return declaredOutChannelsValue;
            }
        }

        /// <summary>
        /// The dynamic-dependency attribute keeps this type's fields and properties from being
        /// trimmed, so code reaching them by reflection still finds them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DsRtSilsRuntime.WorkSlotRefs))]
        internal WorkSlotRefs(Melronor.Ir.IrWork work, FSharpOption<int> goingSlot, FSharpOption<int> finishSlot, FSharpOption<int> phaseSlot, FSharpOption<int> elapsedSlot, FSharpOption<int> execIdSlot, FSharpOption<int> tokenRootSlot, FSharpOption<int> outputIntentSlot, FSharpOption<int> faultHs03Slot, Microsoft.FSharp.Collections.FSharpList<string> declaredOutChannels)
        {
            // Each parameter is stored as given, with no null or range check; the goingSlot
            // argument goes into ExecSlot.
            Work2 = work;
            ExecSlot = goingSlot;
            finishSlotValue = finishSlot;
            phaseSlotValue = phaseSlot;
            elapsedSlotValue = elapsedSlot;
            execIdSlotValue = execIdSlot;
            tokenRootSlotValue = tokenRootSlot;
            outputIntentSlotValue = outputIntentSlot;
            faultHs03SlotValue = faultHs03Slot;
            declaredOutChannelsValue = declaredOutChannels;
        }
    }
}
