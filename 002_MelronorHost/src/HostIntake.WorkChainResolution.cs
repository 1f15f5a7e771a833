/*
 * Helpers for the host intake step. They resolve sheet names to IR works and their ids or source
 * names, and build a quick fix from the token spans of relation statements. They also follow
 * chains of id pairs, render paths and condition slots, report init mismatches and answer
 * reachability questions over the work graph. The graph helpers keep their state in dictionaries
 * the caller passes in. VisitSuccessors marks nodes in walkState, and GetReachableSet fills the
 * reachable cache that IsReachable reads. Callers should reuse these dictionaries across calls so
 * that finished nodes and cached sets carry over.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using HostIntake = Melronor.Host.HostIntake;
using IntakeRules = Melronor.Host.HostIntake.IntakeRules;
using Finding = Melronor.Host.HostIntake.Finding;
using LineFact = Melronor.Host.HostIntake.LineFact;
using Row = Melronor.Host.HostIntake.Row;
using Sheet = Melronor.Host.HostIntake.Sheet;
using FactStatus = Melronor.Host.HostIntake.FactStatus;
using QuickFix = Melronor.Host.HostIntake.QuickFix;
using IrWork = Melronor.Ir.IrWork;
using IrInterlockSpec = Melronor.Ir.IrInterlockSpec;
using SourceToken = Melronor.Core.CoreEngine.SourceToken;
using AuthoringWork = Melronor.Core.AuthoringWork;
using IrScopedObserve = Melronor.Ir.IrScopedObserve;
using IrCallSpec = Melronor.Ir.IrCallSpec;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// StatementSpanFinder is a chooser over relationOps, so ops it yields nothing for are dropped.
    /// Distinct removes repeated pairs while keeping first-occurrence order. BuildQuickFix reads
    /// the resulting pairs as token indices.
    /// </summary>
    internal static FSharpList<Tuple<int, int>> CollectRelationSpans(SourceToken[] tokens, FSharpList<Tuple<string, int, int, int>> systemSpans,
        FSharpList<Tuple<string, FSharpSet<string>, FSharpSet<string>, int>> relationOps, string system) =>
        ListModule.Distinct<Tuple<int, int>>(
            ListModule.Choose<Tuple<string, FSharpSet<string>, FSharpSet<string>, int>, Tuple<int, int>>(new Host.HostIntake.StatementSpanFinder(tokens, systemSpans, system), relationOps));

    /// <summary>
    /// Returns None when there is no rendered text, no statement span, a span that fails the
    /// same-line check, or no text between the tokens. Otherwise the fix targets the source line of
    /// the first covering token.
    /// </summary>
    internal static FSharpOption<QuickFix> BuildQuickFix(IntakeRules r, string[] lines, SourceToken[] tokens, FSharpList<Tuple<string, int, int, int>> systemSpans,
        FSharpList<Tuple<string, FSharpSet<string>, FSharpSet<string>, int>> relationOps, string system, FSharpOption<string> rendered)
    {
        // An empty list here means there is nothing to replace, so the fix is skipped even when
        // rendered text exists.
        var stmts = CollectRelationSpans(tokens, systemSpans, relationOps, system);
        if (rendered != null && !ListModule.IsEmpty(stmts))
        {
            var original = rendered.Value;
            // The covering range runs from the least projected start to the greatest projected
            // end. For example, spans (3,5) and (8,10) give tokens 3..10.
            var starts = ListModule.Map<Tuple<int, int>, int>(Host.HostIntake.FirstItemSelector2.Instance, stmts);
            var spanStart = ListModule.Min(starts);
            var ends = ListModule.Map<Tuple<int, int>, int>(Host.HostIntake.SecondItemSelector.Instance, stmts);
            var spanEnd = ListModule.Max(ends);
            // Every statement is checked against spanStart, so one span that fails the check
            // cancels the whole fix.
            if (ListModule.ForAll<Tuple<int, int>>(new Host.HostIntake.SameLineSpanCheck(tokens, spanStart), stmts))
            {
                var exprText = GetTextBetweenTokens(lines, tokens, spanStart, spanEnd);
                // An unavailable text between the tokens ends with None rather than a fix built on
                // partial text.
                if (exprText == null)
                    return null;
                return MakeQuickFix(r, lines, tokens[spanStart].Line, exprText.Value, original);
            }
        }
        return null;
    }

    /// <summary>
    /// Linear scan using ordinal string equality. The generic second argument is never read. The
    /// other Contains helpers in this class have the same body.
    /// </summary>
    internal static bool ContainsItem3<T>(string item, T unused, FSharpList<string> items)
    {
        while (!ListModule.IsEmpty(items))
        {
            if (string.Equals(item, items.HeadOrDefault))
                return true;

            items = items.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Same scan as ContainsItem3: true on the first exact match, false for an empty list.
    /// </summary>
    internal static bool ContainsName4<T>(string name, T unused, FSharpList<string> items)
    {
        while (!ListModule.IsEmpty(items))
        {
            if (string.Equals(name, items.HeadOrDefault))
                return true;

            items = items.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Looks the work up under a key of the form sheet system, dot, name. For example, "S1" and
    /// "Pump" give "S1.Pump". Returns the work's Id, or None when FindWorkForKey finds nothing.
    /// </summary>
    internal static FSharpOption<string> ResolveWorkId(ControlProjectIr ir, FSharpMap<string, string> alias, FSharpList<Row> doerRows,
        Dictionary<Tuple<string, int>, IrWork> matchedRow, string sheetSys, string name)
    {
        var w = FindWorkForKey(ir, alias, doerRows, matchedRow, string.Concat(sheetSys, ".", name));
        if (w == null) return null;
        var item = w.Value;
        return FSharpOption<string>.Some(item.Id);
    }

    /// <summary>
    /// The result is (id of a, id of b) and exists only when both names resolve. One miss gives
    /// None.
    /// </summary>
    internal static FSharpOption<Tuple<string, string>> ResolveWorkIdPair(ControlProjectIr ir, FSharpMap<string, string> alias, FSharpList<Row> doerRows,
        Dictionary<Tuple<string, int>, IrWork> matchedRow, string sheetSys, string a, string b)
    {
        var fromId = ResolveWorkId(ir, alias, doerRows, matchedRow, sheetSys, a);
        var toId = ResolveWorkId(ir, alias, doerRows, matchedRow, sheetSys, b);
        if (fromId != null && toId != null)
        {
            var item = toId.Value;
            var item2 = fromId.Value;
            return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(item2, item));
        }
        return null;
    }

    /// <summary>
    /// Same ordinal linear scan as the other Contains helpers. The second argument is ignored.
    /// </summary>
    internal static bool ContainsTarget<T>(string target, T unused, FSharpList<string> items)
    {
        while (!ListModule.IsEmpty(items))
        {
            if (string.Equals(target, items.HeadOrDefault))
                return true;

            items = items.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Falls back to the id itself when the work is unknown, so the caller always gets some text to
    /// show.
    /// </summary>
    internal static string ResolveSourceName(Dictionary<string, IrWork> workById, string id)
    {
        var work = TryGetWorkById(workById, id);
        FSharpOption<string> sourceName;
        if (work != null)
        {
            var item = work.Value;
            sourceName = FSharpOption<string>.Some(item.SourceName);
        }
        else
            sourceName = null;
        return sourceName != null ? sourceName.Value : id;
    }

    /// <summary>
    /// Same ordinal linear scan as the other Contains helpers.
    /// </summary>
    internal static bool ContainsValue5<T>(string value, T unused, FSharpList<string> items)
    {
        while (!ListModule.IsEmpty(items))
        {
            if (string.Equals(value, items.HeadOrDefault))
                return true;

            items = items.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// An F# set lists its elements in sorted order, so the text is stable for equal sets. Each
    /// pair is rendered by ArrowPairFormatter and the results are joined with ", ".
    /// </summary>
    internal static string DescribePairs(Dictionary<string, IrWork> workById, FSharpSet<Tuple<string, string>> pairs)
    {
        var shown = ListModule.Map<Tuple<string, string>, string>(new Host.HostIntake.ArrowPairFormatter(workById), SetModule.ToList(pairs));
        return string.Join(", ", shown);
    }

    /// <summary>
    /// Used by FindUniqueChain to detect a repeat. Same ordinal scan as the other Contains helpers.
    /// </summary>
    internal static bool ContainsNext2<T>(string next, T unused, FSharpList<string> items)
    {
        while (!ListModule.IsEmpty(items))
        {
            if (string.Equals(next, items.HeadOrDefault))
                return true;

            items = items.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Walks forward from current while exactly one pair matches it, appending each next id to acc.
    /// For example, pairs (A,B),(B,C) from A with acc [A] give [A;B;C]. Two or more matches at any
    /// step give None. So does reaching an id already in acc, which stops cycles. Appending copies
    /// acc on each step.
    /// </summary>
    internal static FSharpOption<FSharpList<string>> FindUniqueChain(FSharpList<Tuple<string, string>> pairs, string current,
        FSharpList<string> acc)
    {
        while (true)
        {
            var outs = ListModule.Filter<Tuple<string, string>>(new Host.HostIntake.CurrentPairHolder(current), pairs);
            var tail = outs.TailOrNull;
            // TailOrNull is null only for an empty list, so no outgoing pair ends the chain
            // successfully.
            if (tail == null) break;
            // A non-null second tail means at least two candidates, so the chain is not unique.
            if (tail.TailOrNull != null) return null;
            var next = outs.HeadOrDefault.Item2;
            // Only ids already in acc count as repeats, so the caller must seed acc with the start
            // id for a loop back to it to be caught.
            if (ContainsNext2(next, next, acc)) return null;
            acc = Operators.op_Append(acc, FSharpList<string>.Cons(next, FSharpList<string>.Empty));
            current = next;
        }
        return FSharpOption<FSharpList<string>>.Some(acc);
    }

    /// <summary>
    /// Needs 1 &lt;= n &lt;= path length, or path[n-1] throws. Example: [A;B;C], n=3 and "-&gt;"
    /// give "A =&gt; B -&gt; C;". With n=1 the prefix is empty and the result starts with a space.
    /// </summary>
    internal static string FormatPath(FSharpList<string> path, int n, string lastArrow)
    {
        // Only the first n-1 elements get the " => " separator. The last one is joined with
        // lastArrow below.
        var prefix = string.Join(" => ", ListModule.Take(n - 1, path));
        var format = new Microsoft.FSharp.Core.PrintfFormat<
            FSharpFunc<string, FSharpFunc<string, string>>,
            Microsoft.FSharp.Core.Unit,
            string,
            string,
            Tuple<string, string>>(" %s %s;");
        var formatter = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(format);
        // The curried formatter takes the arrow first and then the last element.
        return prefix + formatter.Invoke(lastArrow).Invoke(path[n - 1]);
    }

    /// <summary>
    /// The when, while and skip slots all carry index 0. Interlocks are numbered by their position
    /// in the list.
    /// </summary>
    internal static FSharpList<Tuple<string, string, int>> CollectWorkConditions(IrWork w)
    {
        var collector = new ListCollector<Tuple<string, FSharpOption<string>, int>>();
        collector.Add(new Tuple<string, FSharpOption<string>, int>("when", w.WhenExpr, 0));
        collector.Add(new Tuple<string, FSharpOption<string>, int>("while", w.WhileExpr, 0));
        collector.Add(new Tuple<string, FSharpOption<string>, int>("skip", w.SkipWhenExpr, 0));
        // AddManyAndClose appends the indexed interlock tuples after the three fixed slots and
        // yields the finished list.
        var xs = collector.AddManyAndClose(
            ListModule.MapIndexed<IrInterlockSpec, Tuple<string, FSharpOption<string>, int>>(
                Host.HostIntake.InterlockSpecTupleFactory.Instance, w.Interlocks));
        // The chooser turns the optional expression into a plain string and drops any entry it
        // yields nothing for.
        return ListModule.Choose<Tuple<string, FSharpOption<string>, int>, Tuple<string, string, int>>(
            Host.HostIntake.OptionalSlotTupleMapper.Instance, xs);
    }

    /// <summary>
    /// Prefers the line of the token found for this slot and index. Otherwise it falls back to the
    /// authoring line of the whole work.
    /// </summary>
    internal static int FindSourceLine(SourceToken[] tokens, AuthoringWork[] authWorks, Dictionary<Tuple<int, int>, int> startAt,
        Dictionary<Tuple<int, int>, int> endAt, IrWork w, string slot, int index)
    {
        var tokIx = FindSlotTokenIndex(tokens, authWorks, startAt, endAt, w, slot, index);
        if (tokIx != null)
        {
            var item = tokIx.Value;
            return tokens[item].Line;
        }
        return FindAuthoringLine(authWorks, w);
    }

    /// <summary>
    /// An explicit address wins. Otherwise the first `at "..."` in the source expression is used,
    /// and its quoted text may be empty.
    /// </summary>
    internal static FSharpOption<string> ExtractObserveAddress(IrScopedObserve o)
    {
        var address = o.Declaration.AddressOpt;
        if (address != null)
            return FSharpOption<string>.Some(address.Value);
        // No address and no source expression gives None.
        var source = o.Declaration.SourceExprOpt;
        if (source == null) return null;
        var decl = source.Value;
        // \bat keeps words that merely end in "at" from matching. The capture group takes
        // everything up to the next double quote, so `read at "X1"` yields X1.
        var at = System.Text.RegularExpressions.Regex.Match(decl, "\\bat\\s+\"([^\"]*)\"",
            System.Text.RegularExpressions.RegexOptions.CultureInvariant);
        if (!at.Success) return null;
        return FSharpOption<string>.Some(at.Groups[1].Value);
    }

    /// <summary>
    /// Emits at most one result per row. It is either an A502 finding for a conflicting init, or a
    /// fact that the init was seen. With no actual value it emits nothing.
    /// </summary>
    internal static void ReportInitMismatch(IntakeRules r, Sheet sheet, FSharpFunc<string, string> e, List<Finding> found,
        FSharpFunc<int, FSharpFunc<FSharpList<int>, FSharpFunc<FactStatus, FSharpFunc<string, FSharpFunc<string, Microsoft.FSharp.Core.Unit>>>>> fact,
        Row row, string key, string path, FactStatus initStatus, FSharpOption<string> actual, int line)
    {
        var initExpr = optString(row.jsonObj, "init");
        // The mismatch check needs both an init from the observation row and an actual value from
        // the source.
        if (initExpr != null && actual != null)
        {
            var initText = initExpr.Value;
            var actualText = actual.Value;
            // A row marked "assumed", or a separate "<key>.init" row, exempts the value from this
            // check. Equal literals are not a mismatch.
            if (!string.Equals(row.stValue, "assumed")
                && FindRow(sheet, string.Concat(key, ".init")) == null
                && !equalLiteral(initText, actualText))
            {
                AddFinding(r, found, "A502", path + "/init", line,
                    PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new Microsoft.FSharp.Core.PrintfFormat<
                        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
                        Microsoft.FSharp.Core.Unit,
                        string,
                        string,
                        Tuple<string, string, string>>("%s 초기값이 원문 %s 인데 관찰표는 %s")
                        ).Invoke(e.Invoke(key)).Invoke(e.Invoke(literalText(actualText))).Invoke(e.Invoke(initText)),
                    "초기값은 관찰표 init 그대로 쓴다", null);
                return;
            }
        }
        // Reached when there was no conflict or the check did not apply. The fact uses an empty
        // list as its second argument.
        if (actual != null)
        {
            fact.Invoke(line).Invoke(FSharpList<int>.Empty).Invoke(initStatus)
                .Invoke(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<
                    FSharpFunc<string, string>,
                    Microsoft.FSharp.Core.Unit,
                    string,
                    string,
                    string>("%s 초기값")).Invoke(key))
                .Invoke(path + "/init");
        }
    }

    /// <summary>
    /// Returns the last dot-separated part, trimmed. For example, "a.b. c " gives "c". Text without
    /// a dot comes back whole and trimmed. None stays None.
    /// </summary>
    internal static FSharpOption<string> LastDottedSegment(FSharpOption<string> text)
    {
        if (text == null) return null;
        var value = text.Value;
        var array = value.Split('.', StringSplitOptions.None);
        if (array == null)
            throw new ArgumentNullException("array");
        if (array.Length == 0)
            throw new ArgumentException(Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
        // The last element is taken after Split, so a trailing dot gives an empty string.
        return FSharpOption<string>.Some(array[array.Length - 1].Trim());
    }

    /// <summary>
    /// Builds the key from the row's "sys" field instead of a sheet system. Falls back to the given
    /// name when no work matches.
    /// </summary>
    internal static string ResolveRowSourceName(ControlProjectIr ir, FSharpMap<string, string> alias, FSharpList<Row> doerRows,
        Dictionary<Tuple<string, int>, IrWork> matchedRow, Row row, string name)
    {
        var w = FindWorkForKey(ir, alias, doerRows, matchedRow, string.Concat(ReadString(row, "sys"), ".", name));
        FSharpOption<string> sourceName;
        if (w != null)
        {
            var item = w.Value;
            sourceName = FSharpOption<string>.Some(item.SourceName);
        }
        else
            sourceName = null;
        return sourceName != null ? sourceName.Value : name;
    }

    /// <summary>
    /// A fact counts as marked when its own location is suppressed or when any of its alternates
    /// satisfies the marked predicate.
    /// </summary>
    internal static bool IsMarkedLine(IntakeRules r, string[] lines, string[] code, FSharpOption<string>[] comment, FSharpFunc<int, bool> marked,
        FSharpList<Tuple<int, int>> blocks, LineFact f)
    {
        if (IsLineSuppressed(r, lines, code, comment, blocks, f.Location)) return true;
        return ListModule.Exists(marked, f.Alternates);
    }

    /// <summary>
    /// Returns the first value the selector picks, or an empty string when none qualifies.
    /// </summary>
    internal static string FirstLineText(FSharpList<LineFact> items)
    {
        var r = ListModule.TryPick<LineFact, string>(Host.HostIntake.NonEmptyFactCommentSelector.Instance, items);
        return r != null ? r.Value : "";
    }

    /// <summary>
    /// Distinct keeps first-occurrence order, so repeats collapse without reordering.
    /// </summary>
    internal static string JoinDistinctLines(FSharpList<LineFact> items)
    {
        var shown = ListModule.Distinct(ListModule.Map<LineFact, string>(Host.HostIntake.FactValueSelector.Instance, items));
        return string.Join(", ", shown);
    }

    /// <summary>
    /// Depth-first walk. walkState true means the node is on the current path, false means it is
    /// finished. Edges into new or finished nodes go into kept. Edges back into the current path
    /// close a cycle and are left out. For example, with A-&gt;B and B-&gt;A from A, kept gets
    /// (A,B) only.
    /// </summary>
    internal static void VisitSuccessors(FSharpMap<string, FSharpList<string>> successors, HashSet<Tuple<string, string>> kept,
        Dictionary<string, bool> walkState, string id)
    {
        // The node is marked as on the path before its successors are visited so that cycles back
        // to it can be recognised.
        walkState[id] = true;
        var found = MapModule.TryFind<string, FSharpList<string>>(id, successors);
        var ns = found != null ? found.Value : FSharpList<string>.Empty;
        var t = ns.TailOrNull;
        while (t != null)
        {
            var nid = ns.HeadOrDefault;
            // A node already present in walkState is either on the path or finished. Only a
            // finished node's edge is kept.
            if (walkState.TryGetValue(nid, out var onPath))
            {
                if (!onPath)
                    kept.Add(new Tuple<string, string>(id, nid));
            }
            else
            {
                // The edge to an unseen node is kept and then explored. Recursion depth grows with
                // the length of the path.
                kept.Add(new Tuple<string, string>(id, nid));
                VisitSuccessors(successors, kept, walkState, nid);
            }
            ns = t;
            t = ns.TailOrNull;
        }
        // Marking the node finished lets later edges into it, from other branches or roots, be
        // kept.
        walkState[id] = false;
    }

    /// <summary>
    /// Breadth-first set of ids reachable from id through one or more edges. Id itself appears only
    /// if a cycle leads back to it. Results are cached per id in reachable.
    /// </summary>
    internal static HashSet<string> GetReachableSet(FSharpMap<string, FSharpList<string>> forward, Dictionary<string, HashSet<string>> reachable, string id)
    {
        // A cached set is returned as the same object, so callers share it.
        if (reachable.TryGetValue(id, out var cached)) return cached;
        var visited = new HashSet<string>();
        var start = MapModule.TryFind<string, FSharpList<string>>(id, forward);
        // The search is seeded with direct successors, not with id, which is why id is not counted
        // as its own successor.
        var queue = new Queue<string>(start != null ? start.Value : FSharpList<string>.Empty);
        while (queue.Count > 0)
        {
            var cur = queue.Dequeue();
            if (!visited.Add(cur)) continue;
            var found = MapModule.TryFind<string, FSharpList<string>>(cur, forward);
            var ns = found != null ? found.Value : FSharpList<string>.Empty;
            var t = ns.TailOrNull;
            while (t != null)
            {
                queue.Enqueue(ns.HeadOrDefault);
                ns = t;
                t = ns.TailOrNull;
            }
        }
        // Stored before returning so that later IsReachable calls for the same source skip the
        // search.
        reachable[id] = visited;
        return visited;
    }

    /// <summary>
    /// Adds the transitive predecessor call indices of call i to seen. The start index is added
    /// only if a cycle reaches it. A call with no matching binding adds nothing.
    /// </summary>
    internal static void CollectPredecessors(IrWork w, HashSet<int> seen, int i)
    {
        var binding = ListModule.TryFind<IrCallSpec>(new Host.HostIntake.CallIndexMatcher(i), w.CallBindings);
        if (binding != null)
        {
            var spec = binding.Value;
            var ps = spec.PredecessorCallIndices;
            var t = ps.TailOrNull;
            while (t != null)
            {
                var p = ps.HeadOrDefault;
                // seen.Add returning false stops repeated or cyclic indices from being expanded
                // again.
                if (seen.Add(p)) CollectPredecessors(w, seen, p);
                ps = t;
                t = ps.TailOrNull;
            }
        }
    }

    /// <summary>
    /// Each call starts from a fresh set, so results are not cached, unlike GetReachableSet.
    /// </summary>
    internal static HashSet<int> CollectPredecessorSet(IrWork w, int index)
    {
        var seen = new HashSet<int>();
        CollectPredecessors(w, seen, index);
        return seen;
    }

    /// <summary>
    /// Within one work, a comes before b when call ai is a transitive predecessor of call bi.
    /// Across works, only work-level reachability counts and the call indices are ignored.
    /// </summary>
    internal static bool IsReachable(Dictionary<string, IrWork> workById, FSharpMap<string, FSharpList<string>> forward,
        Dictionary<string, HashSet<string>> reachable, string aw, int ai, string bw, int bi)
    {
        // A negative call index means false. aw must be a key of workById, or the indexer throws.
        if (string.Equals(aw, bw))
            return ai >= 0 && bi >= 0 && CollectPredecessorSet(workById[aw], bi).Contains(ai);
        // The answer reuses or fills the shared cache for aw.
        var r = GetReachableSet(forward, reachable, aw);
        return r.Contains(bw);
    }
}
