/*
 * Builds small FSharpFunc closure objects that F# list functions such as ListModule.Map, TryFind
 * and Exists take as callbacks when calls are paired with stage indexes and matched against IR
 * call bindings. Calls travel as (name, stage index) tuples: PairStagesWithIndex creates them,
 * BindingLookup turns each into an optional (name, index, spec) triple, and NotInPairs,
 * HasNoMatchedRow and the name selectors filter or project them. The matching closures all capture
 * the same ir, alias, doerRows and matchedRow context and pass it unchanged to MatchesCallTarget
 * or FindWorkForKey. The rest are edge, row, token and tuple helpers, plus wrappers that pass
 * curried string functions through one argument at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Ir = Melronor.Ir;

namespace Melronor.Host;

public static partial class HostIntake
{
    internal sealed partial class NameIndexComparer : IEqualityComparer<Tuple<string, int>>
    {
        /// <summary>
        /// Two keys are equal only when both the call name and the stage index match, so ("a", 1)
        /// and ("a", 2) count as different keys in any Dictionary built with this comparer.
        /// </summary>
        bool IEqualityComparer<Tuple<string, int>>.Equals(Tuple<string, int> x, Tuple<string, int> y)
        {
            // string.Equals is ordinal and case-sensitive, and two null names compare equal; the
            // index is compared only after the names match.
            if (string.Equals(x.Item1, y.Item1))
                return x.Item2 == y.Item2;
            return false;
        }
    }

    /// <summary>
    /// Applied to one call name, returns the pair of that name and the stage index fixed at
    /// construction, so mapping it over a stage tags every call with the same index.
    /// </summary>
    internal sealed class PairWithIndex : FSharpFunc<string, Tuple<string, int>>
    {
        public int StageIndex;

        internal PairWithIndex(int stageIndex)
        {
            StageIndex = stageIndex;
        }

        public override Tuple<string, int> Invoke(string call) =>
            new Tuple<string, int>(call, StageIndex);
    }

    internal sealed class PairStagesWithIndex
        : OptimizedClosures.FSharpFunc<int, FSharpList<string>, FSharpList<Tuple<string, int>>>
    {
        internal static readonly PairStagesWithIndex Instance = new PairStagesWithIndex();

        /// <summary>
        /// Tags each call in one stage with that stage's index; for example si = 2 and stage ["a";
        /// "b"] give [("a", 2); ("b", 2)], and an empty stage gives an empty list.
        /// </summary>
        public override FSharpList<Tuple<string, int>> Invoke(int si, FSharpList<string> stage) =>
            ListModule.Map<string, Tuple<string, int>>(new PairWithIndex(si), stage);
    }

    /// <summary>
    /// Predicate over call specs that checks whether a spec targets one fixed call name, using the
    /// captured matching context.
    /// </summary>
    internal sealed class CallSpecMatcher : FSharpFunc<Ir.IrCallSpec, bool>
    {
        /// <summary>
        /// These fields hold the context captured at construction and are passed to
        /// MatchesCallTarget unchanged on each call to Invoke.
        /// </summary>
        public Ir.ControlProjectIr ir;
        public FSharpMap<string, string> alias;
        public FSharpList<Row> doerRows;
        public Dictionary<Tuple<string, int>, Ir.IrWork> matchedRow;
        public string call;

        internal CallSpecMatcher(
            Ir.ControlProjectIr ir,
            FSharpMap<string, string> alias,
            FSharpList<Row> doerRows,
            Dictionary<Tuple<string, int>, Ir.IrWork> matchedRow,
            string call)
        {
            this.ir = ir;
            this.alias = alias;
            this.doerRows = doerRows;
            this.matchedRow = matchedRow;
            this.call = call;
        }

        /// <summary>
        /// The result depends only on MatchesCallTarget; this object adds no logic of its own
        /// beyond fixing every argument except the spec.
        /// </summary>
        public override bool Invoke(Ir.IrCallSpec b) =>
            MatchesCallTarget(ir, alias, doerRows, matchedRow, call, b);
    }

    /// <summary>
    /// Maps a (call, stage index) pair to the first call binding of the current work that matches
    /// the call, or to None when no binding matches.
    /// </summary>
    internal sealed class BindingLookup
        : FSharpFunc<Tuple<string, int>, FSharpOption<Tuple<string, int, Ir.IrCallSpec>>>
    {
        public Ir.ControlProjectIr ir;
        public FSharpMap<string, string> alias;
        public FSharpList<Row> doerRows;
        public Dictionary<Tuple<string, int>, Ir.IrWork> matchedRow;
        /// <summary>
        /// Read through .Value on every Invoke rather than once at construction, so assigning a
        /// different work to the reference between calls changes which CallBindings list is
        /// searched.
        /// </summary>
        public FSharpRef<Ir.IrWork> WorkRef;

        internal BindingLookup(
            Ir.ControlProjectIr ir,
            FSharpMap<string, string> alias,
            FSharpList<Row> doerRows,
            Dictionary<Tuple<string, int>, Ir.IrWork> matchedRow,
            FSharpRef<Ir.IrWork> workRef)
        {
            this.ir = ir;
            this.alias = alias;
            this.doerRows = doerRows;
            this.matchedRow = matchedRow;
            WorkRef = workRef;
        }

        public override FSharpOption<Tuple<string, int, Ir.IrCallSpec>> Invoke(Tuple<string, int> tupledArg)
        {
            var call = tupledArg.Item1;
            var index = tupledArg.Item2;
            // TryFind stops at the first spec that matches in list order, so when several bindings
            // match the same call, only the earliest one is returned.
            var spec = ListModule.TryFind<Ir.IrCallSpec>(
                new CallSpecMatcher(ir, alias, doerRows, matchedRow, call),
                WorkRef.Value.CallBindings);
            // A null option is None here; the pair then yields no triple, so callers that choose
            // over the results drop it.
            if (spec == null)
                return null;

            // The stage index is not used in matching; it is only carried into the triple so later
            // steps can still see which stage the call came from.
            return FSharpOption<Tuple<string, int, Ir.IrCallSpec>>.Some(
                new Tuple<string, int, Ir.IrCallSpec>(call, index, spec.Value));
        }
    }

    /// <summary>
    /// Projects a (name, index) pair to its name, ignoring the index.
    /// </summary>
    internal sealed class NameSelector3 : FSharpFunc<Tuple<string, int>, string>
    {
        internal static readonly NameSelector3 Instance = new NameSelector3();

        public override string Invoke(Tuple<string, int> tupledArg) => tupledArg.Item1;
    }

    internal sealed class CallNameEquals : FSharpFunc<Tuple<string, int, Ir.IrCallSpec>, bool>
    {
        public string call;

        internal CallNameEquals(string call)
        {
            this.call = call;
        }

        /// <summary>
        /// Ordinal comparison of the triple's call name with the captured name; the index and spec
        /// in the triple are ignored.
        /// </summary>
        public override bool Invoke(Tuple<string, int, Ir.IrCallSpec> tupledArg) =>
            string.Equals(tupledArg.Item1, call);
    }

    internal sealed class NotInPairs : FSharpFunc<Tuple<string, int>, bool>
    {
        public FSharpList<Tuple<string, int, Ir.IrCallSpec>> pairs;

        internal NotInPairs(FSharpList<Tuple<string, int, Ir.IrCallSpec>> pairs)
        {
            this.pairs = pairs;
        }

        /// <summary>
        /// True when no triple in pairs has this call's name, whatever its index; for example ("a",
        /// 1) is rejected if pairs holds ("a", 3, spec). An empty pairs list accepts every call.
        /// </summary>
        public override bool Invoke(Tuple<string, int> tupledArg) =>
            !ListModule.Exists<Tuple<string, int, Ir.IrCallSpec>>(new CallNameEquals(tupledArg.Item1), pairs);
    }

    /// <summary>
    /// Predicate that accepts a call spec only when its CallIndex equals the index captured at
    /// construction.
    /// </summary>
    internal sealed class CallIndexMatcher : FSharpFunc<Ir.IrCallSpec, bool>
    {
        public int index;

        internal CallIndexMatcher(int index)
        {
            this.index = index;
        }

        public override bool Invoke(Ir.IrCallSpec x) => x.CallIndex == index;
    }

    internal sealed class HasNoMatchedRow : FSharpFunc<Tuple<string, int>, bool>
    {
        public Ir.ControlProjectIr ir;
        public FSharpMap<string, string> alias;
        public FSharpList<Row> doerRows;
        public Dictionary<Tuple<string, int>, Ir.IrWork> matchedRow;

        internal HasNoMatchedRow(
            Ir.ControlProjectIr ir,
            FSharpMap<string, string> alias,
            FSharpList<Row> doerRows,
            Dictionary<Tuple<string, int>, Ir.IrWork> matchedRow)
        {
            this.ir = ir;
            this.alias = alias;
            this.doerRows = doerRows;
            this.matchedRow = matchedRow;
        }

        /// <summary>
        /// Keeps only the calls for which FindWorkForKey, given the captured context and the call
        /// name, returns null; the stage index plays no part.
        /// </summary>
        public override bool Invoke(Tuple<string, int> tupledArg) =>
            FindWorkForKey(ir, alias, doerRows, matchedRow, tupledArg.Item1) == null;
    }

    /// <summary>
    /// Returns the first item of an int pair.
    /// </summary>
    internal sealed class FirstOfPair : FSharpFunc<Tuple<int, int>, int>
    {
        internal static readonly FirstOfPair Instance = new FirstOfPair();

        public override int Invoke(Tuple<int, int> tupledArg) => tupledArg.Item1;
    }

    /// <summary>
    /// Returns the second item of an int pair.
    /// </summary>
    internal sealed class EndLineSelector : FSharpFunc<Tuple<int, int>, int>
    {
        internal static readonly EndLineSelector Instance = new EndLineSelector();

        public override int Invoke(Tuple<int, int> tupledArg) => tupledArg.Item2;
    }

    internal sealed class TokenMatcher : FSharpFunc<int, bool>
    {
        public CoreEngine.SourceToken[] tokens;

        internal TokenMatcher(CoreEngine.SourceToken[] tokens)
        {
            this.tokens = tokens;
        }

        /// <summary>
        /// Accepts token position i unless its Val is "{" or ";"; i must be a valid index into
        /// tokens, or the array access throws IndexOutOfRangeException.
        /// </summary>
        public override bool Invoke(int i)
        {
            if (!string.Equals(tokens[i].Val, "{"))
                return !string.Equals(tokens[i].Val, ";");
            return false;
        }
    }

    /// <summary>
    /// Forwards the last string argument to the wrapped function and returns its result unchanged.
    /// </summary>
    internal sealed class ChainedStringFunc2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal ChainedStringFunc2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Takes two strings in turn: the first is applied to Inner, and the partly applied function is
    /// wrapped so the second reaches it through ChainedStringFunc2.
    /// </summary>
    internal sealed class StringFuncCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringFuncCurry2(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) =>
            new ChainedStringFunc2(Inner.Invoke(arg));
    }

    /// <summary>
    /// Final step of the StringFuncCurry5 chain; it applies the last string to the function built
    /// up by the earlier steps.
    /// </summary>
    internal sealed class StringFuncInvoker1 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncInvoker1(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Third step of the StringFuncCurry5 chain, handing on to StringFuncInvoker1.
    /// </summary>
    internal sealed class StringFuncCurry3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringFuncCurry3(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) =>
            new StringFuncInvoker1(Inner.Invoke(arg));
    }

    /// <summary>
    /// Second step of the StringFuncCurry5 chain, handing on to StringFuncCurry3.
    /// </summary>
    internal sealed class StringFuncCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringFuncCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) =>
            new StringFuncCurry3(Inner.Invoke(arg));
    }

    /// <summary>
    /// Takes four strings one at a time: Curry5, Curry4 and Curry3 each apply one argument to their
    /// inner function and wrap the result, and StringFuncInvoker1 applies the fourth, so the result
    /// equals Inner a b c d.
    /// </summary>
    internal sealed class StringFuncCurry5
        : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal StringFuncCurry5(
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) =>
            new StringFuncCurry4(Inner.Invoke(arg));
    }

    internal sealed class StringFuncInvoker2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncInvoker2(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-argument pass-through: the first string is applied here and the second through
    /// StringFuncInvoker2.
    /// </summary>
    internal sealed class StringFuncCurry6 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringFuncCurry6(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) =>
            new StringFuncInvoker2(Inner.Invoke(arg));
    }

    internal sealed class StringFuncInvoker3 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncInvoker3(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class StringFuncCurry7 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringFuncCurry7(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) =>
            new StringFuncInvoker3(Inner.Invoke(arg));
    }

    /// <summary>
    /// Three-argument chain: the first string is applied here, the second through StringFuncCurry7
    /// and the third through StringFuncInvoker3.
    /// </summary>
    internal sealed class StringFuncCurry8 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal StringFuncCurry8(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) =>
            new StringFuncCurry7(Inner.Invoke(arg));
    }

    /// <summary>
    /// Expands an edge group into the string pairs that EdgePairs returns for it.
    /// </summary>
    internal sealed class EdgeToStringPairs : FSharpFunc<Ir.IrEdgeGroup, FSharpList<Tuple<string, string>>>
    {
        internal static readonly EdgeToStringPairs Instance = new EdgeToStringPairs();

        public override FSharpList<Tuple<string, string>> Invoke(Ir.IrEdgeGroup edge) => EdgePairs(edge);
    }

    /// <summary>
    /// Predicate that tests whether an edge group, if its op is accepted, links the captured from
    /// work to the captured to work.
    /// </summary>
    internal sealed class EdgeMatchesWorkPair : FSharpFunc<Ir.IrEdgeGroup, bool>
    {
        public Ir.IrWork FromWork;
        public Ir.IrWork ToWork;
        public FSharpFunc<CausalOp, bool> accept;

        internal EdgeMatchesWorkPair(Ir.IrWork fromWork, Ir.IrWork toWork, FSharpFunc<CausalOp, bool> accept)
        {
            FromWork = fromWork;
            ToWork = toWork;
            this.accept = accept;
        }

        public override bool Invoke(Ir.IrEdgeGroup edge)
        {
            // The op filter runs first, so EdgePairs is computed only for edges whose op passes
            // accept.
            if (accept.Invoke(edge.Op))
            {
                var pairs = EdgePairs(edge);
                var fromId = FromWork.Id;
                var toId = ToWork.Id;
                var pair = new Tuple<string, string>(fromId, toId);
                // Hands both work ids, the tuple built from them and the edge's pairs to
                // ContainsPair and returns its answer.
                return ContainsPair<Tuple<string, string>>(fromId, toId, pair, pairs);
            }
            return false;
        }
    }

    internal sealed class RowToStringPairs : FSharpFunc<Row, FSharpList<Tuple<string, string>>>
    {
        internal static readonly RowToStringPairs Instance = new RowToStringPairs();

        /// <summary>
        /// Delegates to the shared OrderRowExpander instance, so rows and edges can both be turned
        /// into lists of string pairs.
        /// </summary>
        public override FSharpList<Tuple<string, string>> Invoke(Row row) => OrderRowExpander.Instance.Invoke(row);
    }

    internal sealed class OpNotTagTwo : FSharpFunc<CausalOp, bool>
    {
        internal static readonly OpNotTagTwo Instance = new OpNotTagTwo();

        /// <summary>
        /// Accepts any CausalOp whose union Tag is not 2 and rejects only that one case.
        /// </summary>
        public override bool Invoke(CausalOp op) => op.Tag != 2;
    }

    internal sealed class StringFuncInvoker4 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncInvoker4(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-argument pass-through whose second step is StringFuncInvoker4.
    /// </summary>
    internal sealed class StringFuncCurry9 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringFuncCurry9(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) =>
            new StringFuncInvoker4(Inner.Invoke(arg));
    }

    internal sealed class StringFuncInvoker5 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncInvoker5(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-argument pass-through whose second step is StringFuncInvoker5.
    /// </summary>
    internal sealed class StringFuncCurry10 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringFuncCurry10(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) =>
            new StringFuncInvoker5(Inner.Invoke(arg));
    }
}
