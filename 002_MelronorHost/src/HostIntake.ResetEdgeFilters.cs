/*
 * Function objects that let HostIntake filter and resolve sheet rows, name pairs, IR edge groups
 * and source statements for one system at a time. Each object captures its context when it is
 * constructed and reads it in Invoke: the token array, the workById lookup, the alias map,
 * doerRows, matchedRow, and the sheetSys or system name. Rows are selected by their "sys", "kind"
 * and "manual" fields, and names are turned into work ids through ResolveWorkId and
 * ResolveWorkIdPair. Edge groups are kept or dropped by their Op and by looking up their endpoint
 * Refs in workById. None of the Invoke bodies change the captured fields, so one instance can be
 * applied to many elements.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Host;

public static partial class HostIntake
{
    [Serializable]
    internal sealed class ComposedStringFunc : FSharpFunc<string, string> {
        public FSharpFunc<string, string> innerFunc;

        internal ComposedStringFunc(FSharpFunc<string, string> innerFunc) {
            this.innerFunc = innerFunc;
        }

        public override string Invoke(string value) {
            return innerFunc.Invoke(value);
        }
    }

    [Serializable]
    internal sealed class CurriedStringFunc2 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> outerFunc;

        internal CurriedStringFunc2(FSharpFunc<string, FSharpFunc<string, string>> outerFunc) {
            this.outerFunc = outerFunc;
        }

        /// <summary>
        /// Applies only the first argument and wraps the partial result, so the second string is
        /// supplied by a later Invoke on the returned object.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string first) {
            FSharpFunc<string, string> applied = outerFunc.Invoke(first);
            return new ComposedStringFunc(applied);
        }
    }

    [Serializable]
    internal sealed class StatementSpanFinder : FSharpFunc<Tuple<string, FSharpSet<string>, FSharpSet<string>, int>, FSharpOption<Tuple<int, int>>> {
        public CoreEngine.SourceToken[] tokens;
        public FSharpList<Tuple<string, int, int, int>> systemSpans;
        public string system;

        internal StatementSpanFinder(CoreEngine.SourceToken[] tokens, FSharpList<Tuple<string, int, int, int>> systemSpans, string system) {
            this.tokens = tokens;
            this.systemSpans = systemSpans;
            this.system = system;
        }

        public override FSharpOption<Tuple<int, int>> Invoke(Tuple<string, FSharpSet<string>, FSharpSet<string>, int> entry) {
            int tokenIndex = entry.Item4;
            // Item4 of the entry is a token index. An index that falls in no system span, or in a
            // different system's span, gives None, which F# represents as null.
            FSharpOption<string> owner = HostIntake.SystemNameAt(systemSpans, tokenIndex);
            if (owner == null || !string.Equals(owner.Value, system)) {
                return null;
            }
            // The backward walk stops at the first earlier token that ContainsToken matches
            // against ";", "{" or "}", so the span starts just after the previous statement or
            // block edge.
            FSharpList<string> boundaries = FSharpList<string>.Cons(";", FSharpList<string>.Cons("{", FSharpList<string>.Cons("}", FSharpList<string>.Empty)));
            int start = tokenIndex;
            // With the tokens "a ; b = c ;" and an entry at index 2 ("b"), tokens[1] is ";", so
            // start stays 2.
            while (start > 0) {
                string previous = tokens[start - 1].Val;
                if (HostIntake.ContainsToken<string>(previous, previous, boundaries)) {
                    break;
                }
                start = start - 1;
            }
            int end = tokenIndex;
            // The forward walk includes the terminating ";" in the span. For the same example, end
            // moves through "=" and "c" to the ";" at index 5, giving (2, 5). With no later ";",
            // end stops at the last token.
            while (end < tokens.Length - 1 && !string.Equals(tokens[end].Val, ";")) {
                end = end + 1;
            }
            return FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>(start, end));
        }
    }

    [Serializable]
    internal sealed class FirstItemSelector2 : FSharpFunc<Tuple<int, int>, int> {
        internal FirstItemSelector2() {
        }

        public override int Invoke(Tuple<int, int> span) {
            return span.Item1;
        }

        internal static readonly FirstItemSelector2 Instance = new FirstItemSelector2();
    }

    [Serializable]
    internal sealed class SecondItemSelector : FSharpFunc<Tuple<int, int>, int> {
        internal SecondItemSelector() {
        }

        public override int Invoke(Tuple<int, int> span) {
            return span.Item2;
        }

        internal static readonly SecondItemSelector Instance = new SecondItemSelector();
    }

    [Serializable]
    internal sealed class SameLineSpanCheck : FSharpFunc<Tuple<int, int>, bool> {
        public CoreEngine.SourceToken[] tokens;
        public int anchorIndex;

        internal SameLineSpanCheck(CoreEngine.SourceToken[] tokens, int anchorIndex) {
            this.tokens = tokens;
            this.anchorIndex = anchorIndex;
        }

        public override bool Invoke(Tuple<int, int> span) {
            int start = span.Item1;
            int end = span.Item2;
            if (tokens[start].Line == tokens[anchorIndex].Line) {
                return tokens[end].Line == tokens[anchorIndex].Line;
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class RowNameSelector4 : FSharpFunc<HostIntake.Row, string> {
        internal RowNameSelector4() {
        }

        public override string Invoke(HostIntake.Row w) {
            return HostIntake.ReadString(w, "name");
        }

        internal static readonly RowNameSelector4 Instance = new RowNameSelector4();
    }

    [Serializable]
    internal sealed class SystemAutoRowFilter : FSharpFunc<HostIntake.Row, bool> {
        public string sheetSys;

        internal SystemAutoRowFilter(string sheetSys) {
            this.sheetSys = sheetSys;
        }

        public override bool Invoke(HostIntake.Row w) {
            if (string.Equals(HostIntake.ReadString(w, "sys"), sheetSys)) {
                // The "manual" flag is consulted only for rows whose "sys" already matches, so
                // rows from other systems are rejected before the flag is read.
                return !HostIntake.optBool(w.jsonObj, "manual");
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class ChainMembershipPredicate : FSharpFunc<Tuple<string, string>, bool> {
        public FSharpList<string> chain;

        internal ChainMembershipPredicate(FSharpList<string> chain) {
            this.chain = chain;
        }

        public override bool Invoke(Tuple<string, string> pair) {
            string first = pair.Item1;
            string second = pair.Item2;
            if (HostIntake.ContainsItem3<string>(first, first, chain)) {
                return HostIntake.ContainsName4<string>(second, second, chain);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class RowSystemFilter : FSharpFunc<HostIntake.Row, bool> {
        public string sheetSys;

        internal RowSystemFilter(string sheetSys) {
            this.sheetSys = sheetSys;
        }

        public override bool Invoke(HostIntake.Row o) {
            return string.Equals(HostIntake.ReadString(o, "sys"), sheetSys);
        }
    }

    [Serializable]
    internal sealed class NameMatchPredicate : FSharpFunc<Tuple<string, string>, bool> {
        public string expectedName;

        internal NameMatchPredicate(string expectedName) {
            this.expectedName = expectedName;
        }

        public override bool Invoke(Tuple<string, string> pair) {
            return string.Equals(pair.Item1, expectedName);
        }
    }

    [Serializable]
    internal sealed class UnpairedNameFilter : FSharpFunc<string, bool> {
        public FSharpList<Tuple<string, string>> pairs;

        internal UnpairedNameFilter(FSharpList<Tuple<string, string>> pairs) {
            this.pairs = pairs;
        }

        public override bool Invoke(string n) {
            return !ListModule.Exists<Tuple<string, string>>(new NameMatchPredicate(n), pairs);
        }
    }

    [Serializable]
    internal sealed class SecondNameMatchPredicate : FSharpFunc<Tuple<string, string>, bool> {
        public string expectedName;

        internal SecondNameMatchPredicate(string expectedName) {
            this.expectedName = expectedName;
        }

        public override bool Invoke(Tuple<string, string> pair) {
            return string.Equals(pair.Item2, expectedName);
        }
    }

    [Serializable]
    internal sealed class UnpairedSecondNameFilter : FSharpFunc<string, bool> {
        public FSharpList<Tuple<string, string>> pairs;

        internal UnpairedSecondNameFilter(FSharpList<Tuple<string, string>> pairs) {
            this.pairs = pairs;
        }

        public override bool Invoke(string n) {
            return !ListModule.Exists<Tuple<string, string>>(new SecondNameMatchPredicate(n), pairs);
        }
    }

    [Serializable]
    internal sealed class ResolveAliasClosure : FSharpFunc<Tuple<string, string>, FSharpOption<Tuple<string, string>>> {
        public ControlProjectIr ir;
        public FSharpMap<string, string> @alias;
        public FSharpList<HostIntake.Row> doerRows;
        public Dictionary<Tuple<string, int>, IrWork> matchedRow;
        public string sheetSys;

        internal ResolveAliasClosure(ControlProjectIr ir, FSharpMap<string, string> @alias, FSharpList<HostIntake.Row> doerRows, Dictionary<Tuple<string, int>, IrWork> matchedRow, string sheetSys) {
            this.ir = ir;
            this.@alias = @alias;
            this.doerRows = doerRows;
            this.matchedRow = matchedRow;
            this.sheetSys = sheetSys;
        }

        public override FSharpOption<Tuple<string, string>> Invoke(Tuple<string, string> pair) {
            return HostIntake.ResolveWorkIdPair(ir, @alias, doerRows, matchedRow, sheetSys, pair.Item1, pair.Item2);
        }
    }

    [Serializable]
    internal sealed class SinkMembershipPredicate : FSharpFunc<Tuple<string, string>, bool> {
        public FSharpList<string> sinks;

        internal SinkMembershipPredicate(FSharpList<string> sinks) {
            this.sinks = sinks;
        }

        public override bool Invoke(Tuple<string, string> pair) {
            string target = pair.Item2;
            return HostIntake.ContainsTarget<string>(target, target, sinks);
        }
    }

    [Serializable]
    internal sealed class SourceSystemPredicate : FSharpFunc<EndpointItem, bool> {
        public Dictionary<string, IrWork> workById;
        public string system;

        internal SourceSystemPredicate(Dictionary<string, IrWork> workById, string system) {
            this.workById = workById;
            this.system = system;
        }

        public override bool Invoke(EndpointItem s) {
            FSharpOption<IrWork> work = HostIntake.TryGetWorkById(workById, s.Ref);
            if (work == null) {
                return false;
            }
            return string.Equals(work.Value.SystemName, system);
        }
    }

    [Serializable]
    internal sealed class SheetTargetPredicate : FSharpFunc<EndpointItem, bool> {
        public ControlProjectIr ir;
        public Dictionary<string, IrWork> workById;
        public FSharpSet<Tuple<string, string>> sheetWorkKeys;

        internal SheetTargetPredicate(ControlProjectIr ir, Dictionary<string, IrWork> workById, FSharpSet<Tuple<string, string>> sheetWorkKeys) {
            this.ir = ir;
            this.workById = workById;
            this.sheetWorkKeys = sheetWorkKeys;
        }

        public override bool Invoke(EndpointItem t) {
            FSharpOption<IrWork> work = HostIntake.TryGetWorkById(workById, t.Ref);
            if (work == null) {
                return false;
            }
            return HostIntake.IsUnsheetedRearm(ir, sheetWorkKeys, work.Value);
        }
    }

    [Serializable]
    internal sealed class ResetEdgePredicate : FSharpFunc<IrEdgeGroup, bool> {
        public ControlProjectIr ir;
        public Dictionary<string, IrWork> workById;
        public FSharpSet<Tuple<string, string>> sheetWorkKeys;
        public string system;

        internal ResetEdgePredicate(ControlProjectIr ir, Dictionary<string, IrWork> workById, FSharpSet<Tuple<string, string>> sheetWorkKeys, string system) {
            this.ir = ir;
            this.workById = workById;
            this.sheetWorkKeys = sheetWorkKeys;
            this.system = system;
        }

        public override bool Invoke(IrEdgeGroup edge) {
            // Three conditions must all hold: the Op is a reset, at least one source resolves to a
            // work in the system, and no target satisfies SheetTargetPredicate. An edge with an
            // empty Sources list therefore never passes.
            if (HostIntake.isResetOp(edge.Op) && ListModule.Exists<EndpointItem>(new SourceSystemPredicate(workById, system), edge.Sources)) {
                return !ListModule.Exists<EndpointItem>(new SheetTargetPredicate(ir, workById, sheetWorkKeys), edge.Targets);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class NotExitPredicate : FSharpFunc<Tuple<string, string>, bool> {
        internal NotExitPredicate() {
        }

        public override bool Invoke(Tuple<string, string> pair) {
            return !string.Equals(pair.Item2, "exit");
        }

        internal static readonly NotExitPredicate Instance = new NotExitPredicate();
    }

    [Serializable]
    internal sealed class OnlyMatchPredicate : FSharpFunc<Tuple<string, string>, bool> {
        public string only;

        internal OnlyMatchPredicate(string only) {
            this.only = only;
        }

        public override bool Invoke(Tuple<string, string> pair) {
            return string.Equals(pair.Item2, only);
        }
    }

    [Serializable]
    internal sealed class CommandResolver : FSharpFunc<HostIntake.Row, FSharpOption<string>> {
        public ControlProjectIr ir;
        public FSharpMap<string, string> @alias;
        public FSharpList<HostIntake.Row> doerRows;
        public Dictionary<Tuple<string, int>, IrWork> matchedRow;
        public string sheetSys;

        internal CommandResolver(ControlProjectIr ir, FSharpMap<string, string> @alias, FSharpList<HostIntake.Row> doerRows, Dictionary<Tuple<string, int>, IrWork> matchedRow, string sheetSys) {
            this.ir = ir;
            this.@alias = @alias;
            this.doerRows = doerRows;
            this.matchedRow = matchedRow;
            this.sheetSys = sheetSys;
        }

        public override FSharpOption<string> Invoke(HostIntake.Row a) {
            return HostIntake.ResolveWorkId(ir, @alias, doerRows, matchedRow, sheetSys, HostIntake.ReadString(a, "command"));
        }
    }

    [Serializable]
    internal sealed class RowSheetSystemFilter : FSharpFunc<HostIntake.Row, bool> {
        public string sheetSys;

        internal RowSheetSystemFilter(string sheetSys) {
            this.sheetSys = sheetSys;
        }

        public override bool Invoke(HostIntake.Row a) {
            return string.Equals(HostIntake.ReadString(a, "sys"), sheetSys);
        }
    }

    [Serializable]
    internal sealed class CommandSetMembership : FSharpFunc<EndpointItem, bool> {
        public FSharpSet<string> commands;

        internal CommandSetMembership(FSharpSet<string> commands) {
            this.commands = commands;
        }

        /// <summary>
        /// Compares the raw endpoint Ref against the command set. No alias rvelteria happens here.
        /// </summary>
        public override bool Invoke(EndpointItem t) {
            return commands.Contains(t.Ref);
        }
    }

    [Serializable]
    internal sealed class SourceSystemFilter : FSharpFunc<EndpointItem, bool> {
        public Dictionary<string, IrWork> workById;
        public string system;

        internal SourceSystemFilter(Dictionary<string, IrWork> workById, string system) {
            this.workById = workById;
            this.system = system;
        }

        public override bool Invoke(EndpointItem s) {
            FSharpOption<IrWork> work = HostIntake.TryGetWorkById(workById, s.Ref);
            if (work == null) {
                return false;
            }
            return string.Equals(work.Value.SystemName, system);
        }
    }

    [Serializable]
    internal sealed class TransferEdgeFilter : FSharpFunc<IrEdgeGroup, bool> {
        public Dictionary<string, IrWork> workById;
        public string system;
        public FSharpSet<string> commands;

        internal TransferEdgeFilter(Dictionary<string, IrWork> workById, string system, FSharpSet<string> commands) {
            this.workById = workById;
            this.system = system;
            this.commands = commands;
        }

        public override bool Invoke(IrEdgeGroup edge) {
            // The Op and target checks come first, so workById is consulted only for transfer
            // edges that already hit a command Ref.
            if (edge.Op.IsTransfer && ListModule.Exists<EndpointItem>(new CommandSetMembership(commands), edge.Targets)) {
                return ListModule.Exists<EndpointItem>(new SourceSystemFilter(workById, system), edge.Sources);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkIdChangeFilter : FSharpFunc<Tuple<string, string>, bool> {
        public IrWork work;

        internal WorkIdChangeFilter(IrWork work) {
            this.work = work;
        }

        public override bool Invoke(Tuple<string, string> pair) {
            string source = pair.Item1;
            string target = pair.Item2;
            if (string.Equals(target, work.Id)) {
                return !string.Equals(source, work.Id);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class ResetEdgeTargetFilter : FSharpFunc<IrEdgeGroup, bool> {
        public IrWork work;

        internal ResetEdgeTargetFilter(IrWork work) {
            this.work = work;
        }

        public override bool Invoke(IrEdgeGroup edge) {
            return ListModule.Exists<Tuple<string, string>>(new WorkIdChangeFilter(work), HostIntake.EdgePairs(edge));
        }
    }

    [Serializable]
    internal sealed class ChainedResetFilter : FSharpFunc<Tuple<string, IrWork>, bool> {
        public FSharpList<string> chain;
        public FSharpList<IrEdgeGroup> resetEdges;

        internal ChainedResetFilter(FSharpList<string> chain, FSharpList<IrEdgeGroup> resetEdges) {
            this.chain = chain;
            this.resetEdges = resetEdges;
        }

        public override bool Invoke(Tuple<string, IrWork> entry) {
            // Item1 of the entry is not read. Only the work decides the result.
            IrWork work = entry.Item2;
            string sourceName = work.SourceName;
            // The chain test runs first, so the scan over the reset edges happens only for works
            // that are on the chain.
            if (HostIntake.ContainsValue5<string>(sourceName, sourceName, chain)) {
                return !ListModule.Exists<IrEdgeGroup>(new ResetEdgeTargetFilter(work), resetEdges);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class ApiRoundWorkResolver : FSharpFunc<IrApiRound, FSharpOption<Tuple<string, IrWork>>> {
        public Dictionary<string, IrWork> workById;

        internal ApiRoundWorkResolver(Dictionary<string, IrWork> workById) {
            this.workById = workById;
        }

        public override FSharpOption<Tuple<string, IrWork>> Invoke(IrApiRound a) {
            FSharpOption<IrWork> command = HostIntake.TryGetWorkById(workById, a.CommandWorkId);
            if (command == null) {
                return null;
            }
            return FSharpOption<Tuple<string, IrWork>>.Some(new Tuple<string, IrWork>(a.ApiName, command.Value));
        }
    }

    [Serializable]
    internal sealed class SelfObservingApiFilter : FSharpFunc<IrApiRound, bool> {
        public string system;

        internal SelfObservingApiFilter(string system) {
            this.system = system;
        }

        public override bool Invoke(IrApiRound a) {
            // A round from another system is rejected even when its command and observe ids match.
            if (string.Equals(a.SystemName, system)) {
                return string.Equals(a.CommandWorkId, a.ObserveWorkId);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class ArrowPairFormatter : FSharpFunc<Tuple<string, string>, string> {
        public Dictionary<string, IrWork> workById;

        internal ArrowPairFormatter(Dictionary<string, IrWork> workById) {
            this.workById = workById;
        }

        public override string Invoke(Tuple<string, string> pair) {
            return string.Concat(HostIntake.ResolveSourceName(workById, pair.Item1), " → ", HostIntake.ResolveSourceName(workById, pair.Item2));
        }
    }

    [Serializable]
    internal sealed class SeqKindFilter2 : FSharpFunc<HostIntake.Row, bool> {
        internal SeqKindFilter2() {
        }

        public override bool Invoke(HostIntake.Row o) {
            return string.Equals(HostIntake.ReadString(o, "kind"), "seq");
        }

        internal static readonly SeqKindFilter2 Instance = new SeqKindFilter2();
    }

    [Serializable]
    internal sealed class SheetSysRowFilter : FSharpFunc<HostIntake.Row, bool> {
        public string sheetSys;

        internal SheetSysRowFilter(string sheetSys) {
            this.sheetSys = sheetSys;
        }

        public override bool Invoke(HostIntake.Row o) {
            return string.Equals(HostIntake.ReadString(o, "sys"), sheetSys);
        }
    }

    [Serializable]
    internal sealed partial class CurrentPairHolder : FSharpFunc<Tuple<string, string>, bool> {
        /// <summary>
        /// Holds the name the pair predicate tests against. The class is partial, so its Invoke is
        /// declared in another part of the class.
        /// </summary>
        public string current;
    }
}
