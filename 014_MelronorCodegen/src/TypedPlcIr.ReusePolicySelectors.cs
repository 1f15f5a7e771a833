/*
 * Supplies small F# function objects that TypedPlcIr hands to F# list, map and set operations.
 * They test works, call bindings, endpoint items, edge groups and product schemas, or pull ids and
 * policies out of records and tuples. Each class derives from FSharpFunc, so it can be passed
 * straight to calls such as ListModule.Exists, ListModule.TryFind or ListModule.Map. Classes that
 * need context capture it in public fields set once by the constructor, and most classes without
 * captured state share one static Instance. Identifiers are compared with string.Equals, which is
 * ordinal and case-sensitive, and two null strings count as equal.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    /// <summary>
    /// A two-argument closure built on OptimizedClosures.FSharpFunc, so a caller holding both
    /// arguments calls Invoke(map, expr) in one step instead of applying them one at a time. The
    /// symbol map comes first, so a partial application can fix one map and reuse it across many
    /// expressions. The result is whatever TypedPlcIr.RemapSymbols returns.
    /// </summary>
    [Serializable]
    internal sealed class SymbolMapRewriter : OptimizedClosures.FSharpFunc<FSharpMap<string, string>, Melronor.Ir.ScalarExpression, Melronor.Ir.ScalarExpression>
    {
        [DebuggerNonUserCode]
        internal SymbolMapRewriter()
        {
        }

        public override Melronor.Ir.ScalarExpression Invoke(FSharpMap<string, string> symMap, Melronor.Ir.ScalarExpression expr)
        {
            return TypedPlcIr.RemapSymbols(symMap, expr);
        }

        /// <summary>
        /// The closure captures nothing, so one shared instance serves every caller.
        /// </summary>
        internal static readonly SymbolMapRewriter Instance = new SymbolMapRewriter();
    }

    /// <summary>
    /// Reads the ReuseCompleted flag of a call binding. HasReusableCallPredicate uses it as its
    /// inner test.
    /// </summary>
    [Serializable]
    internal sealed class ReuseCompletedPredicate : FSharpFunc<Melronor.Ir.IrCallSpec, bool>
    {
        [DebuggerNonUserCode]
        internal ReuseCompletedPredicate()
        {
        }

        public override bool Invoke(Melronor.Ir.IrCallSpec cb)
        {
            return cb.ReuseCompleted;
        }

        internal static readonly ReuseCompletedPredicate Instance = new ReuseCompletedPredicate();
    }

    [Serializable]
    internal sealed class HasReusableCallPredicate : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        [DebuggerNonUserCode]
        internal HasReusableCallPredicate()
        {
        }

        public override bool Invoke(Melronor.Ir.IrWork w)
        {
            // True as soon as any call binding has ReuseCompleted set. A work with an empty
            // CallBindings list gives false.
            return ListModule.Exists<Melronor.Ir.IrCallSpec>(ReuseCompletedPredicate.Instance, w.CallBindings);
        }

        internal static readonly HasReusableCallPredicate Instance = new HasReusableCallPredicate();
    }

    /// <summary>
    /// Matches a scalar field by Name alone and ignores its kind and default. Two fields with null
    /// names compare equal.
    /// </summary>
    [Serializable]
    internal sealed class SameNameFieldPredicate : FSharpFunc<Melronor.Ir.IrScalarField, bool>
    {
        public Melronor.Ir.IrScalarField TargetField;

        [DebuggerNonUserCode]
        internal SameNameFieldPredicate(Melronor.Ir.IrScalarField f)
        {
            this.TargetField = f;
        }

        public override bool Invoke(Melronor.Ir.IrScalarField sf)
        {
            return string.Equals(sf.Name, TargetField.Name);
        }
    }

    /// <summary>
    /// Tests whether a product schema lacks a usable default for the captured field.
    /// </summary>
    [Serializable]
    internal sealed class MissingDefaultFieldPredicate : FSharpFunc<Melronor.Ir.IrProductSchema, bool>
    {
        public Melronor.Ir.IrScalarField TargetField;

        [DebuggerNonUserCode]
        internal MissingDefaultFieldPredicate(Melronor.Ir.IrScalarField f)
        {
            this.TargetField = f;
        }

        public override bool Invoke(Melronor.Ir.IrProductSchema sp)
        {
            // TryFind returns only the first field with the same name, so later duplicates in
            // sp.Fields are never checked.
            FSharpOption<Melronor.Ir.IrScalarField> fSharpOption = ListModule.TryFind(new SameNameFieldPredicate(TargetField), sp.Fields);
            // An F# None option is null at runtime. A non-null result means the schema declares a
            // field with this name.
            if (fSharpOption != null)
            {
                FSharpOption<Melronor.Ir.IrScalarField> fSharpOption2 = fSharpOption;
                Melronor.Ir.IrScalarField value = fSharpOption2.Value;
                // Present but with a null DefaultValue still counts as missing. For schema fields
                // [A with default, B without], target B gives true and target A gives false.
                return value.DefaultValue == null;
            }
            // The schema has no field of that name at all, which also counts as missing. For
            // target C in the schema above, the result is true.
            return true;
        }
    }

    /// <summary>
    /// Adapts TypedPlcIr.HasPulseDuration into an F# predicate over ActionPolicy, with no extra
    /// logic.
    /// </summary>
    [Serializable]
    internal sealed class PolicyPredicateFirst : FSharpFunc<Melronor.Core.ActionPolicy, bool>
    {
        [DebuggerNonUserCode]
        internal PolicyPredicateFirst()
        {
        }

        public override bool Invoke(Melronor.Core.ActionPolicy _arg2)
        {
            return TypedPlcIr.HasPulseDuration(_arg2);
        }

        internal static readonly PolicyPredicateFirst Instance = new PolicyPredicateFirst();
    }

    /// <summary>
    /// Adapts TypedPlcIr.HasNormalDuration into an F# predicate over ActionPolicy, with no extra
    /// logic.
    /// </summary>
    [Serializable]
    internal sealed class PolicyPredicateSecond : FSharpFunc<Melronor.Core.ActionPolicy, bool>
    {
        [DebuggerNonUserCode]
        internal PolicyPredicateSecond()
        {
        }

        public override bool Invoke(Melronor.Core.ActionPolicy _arg3)
        {
            return TypedPlcIr.HasNormalDuration(_arg3);
        }

        internal static readonly PolicyPredicateSecond Instance = new PolicyPredicateSecond();
    }

    /// <summary>
    /// Projects a (key, policy) pair to its policy and drops the key.
    /// </summary>
    [Serializable]
    internal sealed class PolicyOfEntrySelector : FSharpFunc<Tuple<string, Melronor.Core.ActionPolicy>, Melronor.Core.ActionPolicy>
    {
        [DebuggerNonUserCode]
        internal PolicyOfEntrySelector()
        {
        }

        public override Melronor.Core.ActionPolicy Invoke(Tuple<string, Melronor.Core.ActionPolicy> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly PolicyOfEntrySelector Instance = new PolicyOfEntrySelector();
    }

    /// <summary>
    /// Turns a (key, list of (key, policy)) pair into (key, list of policy). Only the outer key is
    /// kept. ListModule.Map keeps the entry order, so ("X", [("X", p1); ("X", p2)]) becomes ("X",
    /// [p1; p2]). An empty inner list gives ("X", []).
    /// </summary>
    [Serializable]
    internal sealed class PolicyListMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, Melronor.Core.ActionPolicy>>>, Tuple<string, FSharpList<Melronor.Core.ActionPolicy>>>
    {
        [DebuggerNonUserCode]
        internal PolicyListMapper()
        {
        }

        public override Tuple<string, FSharpList<Melronor.Core.ActionPolicy>> Invoke(Tuple<string, FSharpList<Tuple<string, Melronor.Core.ActionPolicy>>> tupledArg)
        {
            string item = tupledArg.Item1;
            FSharpList<Tuple<string, Melronor.Core.ActionPolicy>> item2 = tupledArg.Item2;
            FSharpList<Melronor.Core.ActionPolicy> fSharpList = ListModule.Map(PolicyOfEntrySelector.Instance, item2);
            return new Tuple<string, FSharpList<Melronor.Core.ActionPolicy>>(item, fSharpList);
        }

        internal static readonly PolicyListMapper Instance = new PolicyListMapper();
    }

    /// <summary>
    /// Projects a (key, policy) pair to its key.
    /// </summary>
    [Serializable]
    internal sealed class EntryKeySelector : FSharpFunc<Tuple<string, Melronor.Core.ActionPolicy>, string>
    {
        [DebuggerNonUserCode]
        internal EntryKeySelector()
        {
        }

        public override string Invoke(Tuple<string, Melronor.Core.ActionPolicy> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly EntryKeySelector Instance = new EntryKeySelector();
    }

    /// <summary>
    /// Decides whether candidate work tw is the target of the captured call binding and whether the
    /// call may be lifted there from CurrentWork's system. Both conditions must hold.
    /// </summary>
    [Serializable]
    internal sealed class CallTargetMatcher2 : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        public Melronor.Ir.ControlProjectIr Project;

        public Melronor.Ir.IrWork CurrentWork;

        public Melronor.Ir.IrCallSpec CallSpec3;

        [DebuggerNonUserCode]
        internal CallTargetMatcher2(Melronor.Ir.ControlProjectIr ir, Melronor.Ir.IrWork cw, Melronor.Ir.IrCallSpec cb)
        {
            this.Project = ir;
            this.CurrentWork = cw;
            this.CallSpec3 = cb;
        }

        public override bool Invoke(Melronor.Ir.IrWork tw)
        {
            // First identity route: tw.Id or tw.QualifiedId equals TargetWorkId exactly. If either
            // matches, the system and source test below is skipped.
            if (!(string.Equals(tw.Id, CallSpec3.TargetWorkId) || string.Equals(tw.QualifiedId, CallSpec3.TargetWorkId)))
            {
                // Fallback route: tw must be in TargetSystemName and have SourceName equal to
                // TargetWorkId. For TargetWorkId "Open" in system "S2", a work in "S2" with
                // SourceName "Open" passes, but the same source name in "S3" returns false here.
                if (!string.Equals(tw.SystemName, CallSpec3.TargetSystemName) || !string.Equals(tw.SourceName, CallSpec3.TargetWorkId))
                {
                    return false;
                }
            }
            // Reached only after an identity match. The lift check compares the calling work's
            // system with the candidate's system, so an identity match can still be rejected.
            return Melronor.Ir.IrCutRoles.canCallLiftToTargetWork(Project, CurrentWork.SystemName, tw.SystemName);
        }
    }

    /// <summary>
    /// Projects a work to its Id. WorkIdProjector and WorkIdKeyer do the same.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdOf : FSharpFunc<Melronor.Ir.IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdOf()
        {
        }

        public override string Invoke(Melronor.Ir.IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdOf Instance = new WorkIdOf();
    }

    /// <summary>
    /// Keeps works that belong to an ActiveSystem and whose Id is in the captured raw entry set.
    /// </summary>
    [Serializable]
    internal sealed class ActiveSystemEntryMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        public FSharpSet<string> rawEntrySet;

        [DebuggerNonUserCode]
        internal ActiveSystemEntryMatcher(FSharpSet<string> rawEntrySet)
        {
            this.rawEntrySet = rawEntrySet;
        }

        public override bool Invoke(Melronor.Ir.IrWork w)
        {
            Melronor.Core.SystemKind systemKind = w.SystemKind;
            Melronor.Core.SystemKind activeSystem = Melronor.Core.SystemKind.ActiveSystem;
            // The comparison uses F# generic equality, so SystemKind values compare structurally.
            // Any other kind returns false without the set lookup.
            if (systemKind.Equals(activeSystem, LanguagePrimitives.GenericEqualityComparer))
            {
                return SetModule.Contains(w.Id, rawEntrySet);
            }
            return false;
        }
    }

    /// <summary>
    /// Pairs each work with its Id as (Id, work), the shape of key–value tuples for F# map
    /// construction. WorkIdWithWorkPairer builds the same pair.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdPairing : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, Melronor.Ir.IrWork>>
    {
        [DebuggerNonUserCode]
        internal WorkIdPairing()
        {
        }

        public override Tuple<string, Melronor.Ir.IrWork> Invoke(Melronor.Ir.IrWork w)
        {
            return new Tuple<string, Melronor.Ir.IrWork>(w.Id, w);
        }

        internal static readonly WorkIdPairing Instance = new WorkIdPairing();
    }

    /// <summary>
    /// Keeps only works whose IsOriginWork is false.
    /// </summary>
    [Serializable]
    internal sealed class NonOriginWorkFilter : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        [DebuggerNonUserCode]
        internal NonOriginWorkFilter()
        {
        }

        public override bool Invoke(Melronor.Ir.IrWork w)
        {
            return !w.IsOriginWork;
        }

        internal static readonly NonOriginWorkFilter Instance = new NonOriginWorkFilter();
    }

    /// <summary>
    /// Keeps source endpoints whose Ref is a key in the captured map and whose mapped work is a
    /// PassiveSystem. A Ref missing from the map returns false.
    /// </summary>
    [Serializable]
    internal sealed class PassiveSourceEndpointMatcher : FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
        public FSharpMap<string, Melronor.Ir.IrWork> nonOriginById;

        [DebuggerNonUserCode]
        internal PassiveSourceEndpointMatcher(FSharpMap<string, Melronor.Ir.IrWork> nonOriginById)
        {
            this.nonOriginById = nonOriginById;
        }

        public override bool Invoke(Melronor.Core.EndpointItem s)
        {
            // TryFind yields null for None, so the null check below is the "not in map" case.
            FSharpOption<Melronor.Ir.IrWork> fSharpOption = MapModule.TryFind(s.Ref, nonOriginById);
            if (fSharpOption != null)
            {
                FSharpOption<Melronor.Ir.IrWork> fSharpOption2 = fSharpOption;
                Melronor.Ir.IrWork value = fSharpOption2.Value;
                Melronor.Core.SystemKind systemKind = value.SystemKind;
                Melronor.Core.SystemKind passiveSystem = Melronor.Core.SystemKind.PassiveSystem;
                return systemKind.Equals(passiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }
            return false;
        }
    }

    /// <summary>
    /// Same test as PassiveSourceEndpointMatcher, applied to target endpoints.
    /// </summary>
    [Serializable]
    internal sealed class PassiveTargetEndpointMatcher : FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
        public FSharpMap<string, Melronor.Ir.IrWork> nonOriginById;

        [DebuggerNonUserCode]
        internal PassiveTargetEndpointMatcher(FSharpMap<string, Melronor.Ir.IrWork> nonOriginById)
        {
            this.nonOriginById = nonOriginById;
        }

        public override bool Invoke(Melronor.Core.EndpointItem t)
        {
            FSharpOption<Melronor.Ir.IrWork> fSharpOption = MapModule.TryFind(t.Ref, nonOriginById);
            if (fSharpOption != null)
            {
                FSharpOption<Melronor.Ir.IrWork> fSharpOption2 = fSharpOption;
                Melronor.Ir.IrWork value = fSharpOption2.Value;
                Melronor.Core.SystemKind systemKind = value.SystemKind;
                Melronor.Core.SystemKind passiveSystem = Melronor.Core.SystemKind.PassiveSystem;
                return systemKind.Equals(passiveSystem, LanguagePrimitives.GenericEqualityComparer);
            }
            return false;
        }
    }

    /// <summary>
    /// Returns Some Ref when the source endpoint's Ref is a key in the captured map, and None
    /// otherwise. Unlike the passive matchers, this does not look at the system kind.
    /// </summary>
    [Serializable]
    internal sealed class NonOriginSourceRefSelector : FSharpFunc<Melronor.Core.EndpointItem, FSharpOption<string>>
    {
        public FSharpMap<string, Melronor.Ir.IrWork> nonOriginById;

        [DebuggerNonUserCode]
        internal NonOriginSourceRefSelector(FSharpMap<string, Melronor.Ir.IrWork> nonOriginById)
        {
            this.nonOriginById = nonOriginById;
        }

        public override FSharpOption<string> Invoke(Melronor.Core.EndpointItem s)
        {
            if (MapModule.ContainsKey(s.Ref, nonOriginById))
            {
                return FSharpOption<string>.Some(s.Ref);
            }
            return null;
        }
    }

    /// <summary>
    /// Target-side counterpart of NonOriginSourceRefSelector: Some Ref for mapped refs, None
    /// otherwise.
    /// </summary>
    [Serializable]
    internal sealed class NonOriginTargetRefSelector : FSharpFunc<Melronor.Core.EndpointItem, FSharpOption<string>>
    {
        public FSharpMap<string, Melronor.Ir.IrWork> nonOriginById;

        [DebuggerNonUserCode]
        internal NonOriginTargetRefSelector(FSharpMap<string, Melronor.Ir.IrWork> nonOriginById)
        {
            this.nonOriginById = nonOriginById;
        }

        public override FSharpOption<string> Invoke(Melronor.Core.EndpointItem t)
        {
            if (MapModule.ContainsKey(t.Ref, nonOriginById))
            {
                return FSharpOption<string>.Some(t.Ref);
            }
            return null;
        }
    }

    /// <summary>
    /// Membership test against a captured HashSet. The field holds the set itself, so items added
    /// to that set after construction are seen by later calls. Matching follows the set's own
    /// comparer.
    /// </summary>
    [Serializable]
    internal sealed class SeedMembershipFilter : FSharpFunc<string, bool>
    {
        public System.Collections.Generic.HashSet<string> seeds;

        [DebuggerNonUserCode]
        internal SeedMembershipFilter(System.Collections.Generic.HashSet<string> seeds)
        {
            this.seeds = seeds;
        }

        public override bool Invoke(string item)
        {
            return seeds.Contains(item);
        }
    }

    /// <summary>
    /// Same membership test as SeedMembershipFilter over its own captured set.
    /// </summary>
    [Serializable]
    internal sealed class SeedMembershipFilterAlt : FSharpFunc<string, bool>
    {
        public System.Collections.Generic.HashSet<string> seeds;

        [DebuggerNonUserCode]
        internal SeedMembershipFilterAlt(System.Collections.Generic.HashSet<string> seeds)
        {
            this.seeds = seeds;
        }

        public override bool Invoke(string item)
        {
            return seeds.Contains(item);
        }
    }

    /// <summary>
    /// Identity-only variant of CallTargetMatcher2: the same Id, QualifiedId, system and source
    /// test, but with no lift check.
    /// </summary>
    [Serializable]
    internal sealed class CallTargetWorkMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        public Melronor.Ir.IrCallSpec CallSpec4;

        [DebuggerNonUserCode]
        internal CallTargetWorkMatcher(Melronor.Ir.IrCallSpec cb)
        {
            this.CallSpec4 = cb;
        }

        public override bool Invoke(Melronor.Ir.IrWork tw)
        {
            // For TargetWorkId "Open" and TargetSystemName "S2", a work with Id "Open" matches at
            // once. A work in "S2" with SourceName "Open" matches through the fallback. Anything
            // else is false.
            if (!(string.Equals(tw.Id, CallSpec4.TargetWorkId) || string.Equals(tw.QualifiedId, CallSpec4.TargetWorkId)))
            {
                if (string.Equals(tw.SystemName, CallSpec4.TargetSystemName))
                {
                    return string.Equals(tw.SourceName, CallSpec4.TargetWorkId);
                }
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Matches a work when owid equals either its Id or its QualifiedId.
    /// </summary>
    [Serializable]
    internal sealed class OwnerWorkIdMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        public string owid;

        [DebuggerNonUserCode]
        internal OwnerWorkIdMatcher(string owid)
        {
            this.owid = owid;
        }

        public override bool Invoke(Melronor.Ir.IrWork ow)
        {
            if (!string.Equals(ow.Id, owid))
            {
                return string.Equals(ow.QualifiedId, owid);
            }
            return true;
        }
    }

    /// <summary>
    /// Resolves an observer reference to a work. Only the first two checks apply across systems.
    /// The Flow.Source and bare SourceName forms are limited to targetCmd's system, so a same-named
    /// source in another system is never chosen.
    /// </summary>
    [Serializable]
    internal sealed class ObserverWorkMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        public Melronor.Ir.IrWork targetCmd;

        public string obsRef;

        [DebuggerNonUserCode]
        internal ObserverWorkMatcher(Melronor.Ir.IrWork targetCmd, string obsRef)
        {
            this.targetCmd = targetCmd;
            this.obsRef = obsRef;
        }

        public override bool Invoke(Melronor.Ir.IrWork ow)
        {
            // Rvelteria order: exact Id, then QualifiedId, then, only within the target command's
            // system, "Flow.Source" and finally bare SourceName. For example obsRef "F1.Open"
            // matches a work with FlowName "F1" and SourceName "Open" in the same system.
            if (!string.Equals(ow.Id, obsRef))
            {
                if (string.Equals(ow.QualifiedId, obsRef))
                {
                    return true;
                }
                if (string.Equals(ow.SystemName, targetCmd.SystemName))
                {
                    // String concatenation treats a null FlowName as empty, so such a work yields
                    // ".Open". That never equals "F1.Open", and the match falls through to the
                    // bare SourceName comparison.
                    if (!string.Equals(ow.FlowName + "." + ow.SourceName, obsRef))
                    {
                        return string.Equals(ow.SourceName, obsRef);
                    }
                    return true;
                }
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// True when the id is a key in the captured map. Only the key is checked; the mapped work is
    /// not inspected.
    /// </summary>
    [Serializable]
    internal sealed class NonOriginIdTest : FSharpFunc<string, bool>
    {
        public FSharpMap<string, Melronor.Ir.IrWork> nonOriginById;

        [DebuggerNonUserCode]
        internal NonOriginIdTest(FSharpMap<string, Melronor.Ir.IrWork> nonOriginById)
        {
            this.nonOriginById = nonOriginById;
        }

        public override bool Invoke(string id)
        {
            return MapModule.ContainsKey(id, nonOriginById);
        }
    }

    /// <summary>
    /// Same membership test as SeedMembershipFilter over its own captured set.
    /// </summary>
    [Serializable]
    internal sealed class SeedMembershipFilterExtra : FSharpFunc<string, bool>
    {
        public System.Collections.Generic.HashSet<string> seeds;

        [DebuggerNonUserCode]
        internal SeedMembershipFilterExtra(System.Collections.Generic.HashSet<string> seeds)
        {
            this.seeds = seeds;
        }

        public override bool Invoke(string item)
        {
            return seeds.Contains(item);
        }
    }

    /// <summary>
    /// Projects a work to its Id.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdProjector : FSharpFunc<Melronor.Ir.IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdProjector()
        {
        }

        public override string Invoke(Melronor.Ir.IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdProjector Instance = new WorkIdProjector();
    }

    /// <summary>
    /// Keeps works that satisfy four conditions. The work is not an origin, its Id is in entrySet,
    /// its Id is in staticTokenFlowWorkIds, and its Id is a key of productCommandWorks.
    /// </summary>
    [Serializable]
    internal sealed class ProductCommandWorkFilter : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        public FSharpSet<string> entrySet;

        public FSharpMap<string, string> productCommandWorks;

        public FSharpSet<string> staticTokenFlowWorkIds;

        [DebuggerNonUserCode]
        internal ProductCommandWorkFilter(FSharpSet<string> entrySet, FSharpMap<string, string> productCommandWorks, FSharpSet<string> staticTokenFlowWorkIds)
        {
            this.entrySet = entrySet;
            this.productCommandWorks = productCommandWorks;
            this.staticTokenFlowWorkIds = staticTokenFlowWorkIds;
        }

        public override bool Invoke(Melronor.Ir.IrWork w)
        {
            // The && chain stops at the first failing condition, and the later set and map lookups
            // run only for entries in the static token flow. Only the presence of a key in
            // productCommandWorks matters, not its mapped string.
            if (!w.IsOriginWork && SetModule.Contains(w.Id, entrySet) && SetModule.Contains(w.Id, staticTokenFlowWorkIds))
            {
                return MapModule.ContainsKey(w.Id, productCommandWorks);
            }
            return false;
        }
    }

    /// <summary>
    /// Matches a source endpoint whose Ref equals the captured work id.
    /// </summary>
    [Serializable]
    internal sealed class EndpointRefMatcher2 : FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
        public string WorkId;

        [DebuggerNonUserCode]
        internal EndpointRefMatcher2(string wid)
        {
            this.WorkId = wid;
        }

        public override bool Invoke(Melronor.Core.EndpointItem s)
        {
            return string.Equals(s.Ref, WorkId);
        }
    }

    /// <summary>
    /// Matches a target endpoint whose Ref equals the captured work id.
    /// </summary>
    [Serializable]
    internal sealed class EndpointTargetRefMatcher : FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
        public string WorkId;

        [DebuggerNonUserCode]
        internal EndpointTargetRefMatcher(string wid)
        {
            this.WorkId = wid;
        }

        public override bool Invoke(Melronor.Core.EndpointItem t)
        {
            return string.Equals(t.Ref, WorkId);
        }
    }

    /// <summary>
    /// Tests whether a transfer edge group touches the captured work on either side.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupMatchesWork : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
    {
        public string WorkId;

        [DebuggerNonUserCode]
        internal EdgeGroupMatchesWork(string wid)
        {
            this.WorkId = wid;
        }

        public override bool Invoke(Melronor.Ir.IrEdgeGroup ed)
        {
            // Groups that are not transfers return false even when an endpoint names the work.
            if (ed.IsTransfer)
            {
                // Sources are checked first, and targets only when no source matches. For sources
                // [a] and targets [w], the captured id "w" gives true through the target check.
                if (!ListModule.Exists(new EndpointRefMatcher2(WorkId), ed.Sources))
                {
                    return ListModule.Exists(new EndpointTargetRefMatcher(WorkId), ed.Targets);
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Projects a work to its Id, as WorkIdOf does.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdKeyer : FSharpFunc<Melronor.Ir.IrWork, string>
    {
        [DebuggerNonUserCode]
        internal WorkIdKeyer()
        {
        }

        public override string Invoke(Melronor.Ir.IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdKeyer Instance = new WorkIdKeyer();
    }

    /// <summary>
    /// Decides whether a work takes part in token flow. It combines the captured static sets with
    /// an edge lookup against Project.
    /// </summary>
    [Serializable]
    internal sealed class TokenFlowWorkFilter : FSharpFunc<Melronor.Ir.IrWork, bool>
    {
        public Melronor.Ir.ControlProjectIr Project;

        public FSharpSet<string> productSinkWorks;

        public FSharpSet<string> productScrapWorks;

        public FSharpSet<string> staticTokenFlowWorkIds;

        public FSharpSet<string> tokenSeedEntrySet;

        [DebuggerNonUserCode]
        internal TokenFlowWorkFilter(Melronor.Ir.ControlProjectIr ir, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<string> staticTokenFlowWorkIds, FSharpSet<string> tokenSeedEntrySet)
        {
            this.Project = ir;
            this.productSinkWorks = productSinkWorks;
            this.productScrapWorks = productScrapWorks;
            this.staticTokenFlowWorkIds = staticTokenFlowWorkIds;
            this.tokenSeedEntrySet = tokenSeedEntrySet;
        }

        public override bool Invoke(Melronor.Ir.IrWork w)
        {
            // Origin works are always excluded, even if an edge names them.
            if (w.IsOriginWork)
            {
                return false;
            }
            // Inside staticTokenFlowWorkIds, a work qualifies if it is a token seed entry, a
            // product sink or scrap work, or has token operations. A non-null TailOrNull means the
            // F# TokenOps list is non-empty.
            if (SetModule.Contains(w.Id, staticTokenFlowWorkIds) && (SetModule.Contains(w.Id, tokenSeedEntrySet) || SetModule.Contains(w.Id, productSinkWorks) || SetModule.Contains(w.Id, productScrapWorks) || w.TokenOps.TailOrNull != null))
            {
                return true;
            }
            // Fallback for every other non-origin work, including ones outside
            // staticTokenFlowWorkIds. Such a work still qualifies when TypedPlcIr.HasEdgeForWork
            // reports an edge for its Id.
            return TypedPlcIr.HasEdgeForWork(Project, w.Id);
        }
    }

    /// <summary>
    /// Looks a product field up by name in the captured dictionary. It returns Some (name, kind,
    /// text) with the queried name placed first, or None when the name is absent.
    /// </summary>
    [Serializable]
    internal sealed class ProductFieldLookup : FSharpFunc<string, FSharpOption<Tuple<string, Melronor.Ir.ScalarKind, string>>>
    {
        public System.Collections.Generic.Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName;

        [DebuggerNonUserCode]
        internal ProductFieldLookup(System.Collections.Generic.Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName)
        {
            this.productFieldsByName = productFieldsByName;
        }

        public override FSharpOption<Tuple<string, Melronor.Ir.ScalarKind, string>> Invoke(string fn)
        {
            // Dictionary.TryGetValue throws ArgumentNullException for a null key, so fn must not
            // be null.
            if (productFieldsByName.TryGetValue(fn, out var value))
            {
                Tuple<string, Melronor.Ir.ScalarKind, string> item = new Tuple<string, Melronor.Ir.ScalarKind, string>(fn, value.Item1, value.Item2);
                return FSharpOption<Tuple<string, Melronor.Ir.ScalarKind, string>>.Some(item);
            }
            return null;
        }
    }

    /// <summary>
    /// Pairs each work with its Id, the same pair WorkIdPairing builds.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdWithWorkPairer : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, Melronor.Ir.IrWork>>
    {
        [DebuggerNonUserCode]
        internal WorkIdWithWorkPairer()
        {
        }

        public override Tuple<string, Melronor.Ir.IrWork> Invoke(Melronor.Ir.IrWork w)
        {
            return new Tuple<string, Melronor.Ir.IrWork>(w.Id, w);
        }

        internal static readonly WorkIdWithWorkPairer Instance = new WorkIdWithWorkPairer();
    }

    /// <summary>
    /// Wraps another string-to-string function and forwards each call unchanged, so its results are
    /// exactly those of InnerFunction.
    /// </summary>
    [Serializable]
    internal sealed class ComposedStringFunc : FSharpFunc<string, string>
    {
        /// <summary>
        /// Hidden from the debugger's variable views; the wrapped function is reached only through
        /// Invoke.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunction;

        [DebuggerNonUserCode]
        internal ComposedStringFunc(FSharpFunc<string, string> clo2)
        {
            this.InnerFunction = clo2;
        }

        public override string Invoke(string arg20)
        {
            return InnerFunction.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed partial class CurryStageOneOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Holds a curried function from a string to a string-to-string function. It is hidden from
        /// debugger views, like ComposedStringFunc.InnerFunction.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunction;
    }
}
