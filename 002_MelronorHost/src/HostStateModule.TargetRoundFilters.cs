/*
 * Small F# function objects that HostStateModule passes as closures to F# list, set and fold
 * functions. They include predicates over JSON nodes, goal strings, diagnostics, edge groups and
 * API rounds, selectors that pull one element out of a tuple, fold steps that keep a running
 * maximum, and wrappers around curried string functions. Stateless types expose a shared Instance;
 * types that capture data (a goal, the IR, a set of called targets, a target round, plan product
 * rounds) are built per use. Round handling uses the (IrApiRound, int, bool) triples made by
 * RoundWithCountPairer, which later closures fold, project or filter.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host;

public static partial class HostStateModule
{
    /// <summary>
    /// Wraps a three-argument curried string function. Each time the first argument is applied, the
    /// partial result is wrapped in CurriedStringFunctionAdapter9, which receives the remaining two
    /// arguments.
    /// </summary>
    internal sealed class CurriedStringBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerCurried;

        internal CurriedStringBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerCurried)
        {
            InnerCurried = innerCurried;
        }

        /// <summary>
        /// Applies only the first argument to the inner function and hands the resulting
        /// two-argument function to the adapter.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = InnerCurried.Invoke(arg);
            return new CurriedStringFunctionAdapter9(next);
        }
    }

    /// <summary>
    /// Predicate form of isEngineeringTargetNode. It holds no state, so callers can reuse the
    /// shared Instance.
    /// </summary>
    internal sealed class EngineeringTargetFilter : FSharpFunc<JsonNode, bool>
    {
        internal EngineeringTargetFilter()
        {
        }

        public override bool Invoke(JsonNode node)
        {
            return HostStateModule.isEngineeringTargetNode(node);
        }

        internal static readonly EngineeringTargetFilter Instance = new EngineeringTargetFilter();
    }

    /// <summary>
    /// Predicate form of isGrafcetTargetNode. It is stateless and shared through Instance.
    /// </summary>
    internal sealed class GrafcetTargetFilter : FSharpFunc<JsonNode, bool>
    {
        internal GrafcetTargetFilter()
        {
        }

        public override bool Invoke(JsonNode node)
        {
            return HostStateModule.isGrafcetTargetNode(node);
        }

        internal static readonly GrafcetTargetFilter Instance = new GrafcetTargetFilter();
    }

    /// <summary>
    /// Predicate form of isBuildShowTargetNode. It is stateless and shared through Instance.
    /// </summary>
    internal sealed class BuildShowTargetFilter : FSharpFunc<JsonNode, bool>
    {
        internal BuildShowTargetFilter()
        {
        }

        public override bool Invoke(JsonNode node)
        {
            return HostStateModule.isBuildShowTargetNode(node);
        }

        internal static readonly BuildShowTargetFilter Instance = new BuildShowTargetFilter();
    }

    /// <summary>
    /// Predicate form of isStudioDrawingTargetNode. It is stateless and shared through Instance.
    /// </summary>
    internal sealed class StudioDrawingTargetFilter : FSharpFunc<JsonNode, bool>
    {
        internal StudioDrawingTargetFilter()
        {
        }

        public override bool Invoke(JsonNode node)
        {
            return HostStateModule.isStudioDrawingTargetNode(node);
        }

        internal static readonly StudioDrawingTargetFilter Instance = new StudioDrawingTargetFilter();
    }

    /// <summary>
    /// Tests whether the captured goal contains the term, ignoring case with ordinal rules. For
    /// example, goal "Draw Grafcet chart" and term "grafcet" give true. A null goal or term throws
    /// when Invoke runs.
    /// </summary>
    internal sealed class GoalIncludesTerm : FSharpFunc<string, bool>
    {
        public string goal;

        internal GoalIncludesTerm(string goal)
        {
            this.goal = goal;
        }

        public override bool Invoke(string term)
        {
            return goal.Contains(term, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Performs the same case-insensitive ordinal containment test as GoalIncludesTerm, against its
    /// own captured goal.
    /// </summary>
    internal sealed class GoalContainsTerm : FSharpFunc<string, bool>
    {
        public string goal;

        internal GoalContainsTerm(string goal)
        {
            this.goal = goal;
        }

        public override bool Invoke(string term)
        {
            return goal.Contains(term, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Produces syntax templates on demand. The creator must set the public fields before calling
    /// Invoke, because there is no constructor that takes them.
    /// </summary>
    internal sealed class QuickCardSyntaxTemplates : FSharpFunc<Unit, JsonObject>
    {
        public HostState @this;
        public JsonObject resultObj;
        public string resolvedProfile;
        public bool wants3d;
        public string guideLanguage;

        /// <summary>
        /// Reuses the templates already in resultObj's quickCard only when the guide language is
        /// "ds2/v2" and quickCard.syntaxTemplates is a JSON object. In every other case it rebuilds
        /// the host state for language "ds2/v2".
        /// </summary>
        public override JsonObject Invoke(Unit unitVar)
        {
            if (resultObj["quickCard"] is JsonObject quickCard)
            {
                // The string.Equals comparison is ordinal and case-sensitive, so "DS2/V2" or
                // "ds2/v1" both fall through to the rebuild.
                bool hasTemplates = string.Equals(guideLanguage, "ds2/v2") && quickCard["syntaxTemplates"] is JsonObject;
                if (hasTemplates)
                {
                    return quickCard["syntaxTemplates"].AsObject();
                }
            }

            // Builds the full host state JSON only to read syntaxTemplates. If that property is
            // absent, AsObject is called on null and throws. If the property is present but not an
            // object, AsObject throws as well.
            return HostStateModule.BuildHostStateJson(@this, wants3d, resolvedProfile, "ds2/v2")["syntaxTemplates"].AsObject();
        }
    }

    /// <summary>
    /// Recognises the four property names "inputSnapshot", "inputs", "measuredInputs" and
    /// "snapshot". The list is rebuilt on every call and the matching itself is done by
    /// ListContains.
    /// </summary>
    internal sealed class InputSnapshotKeyMatcher : FSharpFunc<string, bool>
    {
        internal InputSnapshotKeyMatcher()
        {
        }

        public override bool Invoke(string k)
        {
            FSharpList<string> keys = FSharpList<string>.Cons("inputSnapshot", FSharpList<string>.Cons("inputs", FSharpList<string>.Cons("measuredInputs", FSharpList<string>.Cons("snapshot", FSharpList<string>.Empty))));
            return HostStateModule.ListContains<string>(k, k, keys);
        }

        internal static readonly InputSnapshotKeyMatcher Instance = new InputSnapshotKeyMatcher();
    }

    /// <summary>
    /// Projects the first element of a string triple.
    /// </summary>
    internal sealed class FirstOfTripleSelector : FSharpFunc<Tuple<string, string, string>, string>
    {
        internal FirstOfTripleSelector()
        {
        }

        public override string Invoke(Tuple<string, string, string> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly FirstOfTripleSelector Instance = new FirstOfTripleSelector();
    }

    /// <summary>
    /// Forwards its single argument to the wrapped one-argument function. The result is exactly
    /// what the inner function returns.
    /// </summary>
    internal sealed class SecondArgBoundStringFunc : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal SecondArgBoundStringFunc(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the first argument of a two-argument curried function and wraps the partial result
    /// in SecondArgBoundStringFunc. The full result therefore equals calling the inner function
    /// directly with both arguments.
    /// </summary>
    internal sealed class FirstArgBoundStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerCurried;

        internal FirstArgBoundStringFunc(FSharpFunc<string, FSharpFunc<string, string>> innerCurried)
        {
            InnerCurried = innerCurried;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = InnerCurried.Invoke(arg);
            return new SecondArgBoundStringFunc(next);
        }
    }

    /// <summary>
    /// Has the same forwarding behaviour as SecondArgBoundStringFunc. It is the inner stage used by
    /// FirstArgBoundStringFuncAlt.
    /// </summary>
    internal sealed class SecondArgBoundStringFuncAlt : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal SecondArgBoundStringFuncAlt(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string arg)
        {
            return InnerFunc.Invoke(arg);
        }
    }

    /// <summary>
    /// Has the same currying behaviour as FirstArgBoundStringFunc, but wraps the partial result in
    /// SecondArgBoundStringFuncAlt.
    /// </summary>
    internal sealed class FirstArgBoundStringFuncAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerCurried;

        internal FirstArgBoundStringFuncAlt(FSharpFunc<string, FSharpFunc<string, string>> innerCurried)
        {
            InnerCurried = innerCurried;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = InnerCurried.Invoke(arg);
            return new SecondArgBoundStringFuncAlt(next);
        }
    }

    /// <summary>
    /// Keeps diagnostics for which IsSpecDiagnostic is true. NodeMismatchFilter is its exact
    /// complement, so applying both to one list splits it with no overlap and nothing lost.
    /// </summary>
    internal sealed class NodeMatchFilter : FSharpFunc<JsonNode, bool>
    {
        internal NodeMatchFilter()
        {
        }

        public override bool Invoke(JsonNode d)
        {
            return HostStateModule.IsSpecDiagnostic(d);
        }

        internal static readonly NodeMatchFilter Instance = new NodeMatchFilter();
    }

    /// <summary>
    /// Negation of IsSpecDiagnostic; it keeps every diagnostic that NodeMatchFilter rejects.
    /// </summary>
    internal sealed class NodeMismatchFilter : FSharpFunc<JsonNode, bool>
    {
        internal NodeMismatchFilter()
        {
        }

        public override bool Invoke(JsonNode x)
        {
            return !HostStateModule.IsSpecDiagnostic(x);
        }

        internal static readonly NodeMismatchFilter Instance = new NodeMismatchFilter();
    }

    /// <summary>
    /// Drops object properties whose value is null. A JSON null literal inside a JsonObject is
    /// stored as a null JsonNode, so such properties are removed too.
    /// </summary>
    internal sealed class NonNullEntryFilter : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
    {
        internal NonNullEntryFilter()
        {
        }

        public override bool Invoke(KeyValuePair<string, JsonNode> kv)
        {
            return kv.Value != null;
        }

        internal static readonly NonNullEntryFilter Instance = new NonNullEntryFilter();
    }

    /// <summary>
    /// Pairs each work with its Id as (Id, work), the shape that keyed F# collections expect.
    /// </summary>
    internal sealed class IrWorkIdPairer : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal IrWorkIdPairer()
        {
        }

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }

        internal static readonly IrWorkIdPairer Instance = new IrWorkIdPairer();
    }

    /// <summary>
    /// Projects the second element of a string pair. PairListSecondMapper uses it for its inner
    /// mapping.
    /// </summary>
    internal sealed class TupleSecondSelector : FSharpFunc<Tuple<string, string>, string>
    {
        internal TupleSecondSelector()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly TupleSecondSelector Instance = new TupleSecondSelector();
    }

    /// <summary>
    /// Replaces each pair in a group's list with the pair's second element, keeping the key and the
    /// order. For example, ("S1", [("x","1"); ("y","2")]) becomes ("S1", ["1"; "2"]). An empty list
    /// stays empty.
    /// </summary>
    internal sealed class PairListSecondMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
        internal PairListSecondMapper()
        {
        }

        public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
        {
            string key = tupledArg.Item1;
            FSharpList<Tuple<string, string>> pairs = tupledArg.Item2;
            return new Tuple<string, FSharpList<string>>(key, ListModule.Map<Tuple<string, string>, string>(TupleSecondSelector.Instance, pairs));
        }

        internal static readonly PairListSecondMapper Instance = new PairListSecondMapper();
    }

    /// <summary>
    /// Projects the first element of a string pair.
    /// </summary>
    internal sealed class TupleFirstSelector2 : FSharpFunc<Tuple<string, string>, string>
    {
        internal TupleFirstSelector2()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly TupleFirstSelector2 Instance = new TupleFirstSelector2();
    }

    /// <summary>
    /// Keeps edge groups that are not marked as explicit resets.
    /// </summary>
    internal sealed class NonResetEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        internal NonResetEdgeFilter()
        {
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            return !e.IsExplicitReset;
        }

        internal static readonly NonResetEdgeFilter Instance = new NonResetEdgeFilter();
    }

    /// <summary>
    /// Returns the string element (Item2) of a resolved call-spec triple. It gives the same result
    /// as CallSpecNameSelector.
    /// </summary>
    internal sealed class CallSpecLabelSelector2 : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, string>
    {
        internal CallSpecLabelSelector2()
        {
        }

        public override string Invoke(Tuple<IrCallSpec, string, FSharpList<int>> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly CallSpecLabelSelector2 Instance = new CallSpecLabelSelector2();
    }

    /// <summary>
    /// Returns the string element (Item2) of each triple produced by
    /// CodegenEngine.resolveCallSpecs.
    /// </summary>
    internal sealed class CallSpecNameSelector : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, string>
    {
        internal CallSpecNameSelector()
        {
        }

        public override string Invoke(Tuple<IrCallSpec, string, FSharpList<int>> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly CallSpecNameSelector Instance = new CallSpecNameSelector();
    }

    /// <summary>
    /// Lists the call-spec names of one work, resolved against the captured IR. The names keep the
    /// order in which resolveCallSpecs returns them.
    /// </summary>
    internal sealed class WorkCallSpecNames : FSharpFunc<IrWork, FSharpList<string>>
    {
        public ControlProjectIr Ir;

        internal WorkCallSpecNames(ControlProjectIr ir)
        {
            Ir = ir;
        }

        public override FSharpList<string> Invoke(IrWork w)
        {
            FSharpList<string> names;
            // Any exception from resolving turns into an empty list. This way one work that fails
            // to resolve does not abort a caller that maps over many works.
            try
            {
                names = ListModule.Map<Tuple<IrCallSpec, string, FSharpList<int>>, string>(CallSpecNameSelector.Instance, CodegenEngine.resolveCallSpecs(Ir, w));
            }
            catch (Exception)
            {
                names = FSharpList<string>.Empty;
            }

            return names;
        }
    }

    /// <summary>
    /// Turns each round into a (round, int, bool) triple by unpacking the pair that isg returns for
    /// the captured IR and that round. The folds, selectors and filters below all take these
    /// triples.
    /// </summary>
    internal sealed class RoundWithCountPairer : FSharpFunc<IrApiRound, Tuple<IrApiRound, int, bool>>
    {
        public ControlProjectIr Ir;

        internal RoundWithCountPairer(ControlProjectIr ir)
        {
            Ir = ir;
        }

        public override Tuple<IrApiRound, int, bool> Invoke(IrApiRound r)
        {
            Tuple<int, bool> evidence = HostStateModule.isg(Ir, r);
            return new Tuple<IrApiRound, int, bool>(r, evidence.Item1, evidence.Item2);
        }
    }

    /// <summary>
    /// Keys a round by (SystemName, ApiName). This is the same pair that ProductRoundMatcher
    /// compares.
    /// </summary>
    internal sealed class ApiRoundKeyPairer : FSharpFunc<IrApiRound, Tuple<string, string>>
    {
        internal ApiRoundKeyPairer()
        {
        }

        public override Tuple<string, string> Invoke(IrApiRound r)
        {
            return new Tuple<string, string>(r.SystemName, r.ApiName);
        }

        internal static readonly ApiRoundKeyPairer Instance = new ApiRoundKeyPairer();
    }

    /// <summary>
    /// Keeps rounds whose CommandWorkId is not in calledTargets. The F# set compares strings
    /// ordinally, so the check is case-sensitive.
    /// </summary>
    internal sealed class UncalledRoundFilter : FSharpFunc<IrApiRound, bool>
    {
        public FSharpSet<string> calledTargets;

        internal UncalledRoundFilter(FSharpSet<string> calledTargets)
        {
            this.calledTargets = calledTargets;
        }

        public override bool Invoke(IrApiRound r)
        {
            return !calledTargets.Contains(r.CommandWorkId);
        }
    }

    /// <summary>
    /// Fold step that keeps the larger of the accumulator and the triple's int. With a seed of 0
    /// and counts 2, 5, 3 the fold yields 5. An empty list returns the seed unchanged.
    /// </summary>
    internal sealed class MaxRepeatCountFold : OptimizedClosures.FSharpFunc<int, Tuple<IrApiRound, int, bool>, int>
    {
        internal MaxRepeatCountFold()
        {
        }

        /// <summary>
        /// The two-argument OptimizedClosures form lets F# folds call this directly, without
        /// building an intermediate closure for each element.
        /// </summary>
        public override int Invoke(int acc, Tuple<IrApiRound, int, bool> tupledArg)
        {
            return Math.Max(acc, tupledArg.Item2);
        }

        internal static readonly MaxRepeatCountFold Instance = new MaxRepeatCountFold();
    }

    /// <summary>
    /// Wraps the round's ApiName as a JSON string value. A null ApiName makes JsonValue.Create
    /// return null, so the resulting node is null.
    /// </summary>
    internal sealed class RoundApiNameNode : FSharpFunc<Tuple<IrApiRound, int, bool>, JsonNode>
    {
        internal RoundApiNameNode()
        {
        }

        public override JsonNode Invoke(Tuple<IrApiRound, int, bool> tupledArg)
        {
            return JsonValue.Create(tupledArg.Item1.ApiName, (JsonNodeOptions?)null);
        }

        internal static readonly RoundApiNameNode Instance = new RoundApiNameNode();
    }

    /// <summary>
    /// Reads the bool element of the triple, the second value that isg reported.
    /// </summary>
    internal sealed class RoundFlagSelector : FSharpFunc<Tuple<IrApiRound, int, bool>, bool>
    {
        internal RoundFlagSelector()
        {
        }

        public override bool Invoke(Tuple<IrApiRound, int, bool> tupledArg)
        {
            return tupledArg.Item3;
        }

        internal static readonly RoundFlagSelector Instance = new RoundFlagSelector();
    }

    /// <summary>
    /// Behaves the same as RoundApiNameNode: it turns ApiName into a JSON value, or into null when
    /// ApiName is null.
    /// </summary>
    internal sealed class RoundApiNameValue : FSharpFunc<Tuple<IrApiRound, int, bool>, JsonNode>
    {
        internal RoundApiNameValue()
        {
        }

        public override JsonNode Invoke(Tuple<IrApiRound, int, bool> tupledArg)
        {
            return JsonValue.Create(tupledArg.Item1.ApiName, (JsonNodeOptions?)null);
        }

        internal static readonly RoundApiNameValue Instance = new RoundApiNameValue();
    }

    /// <summary>
    /// Matches a round against the captured target by SystemName and then ApiName, both compared
    /// ordinally and case-sensitively. A differing SystemName returns false without checking
    /// ApiName.
    /// </summary>
    internal sealed class ProductRoundMatcher : FSharpFunc<IrApiRound, bool>
    {
        public IrApiRound TargetRound;

        internal ProductRoundMatcher(IrApiRound targetRound)
        {
            TargetRound = targetRound;
        }

        public override bool Invoke(IrApiRound p)
        {
            if (string.Equals(p.SystemName, TargetRound.SystemName))
            {
                return string.Equals(p.ApiName, TargetRound.ApiName);
            }

            return false;
        }
    }

    /// <summary>
    /// Produces a string for a group of round triples by delegating the whole group to isj.
    /// </summary>
    internal sealed class GroupSummaryFormatter : FSharpFunc<FSharpList<Tuple<IrApiRound, int, bool>>, string>
    {
        internal GroupSummaryFormatter()
        {
        }

        public override string Invoke(FSharpList<Tuple<IrApiRound, int, bool>> grp)
        {
            return HostStateModule.isj(grp);
        }

        internal static readonly GroupSummaryFormatter Instance = new GroupSummaryFormatter();
    }

    /// <summary>
    /// Same running-maximum fold over the triple's int as MaxRepeatCountFold. For example, m = 4
    /// and a count of 1 gives 4.
    /// </summary>
    internal sealed class MaxRoundCountFold : OptimizedClosures.FSharpFunc<int, Tuple<IrApiRound, int, bool>, int>
    {
        internal MaxRoundCountFold()
        {
        }

        public override int Invoke(int m, Tuple<IrApiRound, int, bool> tupledArg)
        {
            return Math.Max(m, tupledArg.Item2);
        }

        internal static readonly MaxRoundCountFold Instance = new MaxRoundCountFold();
    }

    /// <summary>
    /// Reads RepeatDeclared from the round itself rather than the triple's bool, so the two
    /// predicates can disagree for the same triple.
    /// </summary>
    internal sealed class FlaggedGroupPredicate : FSharpFunc<Tuple<IrApiRound, int, bool>, bool>
    {
        internal FlaggedGroupPredicate()
        {
        }

        public override bool Invoke(Tuple<IrApiRound, int, bool> tupledArg)
        {
            return tupledArg.Item1.RepeatDeclared;
        }

        internal static readonly FlaggedGroupPredicate Instance = new FlaggedGroupPredicate();
    }

    /// <summary>
    /// Keeps groups of triples for which HasFlaggedRound is true.
    /// </summary>
    internal sealed class GroupLoopFilter : FSharpFunc<FSharpList<Tuple<IrApiRound, int, bool>>, bool>
    {
        internal GroupLoopFilter()
        {
        }

        public override bool Invoke(FSharpList<Tuple<IrApiRound, int, bool>> grp)
        {
            return HostStateModule.HasFlaggedRound(grp);
        }

        internal static readonly GroupLoopFilter Instance = new GroupLoopFilter();
    }

    /// <summary>
    /// Keeps triples whose round IsProductRound recognises in the captured plan product rounds.
    /// </summary>
    internal sealed class PlanProductRoundFilter : FSharpFunc<Tuple<IrApiRound, int, bool>, bool>
    {
        public FSharpList<IrApiRound> planProductRounds;

        internal PlanProductRoundFilter(FSharpList<IrApiRound> planProductRounds)
        {
            this.planProductRounds = planProductRounds;
        }

        public override bool Invoke(Tuple<IrApiRound, int, bool> tupledArg)
        {
            return HostStateModule.IsProductRound(planProductRounds, tupledArg.Item1);
        }
    }

    internal sealed partial class NotFlagFilter : FSharpFunc<Tuple<IrApiRound, int, bool>, bool>
    {
        /// <summary>
        /// Complement of RoundFlagSelector: it is true exactly for triples whose bool element is
        /// false.
        /// </summary>
        public override bool Invoke(Tuple<IrApiRound, int, bool> tupledArg)
        {
            return !tupledArg.Item3;
        }
    }
}
