/*
 * Holds the small function objects that GrafcetModel hands to F# list, map and option functions.
 * They cover predicates over endpoint items and edge groups, selectors that read names out of the
 * work and step-pair maps, builders that turn a work id into a GrafcetTerm through targetSpec, and
 * wrappers that feed a curried function one argument at a time. Each closure takes the IR and
 * lookup maps into public fields when it is built and only reads them in Invoke. The indexer
 * lookups in the selectors throw KeyNotFoundException when a ref is missing, whereas HasKnownWork
 * and IsKnownNonExitWork test the same map with ContainsKey.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Export.PlcOpen;

/// <summary>
/// Converts an IR into a GRAFCET-style textual description.
/// </summary>
public static partial class GrafcetModel
{
    internal sealed partial class CurriedTernaryStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        internal CurriedTernaryStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> firstStage)
        {
            FirstStage = firstStage;
        }

        /// <summary>
        /// Applies the first argument to the wrapped three-stage function and wraps the resulting
        /// two-stage function in CurriedFunctionStep. The whole call therefore returns the same
        /// string as FirstStage.Invoke(a).Invoke(b).Invoke(c), with each argument supplied
        /// separately.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = FirstStage.Invoke(arg);
            return new CurriedFunctionStep(next);
        }
    }

    [Serializable]
    internal sealed class WorkTermFilter : FSharpFunc<Tuple<string, GrafcetTerm>, FSharpOption<GrafcetTerm>>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        /// <summary>
        /// The work whose conflicting work ids decide which pairs pass the filter.
        /// </summary>
        public IrWork w;

        internal WorkTermFilter(ControlProjectIr ir, FSharpMap<string, IrWork> workById, IrWork w)
        {
            this.ir = ir;
            this.workById = workById;
            this.w = w;
        }

        /// <summary>
        /// Used as a choose function over (workId, term) pairs: it returns Some term to keep a
        /// pair, and null, which F# reads as None, to drop it.
        /// </summary>
        public override FSharpOption<GrafcetTerm> Invoke(Tuple<string, GrafcetTerm> tupledArg)
        {
            string workId = tupledArg.Item1;
            GrafcetTerm term = tupledArg.Item2;
            // Conflicts are computed again for w.Id on every call, even though they do not depend
            // on the pair being tested.
            FSharpList<string> conflicting = GetConflictingWorkIds(ir, workById, w.Id);
            // The pair survives only when ContainsPreviousWorkId reports the pair's work id
            // against w's conflicting ids; the same id is passed for both of its first two
            // arguments.
            if (ContainsPreviousWorkId<string>(workId, workId, conflicting))
            {
                return FSharpOption<GrafcetTerm>.Some(term);
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class SecondItemSelector : FSharpFunc<Tuple<GrafcetTerm, string>, string>
    {
        internal SecondItemSelector()
        {
        }

        /// <summary>
        /// Projects a (term, name) pair to its string part, for example (t, "S3") gives "S3".
        /// </summary>
        public override string Invoke(Tuple<GrafcetTerm, string> tupledArg)
        {
            return tupledArg.Item2;
        }

        /// <summary>
        /// Captures nothing, so one shared instance serves every call.
        /// </summary>
        internal static readonly SecondItemSelector Instance = new SecondItemSelector();
    }

    [Serializable]
    internal sealed class TermBuilder : FSharpFunc<string, GrafcetTerm>
    {
        public ControlProjectIr ir;
        public FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks;
        public FSharpMap<string, Tuple<string, string>> stepPairByWorkId;
        public FSharpMap<string, IrWork> workById;

        internal TermBuilder(ControlProjectIr ir, FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks, FSharpMap<string, Tuple<string, string>> stepPairByWorkId, FSharpMap<string, IrWork> workById)
        {
            this.ir = ir;
            this.authoredWorks = authoredWorks;
            this.stepPairByWorkId = stepPairByWorkId;
            this.workById = workById;
        }

        /// <summary>
        /// Builds the term for a bare work id by handing it, with the captured IR and maps, to
        /// targetSpec.
        /// </summary>
        public override GrafcetTerm Invoke(string wid)
        {
            return targetSpec(ir, authoredWorks, stepPairByWorkId, workById, wid);
        }
    }

    [Serializable]
    internal sealed class HasKnownWork : FSharpFunc<EndpointItem, bool>
    {
        public FSharpMap<string, IrWork> workById;

        internal HasKnownWork(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// True when the endpoint's ref is a key of workById, whatever the endpoint's role is.
        /// </summary>
        public override bool Invoke(EndpointItem s)
        {
            return workById.ContainsKey(s.Ref);
        }
    }

    [Serializable]
    internal sealed class IsExitRole : FSharpFunc<EndpointItem, bool>
    {
        internal IsExitRole()
        {
        }

        public override bool Invoke(EndpointItem t)
        {
            // Uses F# generic equality on the role value, so only endpoints whose role equals
            // ExitRole pass.
            return t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly IsExitRole Instance = new IsExitRole();
    }

    [Serializable]
    internal sealed class IsKnownNonExitWork : FSharpFunc<EndpointItem, bool>
    {
        public FSharpMap<string, IrWork> workById;

        internal IsKnownNonExitWork(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// Exit-role endpoints give false even when their work is known. For example, an exit
        /// endpoint on a known ref "A" gives false, while a non-exit endpoint on "A" gives true
        /// only if "A" is in workById.
        /// </summary>
        public override bool Invoke(EndpointItem t)
        {
            if (!t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
            {
                return workById.ContainsKey(t.Ref);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class SameRefAs : FSharpFunc<EndpointItem, bool>
    {
        public EndpointItem Target;

        internal SameRefAs(EndpointItem target)
        {
            Target = target;
        }

        /// <summary>
        /// Ordinal comparison of refs through the static string.Equals, where two null refs count
        /// as equal; roles are ignored.
        /// </summary>
        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, Target.Ref);
        }
    }

    [Serializable]
    internal sealed class EndpointTermBuilder : FSharpFunc<EndpointItem, GrafcetTerm>
    {
        public ControlProjectIr ir;
        public FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks;
        public FSharpMap<string, Tuple<string, string>> stepPairByWorkId;
        public FSharpMap<string, IrWork> workById;

        internal EndpointTermBuilder(ControlProjectIr ir, FSharpMap<Tuple<string, string, string>, WorkDecl> authoredWorks, FSharpMap<string, Tuple<string, string>> stepPairByWorkId, FSharpMap<string, IrWork> workById)
        {
            this.ir = ir;
            this.authoredWorks = authoredWorks;
            this.stepPairByWorkId = stepPairByWorkId;
            this.workById = workById;
        }

        public override GrafcetTerm Invoke(EndpointItem s)
        {
            // Same rvelteria as TermBuilder but keyed by the endpoint's ref, so the endpoint's
            // role plays no part in the term.
            return targetSpec(ir, authoredWorks, stepPairByWorkId, workById, s.Ref);
        }
    }

    [Serializable]
    internal sealed class StringFuncInvoker : FSharpFunc<string, string>
    {
        /// <summary>
        /// The already-applied one-argument stage that receives the second argument.
        /// </summary>
        public FSharpFunc<string, string> SecondStage;

        internal StringFuncInvoker(FSharpFunc<string, string> secondStage)
        {
            SecondStage = secondStage;
        }

        public override string Invoke(string arg)
        {
            return SecondStage.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
        {
            FirstStage = firstStage;
        }

        /// <summary>
        /// Feeds the first argument to FirstStage and wraps the returned function in
        /// StringFuncInvoker. The combined result is FirstStage.Invoke(a).Invoke(b).
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = FirstStage.Invoke(arg);
            return new StringFuncInvoker(next);
        }
    }

    [Serializable]
    internal sealed class StringChainInvoker : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> SecondStage;

        internal StringChainInvoker(FSharpFunc<string, string> secondStage)
        {
            SecondStage = secondStage;
        }

        public override string Invoke(string arg)
        {
            return SecondStage.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFuncAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        internal CurriedStringFuncAlt(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
        {
            FirstStage = firstStage;
        }

        /// <summary>
        /// Same two-step application as CurriedStringFunc, except that the second stage is wrapped
        /// in StringChainInvoker.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = FirstStage.Invoke(arg);
            return new StringChainInvoker(next);
        }
    }

    [Serializable]
    internal sealed class SourceNameSelector : FSharpFunc<EndpointItem, string>
    {
        public FSharpMap<string, IrWork> workById;

        internal SourceNameSelector(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        public override string Invoke(EndpointItem s)
        {
            // Returns the work's SourceName; a ref absent from workById raises
            // KeyNotFoundException rather than yielding a default.
            return workById[s.Ref].SourceName;
        }
    }

    [Serializable]
    internal sealed class StepNameSelector : FSharpFunc<EndpointItem, string>
    {
        public FSharpMap<string, Tuple<string, string>> stepPairByWorkId;

        internal StepNameSelector(FSharpMap<string, Tuple<string, string>> stepPairByWorkId)
        {
            this.stepPairByWorkId = stepPairByWorkId;
        }

        public override string Invoke(EndpointItem s)
        {
            // Takes the second string of the step pair recorded for the endpoint's work; this
            // throws if the ref has no entry.
            return stepPairByWorkId[s.Ref].Item2;
        }
    }

    [Serializable]
    internal sealed class InWorkSet : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> workSet;

        internal InWorkSet(FSharpSet<string> workSet)
        {
            this.workSet = workSet;
        }

        public override bool Invoke(EndpointItem s)
        {
            // Membership is tested on the endpoint's ref only.
            return workSet.Contains(s.Ref);
        }
    }

    [Serializable]
    internal sealed class DropMessageFormatter : FSharpFunc<EndpointItem, FSharpOption<string>>
    {
        public FSharpMap<string, IrWork> workById;

        internal DropMessageFormatter(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        public override FSharpOption<string> Invoke(EndpointItem s)
        {
            // Only drop-role endpoints produce a message; every other role gives null, that is
            // None.
            if (s.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer))
            {
                // The format string takes one %s, so a source name of "Press" gives "drop token
                // from Press".
                FSharpFunc<string, string> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("drop token from %s"));
                // The indexer throws when the drop endpoint's ref is not in workById.
                return FSharpOption<string>.Some(format.Invoke(workById[s.Ref].SourceName));
            }
            return null;
        }
    }

    [Serializable]
    internal sealed class SameEndpointAs : FSharpFunc<EndpointItem, bool>
    {
        public EndpointItem os;

        internal SameEndpointAs(EndpointItem os)
        {
            this.os = os;
        }

        public override bool Invoke(EndpointItem ss)
        {
            // Despite the class name, two endpoints match on equal refs alone, so endpoints that
            // differ only in role count as the same.
            return string.Equals(ss.Ref, os.Ref);
        }
    }

    [Serializable]
    internal sealed class MatchesAnySource : FSharpFunc<EndpointItem, bool>
    {
        public FSharpList<EndpointItem> srcRefs;

        internal MatchesAnySource(FSharpList<EndpointItem> srcRefs)
        {
            this.srcRefs = srcRefs;
        }

        public override bool Invoke(EndpointItem os)
        {
            // True when some item in srcRefs has the same ref as os; an empty srcRefs always gives
            // false.
            return ListModule.Exists<EndpointItem>(new SameEndpointAs(os), srcRefs);
        }
    }

    [Serializable]
    internal sealed class ReachesTarget : FSharpFunc<EndpointItem, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        public EndpointItem ot;

        internal ReachesTarget(ControlProjectIr ir, FSharpMap<string, IrWork> workById, EndpointItem ot)
        {
            this.ir = ir;
            this.workById = workById;
            this.ot = ot;
        }

        /// <summary>
        /// An identical ref counts as reaching the target at once, before any conflict lookup is
        /// done.
        /// </summary>
        public override bool Invoke(EndpointItem wt)
        {
            if (string.Equals(ot.Ref, wt.Ref))
            {
                return true;
            }
            string otherRef = ot.Ref;
            // Conflicts are taken from the work named by wt, not by ot. The test asks whether ot's
            // ref is related to wt's work, so swapping the two endpoints can change the answer.
            FSharpList<string> conflicting = GetConflictingWorkIds(ir, workById, wt.Ref);
            return HasMatchingTextItem<string>(otherRef, otherRef, conflicting);
        }
    }

    [Serializable]
    internal sealed class ReachesAnyTarget : FSharpFunc<EndpointItem, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        public FSharpList<EndpointItem> workTargets;

        internal ReachesAnyTarget(ControlProjectIr ir, FSharpMap<string, IrWork> workById, FSharpList<EndpointItem> workTargets)
        {
            this.ir = ir;
            this.workById = workById;
            this.workTargets = workTargets;
        }

        public override bool Invoke(EndpointItem ot)
        {
            // Tries ot against each work target in turn and stops at the first that ReachesTarget
            // accepts; an empty workTargets gives false.
            return ListModule.Exists<EndpointItem>(new ReachesTarget(ir, workById, ot), workTargets);
        }
    }

    [Serializable]
    internal sealed class OtherEdgeMatches : FSharpFunc<IrEdgeGroup, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        /// <summary>
        /// The edge group being compared; any other group with the same EdgeIndex is treated as
        /// this one and skipped.
        /// </summary>
        public IrEdgeGroup ed;
        public FSharpList<EndpointItem> srcRefs;
        public FSharpList<EndpointItem> workTargets;

        internal OtherEdgeMatches(ControlProjectIr ir, FSharpMap<string, IrWork> workById, IrEdgeGroup ed, FSharpList<EndpointItem> srcRefs, FSharpList<EndpointItem> workTargets)
        {
            this.ir = ir;
            this.workById = workById;
            this.ed = ed;
            this.srcRefs = srcRefs;
            this.workTargets = workTargets;
        }

        /// <summary>
        /// Decides whether another edge group o interacts with ed. Groups with ed's own index, and
        /// explicit reset groups, never match.
        /// </summary>
        public override bool Invoke(IrEdgeGroup o)
        {
            if (o.EdgeIndex != ed.EdgeIndex && !o.IsExplicitReset)
            {
                // Shared source refs only count when both ed and o are transfers. When either is
                // not a transfer, the match falls through to the target test below.
                if (ed.IsTransfer && o.IsTransfer && ListModule.Exists<EndpointItem>(new MatchesAnySource(srcRefs), o.Sources))
                {
                    return true;
                }
                // True if any target of o reaches any of ed's work targets, either by an equal ref
                // or through the conflict check in ReachesTarget.
                return ListModule.Exists<EndpointItem>(new ReachesAnyTarget(ir, workById, workTargets), o.Targets);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class StringStageInvoker : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> SecondStage;

        internal StringStageInvoker(FSharpFunc<string, string> secondStage)
        {
            SecondStage = secondStage;
        }

        public override string Invoke(string arg)
        {
            return SecondStage.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedIndexedFunc : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> FirstStage;

        internal CurriedIndexedFunc(FSharpFunc<int, FSharpFunc<string, string>> firstStage)
        {
            FirstStage = firstStage;
        }

        /// <summary>
        /// Applies the integer argument first, then wraps the resulting string stage in
        /// StringStageInvoker so the string argument follows as a separate call.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = FirstStage.Invoke(arg);
            return new StringStageInvoker(next);
        }
    }

    [Serializable]
    internal sealed class IndexedStringInvoker : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> SecondStage;

        internal IndexedStringInvoker(FSharpFunc<int, string> secondStage)
        {
            SecondStage = secondStage;
        }

        public override string Invoke(int arg)
        {
            return SecondStage.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringIndexFunc : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> FirstStage;

        internal CurriedStringIndexFunc(FSharpFunc<string, FSharpFunc<int, string>> firstStage)
        {
            FirstStage = firstStage;
        }

        /// <summary>
        /// The mirror of CurriedIndexedFunc: the string argument is applied first, and the int
        /// argument goes through IndexedStringInvoker.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> next = FirstStage.Invoke(arg);
            return new IndexedStringInvoker(next);
        }
    }

    [Serializable]
    internal sealed class StepNameLookup : FSharpFunc<EndpointItem, string>
    {
        public FSharpMap<string, Tuple<string, string>> stepPairByWorkId;

        internal StepNameLookup(FSharpMap<string, Tuple<string, string>> stepPairByWorkId)
        {
            this.stepPairByWorkId = stepPairByWorkId;
        }

        public override string Invoke(EndpointItem s)
        {
            // Same lookup as StepNameSelector: it returns the second string of the endpoint's step
            // pair and throws when the ref is missing.
            return stepPairByWorkId[s.Ref].Item2;
        }
    }

    [Serializable]
    internal sealed class InWorkSetAlt : FSharpFunc<EndpointItem, bool>
    {
        public FSharpSet<string> workSet;

        internal InWorkSetAlt(FSharpSet<string> workSet)
        {
            this.workSet = workSet;
        }

        /// <summary>
        /// Same ref-membership test as InWorkSet.
        /// </summary>
        public override bool Invoke(EndpointItem s)
        {
            return workSet.Contains(s.Ref);
        }
    }

    [Serializable]
    internal sealed class StringInWorkSet : FSharpFunc<string, bool>
    {
        public FSharpSet<string> workSet;

        internal StringInWorkSet(FSharpSet<string> workSet)
        {
            this.workSet = workSet;
        }

        /// <summary>
        /// Tests a plain work id string rather than an endpoint against the same kind of set.
        /// </summary>
        public override bool Invoke(string value)
        {
            return workSet.Contains(value);
        }
    }

    [Serializable]
    internal sealed class RefSelector : FSharpFunc<EndpointItem, string>
    {
        internal RefSelector()
        {
        }

        /// <summary>
        /// Projects an endpoint to its ref; it captures nothing, so the shared Instance is used.
        /// </summary>
        public override string Invoke(EndpointItem t)
        {
            return t.Ref;
        }

        internal static readonly RefSelector Instance = new RefSelector();
    }

    [Serializable]
    internal sealed class StringRelayInvoker : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> SecondStage;

        internal StringRelayInvoker(FSharpFunc<string, string> secondStage)
        {
            SecondStage = secondStage;
        }

        public override string Invoke(string arg)
        {
            return SecondStage.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class CurriedStringPairB : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        internal CurriedStringPairB(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
        {
            FirstStage = firstStage;
        }

        /// <summary>
        /// Same two-stage application as CurriedStringFunc, with StringRelayInvoker carrying the
        /// second argument.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = FirstStage.Invoke(arg);
            return new StringRelayInvoker(next);
        }
    }

    [Serializable]
    internal sealed partial class EndpointLabeler : FSharpFunc<EndpointItem, string>
    {
        public FSharpMap<string, Tuple<string, string>> stepPairByWorkId;
        public FSharpMap<string, IrWork> workById;

        /// <summary>
        /// Stores the step-pair map and the work map that the labeler reads when it turns an
        /// endpoint into a string.
        /// </summary>
        internal EndpointLabeler(FSharpMap<string, Tuple<string, string>> stepPairByWorkId, FSharpMap<string, IrWork> workById)
        {
            this.stepPairByWorkId = stepPairByWorkId;
            this.workById = workById;
        }
    }
}
