/*
 * These are the function objects that TypedPlcIr passes to F# list, set and map functions
 * (ListModule.Filter, Map, Collect, Exists, Distinct and SetModule/MapModule lookups) while it
 * walks a ControlProjectIr. They compile interlock guard expressions, select and filter works and
 * API rounds tied to origin works, detect works that lift-call a target with a latch action, and
 * gather the token-source references that reach each work through transfer edges. Each class
 * derives from FSharpFunc and does its job in Invoke, reading only values its constructor stored.
 * Classes that capture nothing expose one static instance for reuse. The remaining wrappers take a
 * two-argument function one argument at a time.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    internal sealed partial class InterlockPairMapper : FSharpFunc<System.Tuple<IrWork, IrInterlockSpec>, System.Tuple<IrInterlockSpec, ScalarExpression>>
    {
        /// <summary>
        /// Stores the whole code-generation context unchanged so each Invoke can forward it to
        /// CompileGuardExpression. The HashSet, lists and dictionaries are kept as references, not
        /// copies, so every mapper built from them and the caller share the same instances.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal InterlockPairMapper(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<TypedPlcIr.PlcVarSpec> vars, List<TypedPlcIr.PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<TypedPlcIr.SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap) : base()
        {
            this.ir = ir;
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.vars = vars;
            this.rungs = rungs;
            this.tokSymToMeasSym = tokSymToMeasSym;
            this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
            this.productFieldsByName = productFieldsByName;
            this.productFieldIsTriBool = productFieldIsTriBool;
            this.tokMeasByName = tokMeasByName;
            this.wFinishSnap = wFinishSnap;
            this.obsValidExprBySnapSym = obsValidExprBySnapSym;
            this.allEntries = allEntries;
            this.orderedWorksForRef = orderedWorksForRef;
            this.edgePulseB0Rungs = edgePulseB0Rungs;
            this.edgePulseMap = edgePulseMap;
        }

        /// <summary>
        /// Maps one (work, interlock) pair to (interlock, compiled guard), keeping the original
        /// spec next to its expression so callers can still read the spec's other data after
        /// compiling.
        /// </summary>
        public override Tuple<IrInterlockSpec, ScalarExpression> Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
        {
            IrWork work = tupledArg.Item1;
            IrInterlockSpec interlock = tupledArg.Item2;
            // The scope comes from IrInputBindings.workScope of this pair's own work, so two
            // interlocks on different works compile against different scopes. The boolean passed
            // here is true, while ScopedInterlockExpressionMapper passes false.
            return new Tuple<IrInterlockSpec, ScalarExpression>(interlock, TypedPlcIr.CompileGuardExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, IrInputBindings.workScope(work), true, interlock.SourceExpr));
        }
    }

    /// <summary>
    /// Compiles an interlock's SourceExpr against one scope fixed at construction, unlike
    /// InterlockPairMapper, which derives a scope for each work. Unlike that mapper it returns only
    /// the expression and drops the spec, so the output list lines up with the input list by
    /// position only.
    /// </summary>
    [Serializable]
    internal sealed class ScopedInterlockExpressionMapper : FSharpFunc<IrInterlockSpec, ScalarExpression>
    {
        public ControlProjectIr ir;

        public IoBindingPlanV2 ioPlan;

        /// <summary>
        /// Held by reference, so anything CompileGuardExpression adds to this set during one Invoke
        /// is seen by later calls and by the caller.
        /// </summary>
        public HashSet<string> usedNames;

        public List<TypedPlcIr.PlcVarSpec> vars;

        public List<TypedPlcIr.PlcRungSpec> rungs;

        public Dictionary<string, string> tokSymToMeasSym;

        public HashSet<string> notApplicableOrUnmeasuredFields;

        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

        public HashSet<string> productFieldIsTriBool;

        public Dictionary<string, string> tokMeasByName;

        public Dictionary<string, string> wFinishSnap;

        public Dictionary<string, ScalarExpression> obsValidExprBySnapSym;

        public FSharpList<TypedPlcIr.SymEntry> allEntries;

        public FSharpList<IrWork> orderedWorksForRef;

        public List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs;

        public Dictionary<string, string> edgePulseMap;

        /// <summary>
        /// Scope string used for every expression this instance compiles.
        /// </summary>
        public string scope;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ScopedInterlockExpressionMapper(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<TypedPlcIr.PlcVarSpec> vars, List<TypedPlcIr.PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<TypedPlcIr.SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope) : base()
        {
            this.ir = ir;
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.vars = vars;
            this.rungs = rungs;
            this.tokSymToMeasSym = tokSymToMeasSym;
            this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
            this.productFieldsByName = productFieldsByName;
            this.productFieldIsTriBool = productFieldIsTriBool;
            this.tokMeasByName = tokMeasByName;
            this.wFinishSnap = wFinishSnap;
            this.obsValidExprBySnapSym = obsValidExprBySnapSym;
            this.allEntries = allEntries;
            this.orderedWorksForRef = orderedWorksForRef;
            this.edgePulseB0Rungs = edgePulseB0Rungs;
            this.edgePulseMap = edgePulseMap;
            this.scope = scope;
        }

        public override ScalarExpression Invoke(IrInterlockSpec cilk)
        {
            // Same argument order as in InterlockPairMapper except for the fixed scope and the
            // boolean flag, which is false here.
            return TypedPlcIr.CompileGuardExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, cilk.SourceExpr);
        }
    }

    /// <summary>
    /// Key selector returning a work's Id; use the shared IdSelector instance instead of allocating
    /// a new one.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector4 : FSharpFunc<IrWork, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkIdSelector4() : base()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly TypedPlcIr.WorkIdSelector4 IdSelector = new TypedPlcIr.WorkIdSelector4();
    }

    /// <summary>
    /// True for works flagged IsOriginWork; handy with ListModule.Filter or Exists over a work
    /// list.
    /// </summary>
    [Serializable]
    internal sealed class OriginWorkPredicate : FSharpFunc<IrWork, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal OriginWorkPredicate() : base()
        {
        }

        public override bool Invoke(IrWork w)
        {
            return w.IsOriginWork;
        }

        internal static readonly TypedPlcIr.OriginWorkPredicate OriginPredicate = new TypedPlcIr.OriginWorkPredicate();
    }

    /// <summary>
    /// Projects an API round to its (SystemName, ApiName) pair. System.Tuple compares its items by
    /// value, so these pairs work as grouping or distinct keys.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundSystemApiSelector : FSharpFunc<IrApiRound, Tuple<string, string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ApiRoundSystemApiSelector() : base()
        {
        }

        public override Tuple<string, string> Invoke(IrApiRound r)
        {
            return new Tuple<string, string>(r.SystemName, r.ApiName);
        }

        /// <summary>
        /// Shared instance; the class captures nothing, so one object serves every caller.
        /// </summary>
        internal static readonly TypedPlcIr.ApiRoundSystemApiSelector ApiNamePairSelector = new TypedPlcIr.ApiRoundSystemApiSelector();
    }

    /// <summary>
    /// Keeps API rounds whose CommandWorkId belongs to the origin summary's OriginEntries set.
    /// </summary>
    [Serializable]
    internal sealed class OriginPostureCommandFilter : FSharpFunc<IrApiRound, bool>
    {
        public TypedPlcIr.OriginPostureSummary originSummary;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal OriginPostureCommandFilter(TypedPlcIr.OriginPostureSummary originSummary) : base()
        {
            this.originSummary = originSummary;
        }

        public override bool Invoke(IrApiRound r)
        {
            // SetModule.Contains looks the id up in an F# Set by ordinal comparison, so the match
            // is exact and case-sensitive.
            return SetModule.Contains<string>(r.CommandWorkId, originSummary.OriginEntries);
        }
    }

    /// <summary>
    /// Produces the same (SystemName, ApiName) pair as ApiRoundSystemApiSelector; the two are
    /// interchangeable.
    /// </summary>
    [Serializable]
    internal sealed class RoundSystemApiPairSelector : FSharpFunc<IrApiRound, Tuple<string, string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RoundSystemApiPairSelector() : base()
        {
        }

        public override Tuple<string, string> Invoke(IrApiRound r)
        {
            return new Tuple<string, string>(r.SystemName, r.ApiName);
        }

        internal static readonly TypedPlcIr.RoundSystemApiPairSelector SystemApiPairSelector = new TypedPlcIr.RoundSystemApiPairSelector();
    }

    /// <summary>
    /// Same test as OriginPostureCommandFilter, but against a bare set of origin work ids passed in
    /// directly rather than one read from a summary.
    /// </summary>
    [Serializable]
    internal sealed class OriginWorkIdSetFilter : FSharpFunc<IrApiRound, bool>
    {
        public FSharpSet<string> originWorkIdSet;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal OriginWorkIdSetFilter(FSharpSet<string> originWorkIdSet) : base()
        {
            this.originWorkIdSet = originWorkIdSet;
        }

        public override bool Invoke(IrApiRound r)
        {
            return SetModule.Contains<string>(r.CommandWorkId, originWorkIdSet);
        }
    }

    /// <summary>
    /// Returns w.Id, like WorkIdSelector4, through its own static Instance.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdKeySelector2 : FSharpFunc<IrWork, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkIdKeySelector2() : base()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly TypedPlcIr.WorkIdKeySelector2 Instance = new TypedPlcIr.WorkIdKeySelector2();
    }

    /// <summary>
    /// Selects works reachable from an origin while leaving the origin works themselves out.
    /// </summary>
    [Serializable]
    internal sealed class OriginReachableWorkFilter : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> originReachableIds;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal OriginReachableWorkFilter(FSharpSet<string> originReachableIds) : base()
        {
            this.originReachableIds = originReachableIds;
        }

        public override bool Invoke(IrWork w)
        {
            // Origin works fail the test even when their id is in the set. With originReachableIds
            // = {O, A, B} and O the origin work, only A and B pass.
            if (!w.IsOriginWork)
            {
                return originReachableIds.Contains(w.Id);
            }
            return false;
        }
    }

    /// <summary>
    /// Tests whether a call binding targets TargetWork and carries an ActionLatch action policy.
    /// </summary>
    [Serializable]
    internal sealed class ActionLatchCallMatcher : FSharpFunc<IrCallSpec, bool>
    {
        public IrWork TargetWork;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ActionLatchCallMatcher(IrWork w) : base()
        {
            this.TargetWork = w;
        }

        public override bool Invoke(IrCallSpec cb)
        {
            // A binding names its target in one of three ways: the work's Id, its QualifiedId, or
            // its SourceName together with a matching TargetSystemName. For a work with Id "w7",
            // QualifiedId "SysA.Press" and SourceName "Press" in system "SysA", TargetWorkId
            // "Press" matches only when TargetSystemName is "SysA".
            bool targetsWork = string.Equals(TargetWork.Id, cb.TargetWorkId)
                || string.Equals(TargetWork.QualifiedId, cb.TargetWorkId)
                || (string.Equals(TargetWork.SystemName, cb.TargetSystemName) && string.Equals(TargetWork.SourceName, cb.TargetWorkId));
            if (!targetsWork)
            {
                return false;
            }
            // F# represents None as null, so a null option means the binding has no action and
            // cannot match.
            FSharpOption<Melronor.Core.ActionPolicy> action = cb.ActionOpt;
            if (action != null)
            {
                // Only the ActionLatch case counts; every other action policy returns false.
                if (action.Value is Melronor.Core.ActionPolicy.ActionLatch)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Finds works that may lift-call into TargetWork's system and have at least one latch-action
    /// call binding aimed at TargetWork.
    /// </summary>
    [Serializable]
    internal sealed class LiftCallableWorkPredicate : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr ir;

        public IrWork TargetWork;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal LiftCallableWorkPredicate(ControlProjectIr ir, IrWork w) : base()
        {
            this.ir = ir;
            this.TargetWork = w;
        }

        public override bool Invoke(IrWork cw)
        {
            // The role check runs first, so call bindings are scanned only for works whose system
            // IrCutRoles allows to call a lift into the target's system.
            if (IrCutRoles.canCallLiftToTargetWork(ir, cw.SystemName, TargetWork.SystemName))
            {
                // A fresh matcher is built on each Invoke. It captures only TargetWork, so
                // building it once per instance would give the same result.
                return ListModule.Exists<IrCallSpec>(new TypedPlcIr.ActionLatchCallMatcher(TargetWork), cw.CallBindings);
            }
            return false;
        }
    }

    /// <summary>
    /// Returns an endpoint's Ref string, the key that wTokenRoot, work ids and flowExitSpecs are
    /// looked up by.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefSelector : FSharpFunc<Melronor.Core.EndpointItem, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EndpointRefSelector() : base()
        {
        }

        public override string Invoke(Melronor.Core.EndpointItem s)
        {
            return s.Ref;
        }

        internal static readonly TypedPlcIr.EndpointRefSelector RefSelector = new TypedPlcIr.EndpointRefSelector();
    }

    /// <summary>
    /// Accepts an edge source only if it can supply a token to w: not in the drop role, not w
    /// itself, and present as a key in wTokenRoot.
    /// </summary>
    [Serializable]
    internal sealed class NonDropSourceTokenFilter : FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
        public Dictionary<string, string> wTokenRoot;

        public IrWork w;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal NonDropSourceTokenFilter(Dictionary<string, string> wTokenRoot, IrWork w) : base()
        {
            this.wTokenRoot = wTokenRoot;
            this.w = w;
        }

        public override bool Invoke(Melronor.Core.EndpointItem s)
        {
            Melronor.Core.EndpointRole role = s.Role;
            Melronor.Core.EndpointRole dropRole = Melronor.Core.EndpointRole.DropRole;
            // Sources with the drop role and self-references (Ref equal to w.Id) are rejected
            // before the dictionary is consulted.
            if (!role.Equals(dropRole, LanguagePrimitives.GenericEqualityComparer) && !string.Equals(s.Ref, w.Id))
            {
                // Only the presence of the key counts here; the mapped value is not read.
                return wTokenRoot.ContainsKey(s.Ref);
            }
            return false;
        }
    }

    /// <summary>
    /// For one edge group, lists the refs of its sources that pass NonDropSourceTokenFilter for w,
    /// in source order; duplicates across edge groups are removed by WorkTokenRootsMapper.
    /// </summary>
    [Serializable]
    internal sealed class WorkTokenSourceRefsMapper : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        public Dictionary<string, string> wTokenRoot;

        public IrWork w;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkTokenSourceRefsMapper(Dictionary<string, string> wTokenRoot, IrWork w) : base()
        {
            this.wTokenRoot = wTokenRoot;
            this.w = w;
        }

        public override FSharpList<string> Invoke(IrEdgeGroup ed)
        {
            return ListModule.Map<Melronor.Core.EndpointItem, string>(TypedPlcIr.EndpointRefSelector.RefSelector, ListModule.Filter<Melronor.Core.EndpointItem>(new TypedPlcIr.NonDropSourceTokenFilter(wTokenRoot, w), ed.Sources));
        }
    }

    /// <summary>
    /// Matches an endpoint whose Ref equals the captured work's Id.
    /// </summary>
    [Serializable]
    internal sealed class EndpointWorkIdMatcher : FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
        public IrWork w;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EndpointWorkIdMatcher(IrWork w) : base()
        {
            this.w = w;
        }

        public override bool Invoke(Melronor.Core.EndpointItem t)
        {
            return string.Equals(t.Ref, w.Id);
        }
    }

    /// <summary>
    /// Keeps edge groups that are transfers and list w among their targets.
    /// </summary>
    [Serializable]
    internal sealed class TransferTargetEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork w;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal TransferTargetEdgeFilter(IrWork w) : base()
        {
            this.w = w;
        }

        public override bool Invoke(IrEdgeGroup ed)
        {
            // Non-transfer edges are rejected before the targets are searched, so a non-transfer
            // edge into w never contributes token sources.
            if (ed.IsTransfer)
            {
                return ListModule.Exists<Melronor.Core.EndpointItem>(new TypedPlcIr.EndpointWorkIdMatcher(w), ed.Targets);
            }
            return false;
        }
    }

    /// <summary>
    /// Builds, for one work, the pair (w.Id, refs of the token-carrying works that feed it through
    /// transfer edges).
    /// </summary>
    [Serializable]
    internal sealed class WorkTokenRootsMapper : FSharpFunc<IrWork, Tuple<string, FSharpList<string>>>
    {
        public ControlProjectIr ir;

        public Dictionary<string, string> wTokenRoot;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkTokenRootsMapper(ControlProjectIr ir, Dictionary<string, string> wTokenRoot) : base()
        {
            this.ir = ir;
            this.wTokenRoot = wTokenRoot;
        }

        public override Tuple<string, FSharpList<string>> Invoke(IrWork w)
        {
            // Filters ir.Edges to transfer edges that target w, collects their qualifying source
            // refs, then removes duplicates, keeping first-occurrence order. Example: transfer
            // A→W, transfer {A, B as drop}→W and non-transfer C→W, with A, B and C all in
            // wTokenRoot, yield ("W", ["A"]): B fails the drop-role test and C's edge is not a
            // transfer. A work with no matching edges gets an empty list.
            return new Tuple<string, FSharpList<string>>(w.Id, ListModule.Distinct<string>(ListModule.Collect<IrEdgeGroup, string>(new TypedPlcIr.WorkTokenSourceRefsMapper(wTokenRoot, w), ListModule.Filter<IrEdgeGroup>(new TypedPlcIr.TransferTargetEdgeFilter(w), ir.Edges))));
        }
    }

    /// <summary>
    /// Looks up an endpoint's Ref in flowExitSpecs; returns None when the ref has no entry and Some
    /// holding the stored int otherwise.
    /// </summary>
    [Serializable]
    internal sealed class FlowExitSpecLookup : FSharpFunc<Melronor.Core.EndpointItem, FSharpOption<int>>
    {
        public FSharpMap<string, int> flowExitSpecs;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal FlowExitSpecLookup(FSharpMap<string, int> flowExitSpecs) : base()
        {
            this.flowExitSpecs = flowExitSpecs;
        }

        public override FSharpOption<int> Invoke(Melronor.Core.EndpointItem t)
        {
            return MapModule.TryFind<string, int>(t.Ref, flowExitSpecs);
        }
    }

    /// <summary>
    /// Accepts every endpoint whose role is not ExitRole.
    /// </summary>
    [Serializable]
    internal sealed class NonExitRoleFilter : FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal NonExitRoleFilter() : base()
        {
        }

        public override bool Invoke(Melronor.Core.EndpointItem t)
        {
            Melronor.Core.EndpointRole role = t.Role;
            Melronor.Core.EndpointRole exitRole = Melronor.Core.EndpointRole.ExitRole;
            // Roles are compared by F# structural equality, the same way NonDropSourceTokenFilter
            // compares against DropRole.
            return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly TypedPlcIr.NonExitRoleFilter ExitRoleExclusion = new TypedPlcIr.NonExitRoleFilter();
    }

    /// <summary>
    /// Holds the function returned after a first string argument has been applied and forwards the
    /// int argument to it; returned by StringToIntStringCurrier.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringPartialApplier : FSharpFunc<int, string>
    {
        /// <summary>
        /// The DebuggerBrowsable setting hides this field from debugger variable windows; it has no
        /// effect at run time.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerIntFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntToStringPartialApplier(FSharpFunc<int, string> clo2) : base()
        {
            this.InnerIntFunction = clo2;
        }

        public override string Invoke(int arg20)
        {
            return InnerIntFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Wraps a curried string→int→string function. Invoke applies the string right away and returns
    /// an IntToStringPartialApplier for the int, so f.Invoke(s).Invoke(n) gives the same result as
    /// the wrapped function given s then n.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringCurrier : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> OuterStringFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToIntStringCurrier(FSharpFunc<string, FSharpFunc<int, string>> clo1) : base()
        {
            this.OuterStringFunction = clo1;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            // The outer function runs once per string argument here, not when the returned
            // function is later called.
            FSharpFunc<int, string> clo = OuterStringFunction.Invoke(arg10);
            return new TypedPlcIr.IntToStringPartialApplier(clo);
        }
    }

    /// <summary>
    /// Forwards an int to the stored function; same behaviour as IntToStringPartialApplier,
    /// produced by StringToIntStringFactory.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> TargetIntFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntToStringWrapper(FSharpFunc<int, string> clo2) : base()
        {
            this.TargetIntFunction = clo2;
        }

        public override string Invoke(int arg20)
        {
            return TargetIntFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same one-argument-at-a-time wrapping as StringToIntStringCurrier, returning
    /// IntToStringWrapper for the second argument.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringFactory : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> OuterStringToIntFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToIntStringFactory(FSharpFunc<string, FSharpFunc<int, string>> clo1) : base()
        {
            this.OuterStringToIntFunction = clo1;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> clo = OuterStringToIntFunction.Invoke(arg10);
            return new TypedPlcIr.IntToStringWrapper(clo);
        }
    }

    /// <summary>
    /// Forwards the second string argument to the function obtained from the first; returned by
    /// StringPairCurrier.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringApplier : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerStringFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToStringApplier(FSharpFunc<string, string> clo2) : base()
        {
            this.InnerStringFunction = clo2;
        }

        public override string Invoke(string arg20)
        {
            return InnerStringFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Wraps a curried string→string→string function, applying the first string immediately and the
    /// second through StringToStringApplier.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCurrier : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterStringPairFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringPairCurrier(FSharpFunc<string, FSharpFunc<string, string>> clo1) : base()
        {
            this.OuterStringPairFunction = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> clo = OuterStringPairFunction.Invoke(arg10);
            return new TypedPlcIr.StringToStringApplier(clo);
        }
    }

    /// <summary>
    /// Forwarding wrapper for the second string argument, produced by StringStringFunctionFactory.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringWrapper : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerStringFunctionB;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringToStringWrapper(FSharpFunc<string, string> clo2) : base()
        {
            this.InnerStringFunctionB = clo2;
        }

        public override string Invoke(string arg20)
        {
            return InnerStringFunctionB.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same two-step application as StringPairCurrier, returning StringToStringWrapper for the
    /// second argument.
    /// </summary>
    [Serializable]
    internal sealed class StringStringFunctionFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterStringStringFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringStringFunctionFactory(FSharpFunc<string, FSharpFunc<string, string>> clo1) : base()
        {
            this.OuterStringStringFunction = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> clo = OuterStringStringFunction.Invoke(arg10);
            return new TypedPlcIr.StringToStringWrapper(clo);
        }
    }

    /// <summary>
    /// Forwards its string to the stored function and returns that function's result, which equals
    /// the input only if the stored function leaves it unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringIdentityWrapper : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> TargetStringFunction;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringIdentityWrapper(FSharpFunc<string, string> clo2) : base()
        {
            this.TargetStringFunction = clo2;
        }

        public override string Invoke(string arg20)
        {
            // No checks or conversions are added; any exception from the stored function reaches
            // the caller unchanged.
            return TargetStringFunction.Invoke(arg20);
        }
    }
}
