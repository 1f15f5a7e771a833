using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using static Melronor.Core.CoreEngine;
using Expr = Melronor.Core.GuardExpressions.Expr;
using Reference = Melronor.Core.GuardExpressions.Reference;

namespace Melronor.Host;

/// <summary>
/// The lookups the source audit, the branch planning and the semantic pass share: works by sheet
/// key, source lines and markers, token spans, edges and the small row predicates.
/// </summary>
public static partial class HostIntake
{
    internal static bool ListHasValue<T>(string value, T unused, FSharpList<string> items) => ListModule.Contains(value, items);
    internal static bool ListHasItem<T>(string value, T unused, FSharpList<string> items) => ListModule.Contains(value, items);
    internal static bool ContainsToken<T>(string value, T unused, FSharpList<string> items) => ListModule.Contains(value, items);
    internal static bool ContainsValue4<T>(string value, T unused, FSharpList<string> items) => ListModule.Contains(value, items);
    internal static bool ContainsName3<T>(string value, T unused, FSharpList<string> items) => ListModule.Contains(value, items);

    internal static bool ContainsPair<T>(string fromId, string toId, T unused, FSharpList<Tuple<string, string>> pairs) =>
        ListModule.Exists(FSharpFunc<Tuple<string, string>, bool>.FromConverter(p => string.Equals(p.Item1, fromId) && string.Equals(p.Item2, toId)), pairs);

    /// <summary>A system name through the sheet's alias map; names without alias stand for themselves.</summary>
    internal static string ResolveAlias(FSharpMap<string, string> alias, string name)
    {
        FSharpOption<string> found = MapModule.TryFind(name, alias);
        return found == null ? name : found.Value;
    }

    /// <summary>The source version header "ds2 v1;".</summary>
    internal static bool isV1Source(string source) => global::Serialization.IntakeConstants.HeaderPattern.IsMatch(source);

    /// <summary>Number of rows over all sheet tables (the sheetRows cap counts these).</summary>
    internal static int rowCount(JsonObject sheet)
    {
        int n = 0;
        foreach (KeyValuePair<string, JsonNode> kv in sheet)
            if (kv.Value is JsonArray a) n += a.Count;
        return n;
    }

    /// <summary>Writes the intake answer (intake object and its nextCalls) into the tool result.</summary>
    internal static void WriteIntakeAnswer(string profile, JsonObject result, JsonObject payload, FSharpOption<Tuple<JsonObject, JsonArray>> answer, Unit unitVar)
    {
        if (answer == null) return;
        omitQuickCard(payload, profile, result);
        result["nextCalls"] = answer.Value.Item2;
        result["intake"] = answer.Value.Item1;
    }

    /// <summary>The request snapshot with the entries set (keys compared in plain form), entries last.</summary>
    internal static JsonObject withEntries(FSharpOption<JsonObject> request, FSharpList<Tuple<string, JsonNode>> entries)
    {
        var obj = new JsonObject();
        if (request != null)
            foreach (KeyValuePair<string, JsonNode> kv in request.Value)
                if (!ListModule.Exists(new PlainKeyPairMatcher(kv), entries)) obj[kv.Key] = CloneNode(kv.Value);
        foreach (Tuple<string, JsonNode> e in entries) obj[e.Item1] = CloneNode(e.Item2);
        return obj;
    }

    /// <summary>
    /// Where the request stands among the sheet's branches: the first branch is every branch
    /// signal at its first value; each further branch changes one signal to one of its other values.
    /// </summary>
    internal static BranchPosition branchPosition(Sheet sheet, FSharpOption<JsonObject> request)
    {
        FSharpList<Tuple<string, FSharpList<JsonNode>>> signals = branchSignals(sheet);
        if (signals.IsEmpty) return BranchPosition.NoBranches;
        FSharpList<string> keys = ListModule.Map(KeySelector.Instance, signals);
        FSharpList<Tuple<string, JsonNode>> first = ListModule.Map(FirstValueSelector.Instance, signals);
        var branches = new List<FSharpList<Tuple<string, JsonNode>>> { first };
        foreach (Tuple<string, FSharpList<JsonNode>> s in signals)
            foreach (JsonNode v in ListModule.Tail(s.Item2))
                branches.Add(ListModule.Map(new KeyValueReplacer(s.Item1, v), first));
        FSharpList<Tuple<string, JsonNode>> given = ListModule.Choose(new RequestValueLookup(request), keys);
        int at = branches.FindIndex(b => new BranchMatcher(keys, given).Invoke(b));
        if (at < 0) return BranchPosition.Outside;
        FSharpList<FSharpList<Tuple<string, JsonNode>>> pending = SeqModule.ToList(branches.Skip(at + 1));
        return BranchPosition.NewAt(at, pending.IsEmpty ? null : FSharpOption<FSharpList<Tuple<string, JsonNode>>>.Some(pending.Head), pending);
    }

    /// <summary>A branch signal row with two or more "values": its key and the values.</summary>
    internal sealed partial class RowPairSelector
    {
        public override FSharpOption<Tuple<string, FSharpList<JsonNode>>> Invoke(Row row)
        {
            if (row.jsonObj["values"] is not JsonArray values || values.Count < 2) return null;
            return FSharpOption<Tuple<string, FSharpList<JsonNode>>>.Some(
                Tuple.Create(RowKeyPairer.Instance.Invoke(row).Item1, SeqModule.ToList(values.Select(v => CloneNode(v)))));
        }
    }

    /// <summary>
    /// Inputs the guards of the works need that the sheet leaves open (assumed, listed as unknown
    /// or assumed by the run): each (key, value) a guard conjunct names, first value per key.
    /// </summary>
    internal static FSharpOption<FSharpList<Tuple<string, JsonNode>>> deriveInputs(Sheet sheet, ControlProjectIr ir, RunView run)
    {
        FSharpMap<string, Row> signalRows = MapModule.OfList(ListModule.Map(RowKeyPairer.Instance, facts(sheet, "signals")));
        var found = new List<Tuple<string, JsonNode>>();
        foreach (IrWork w in ir.Works)
            foreach (string text in holdingGuards(w))
            {
                FSharpOption<FSharpList<Conjunct>> conj = guardConjuncts(w.SystemName, text);
                if (conj == null) continue;
                foreach (Conjunct c in conj.Value)
                    if (c is Conjunct.Needs n && !found.Exists(f => string.Equals(f.Item1, n._key)))
                        found.Add(Tuple.Create(n._key, n._value));
            }
        FSharpList<Tuple<string, JsonNode>> inputs = ListModule.Filter(new SignalRowFilter(sheet, run, signalRows), SeqModule.ToList(found));
        return inputs.IsEmpty ? null : FSharpOption<FSharpList<Tuple<string, JsonNode>>>.Some(inputs);
    }

    /// <summary>
    /// One truncation step of the answer: drops the lowest finding (info, then warning, then error),
    /// replaces full kit cards by compact ones, keeps only the kinds' kit rules, or drops the last
    /// item of any other listed array; records what was dropped.
    /// </summary>
    internal sealed partial class DropCandidate
    {
        public override bool Invoke(string entry)
        {
            JsonNode node = intake;
            string[] parts = entry.Split('.');
            for (int i = 0; i < parts.Length - 1 && node != null; i++) node = node[parts[i]];
            if (node is not JsonObject parent) return false;
            string last = parts[parts.Length - 1];
            JsonNode target = parent[last];
            if (string.Equals(entry, "findings") && target is JsonArray findings)
            {
                FSharpOption<int> at = FindLastMatchIndex(findings, IsInfoSeverity.Instance)
                    ?? FindLastMatchIndex(findings, IsWarningSeverity.Instance)
                    ?? FindLastMatchIndex(findings, IsErrorSeverity.Instance);
                if (at == null) return false;
                findings.RemoveAt(at.Value);
                if (intake["findingsOmitted"] is JsonValue n) intake["findingsOmitted"] = n.GetValue<int>() + 1;
                recordOmitted(omitted, entry, 1);
                return true;
            }
            if (last == "cards" && target is JsonObject cards)
            {
                FSharpList<Tuple<string, string>> differing = ListModule.Filter(new ValueDiffersFromLookup(Rules),
                    SeqModule.ToList(SeqModule.Map(JsonPairToStringTuple.Instance, cards)));
                if (differing.IsEmpty) return false;
                foreach (Tuple<string, string> d in differing) cards[d.Item1] = LookupCompactCard(Rules, d.Item1).Value;
                recordOmitted(omitted, entry, differing.Length);
                return true;
            }
            if (last == "rules" && target is JsonArray rulesArr)
            {
                FSharpSet<string> keep = SetModule.OfList(kindRuleIds(Rules, kitKinds(intake)));
                var kept = rulesArr.Where(x => new RuleInKeepSet(keep).Invoke(x)).Select(x => x.DeepClone()).ToList();
                if (kept.Count == rulesArr.Count) return false;
                recordOmitted(omitted, entry, rulesArr.Count - kept.Count);
                parent[last] = new JsonArray(kept.ToArray());
                return true;
            }
            if (target is JsonArray arr && arr.Count > 0)
            {
                arr.RemoveAt(arr.Count - 1);
                recordOmitted(omitted, entry, 1);
                return true;
            }
            return false;
        }
    }

    /// <summary>A severity key "INTAKE-{code}_…" of the rules.</summary>
    [Serializable]
    internal sealed class KeyPrefixMatch : FSharpFunc<Tuple<string, string>, bool>
    {
        public string prefix;

        internal KeyPrefixMatch(string prefix) { this.prefix = prefix; }

        public override bool Invoke(Tuple<string, string> kv) => kv.Item1.StartsWith(prefix, StringComparison.Ordinal);
    }

    internal sealed partial class PartialPairApplier
    {
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    }

    internal sealed partial class CurriedStringFuncThreeArgs
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStringFuncThreeArgs(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) { Inner = inner; }
    }

    internal sealed partial class FirstIntArgClosure
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        internal FirstIntArgClosure(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner) { Inner = inner; }
    }

    /// <summary>Reports an unknown key (S104) with the nearest candidate, curried as the semantic pass calls it.</summary>
    [Serializable]
    internal sealed class ReportClosure : OptimizedClosures.FSharpFunc<string, string, string, IEnumerable<string>, Unit>
    {
        public IntakeRules r;
        public List<Finding> @out;
        public FSharpFunc<string, string> e;
        public FSharpRef<int> suggestions;

        internal ReportClosure(IntakeRules r, List<Finding> @out, FSharpFunc<string, string> e, FSharpRef<int> suggestions)
        {
            this.r = r;
            this.@out = @out;
            this.e = e;
            this.suggestions = suggestions;
        }

        public override Unit Invoke(string path, string what, string value, IEnumerable<string> candidates)
        {
            ReportUnknownKey(r, @out, e, suggestions, path, what, value, candidates);
            return null;
        }
    }

    /// <summary>One call of a work step: it must name an action or an api of the sheet.</summary>
    [Serializable]
    internal sealed class CallSiteChecker : OptimizedClosures.FSharpFunc<int, JsonNode, Unit>
    {
        public IntakeRules Rules;
        public List<Finding> @out;
        public FSharpFunc<string, string> Formatter;
        public FSharpSet<string> doerKeys;
        public FSharpSet<string> apiKeys;
        public FSharpRef<int> suggestions;
        public Row row;
        public int si;

        internal CallSiteChecker(IntakeRules rules, List<Finding> @out, FSharpFunc<string, string> formatter, FSharpSet<string> doerKeys,
            FSharpSet<string> apiKeys, FSharpRef<int> suggestions, Row row, int si)
        {
            Rules = rules;
            this.@out = @out;
            Formatter = formatter;
            this.doerKeys = doerKeys;
            this.apiKeys = apiKeys;
            this.suggestions = suggestions;
            this.row = row;
            this.si = si;
        }

        public override Unit Invoke(int i, JsonNode step)
        {
            FSharpOption<string> key = stringOf(step);
            if (key == null || doerKeys.Contains(key.Value) || apiKeys.Contains(key.Value)) return null;
            string path = rowPath(row) + "/calls/" + si.ToString(CultureInfo.InvariantCulture) + "/" + i.ToString(CultureInfo.InvariantCulture);
            ReportUnknownKey(Rules, @out, Formatter, suggestions, path, "동작", key.Value, doerKeys.Concat(apiKeys));
            return null;
        }
    }

    [Serializable]
    internal sealed class SourceSelector : FSharpFunc<Row, string>
    {
        public override string Invoke(Row row) => ReadString(row, "src");

        internal static readonly SourceSelector Default = new SourceSelector();
    }

    [Serializable]
    internal sealed class CallsMatcher : FSharpFunc<Row, bool>
    {
        public override bool Invoke(Row row) => !callsOf(row).IsEmpty;

        internal static readonly CallsMatcher Default = new CallsMatcher();
    }

    [Serializable]
    internal sealed class AddressMatcher : FSharpFunc<Row, bool>
    {
        public override bool Invoke(Row row) => optString(row.jsonObj, "addr") != null;

        internal static readonly AddressMatcher Default = new AddressMatcher();
    }

    /// <summary>An io row that gives an address for the owner's action.</summary>
    [Serializable]
    internal sealed class IoAddressPredicate : FSharpFunc<Row, bool>
    {
        public string owner;

        internal IoAddressPredicate(string owner) { this.owner = owner; }

        public override bool Invoke(Row io) => string.Equals(ReadString(io, "on"), owner) && optString(io.jsonObj, "addr") != null;
    }

    [Serializable]
    internal sealed class AttributePresentPredicate : FSharpFunc<Row, bool>
    {
        public string field;

        internal AttributePresentPredicate(string field) { this.field = field; }

        public override bool Invoke(Row row) => row.jsonObj[field] != null;
    }

    [Serializable]
    internal sealed class IdSuffixMatcher : FSharpFunc<IrWork, bool>
    {
        public string id;

        internal IdSuffixMatcher(string id) { this.id = id; }

        public override bool Invoke(IrWork w) => w.Id.EndsWith("." + id, StringComparison.Ordinal);
    }

    /// <summary>The sheet row (action or work) of an IR work: same system and name.</summary>
    [Serializable]
    internal sealed class RowForWork : FSharpFunc<Row, bool>
    {
        public FSharpRef<IrWork> work;

        internal RowForWork(FSharpRef<IrWork> work) { this.work = work; }

        public override bool Invoke(Row row) =>
            string.Equals(ReadString(row, "sys"), work.contents.SystemName) && string.Equals(ReadString(row, "name"), work.contents.SourceName);
    }

    /// <summary>
    /// A re-arm work: the target of a reset that starts it (=|>), a bare work with no calls and no
    /// duration of its own.
    /// </summary>
    internal static bool isRearmWork(ControlProjectIr ir, IrWork w)
    {
        if (!w.Calls.IsEmpty || w.DurationMs > 0) return false;
        foreach (IrEdgeGroup e in ir.Edges)
            if (e.IsReset && !e.IsExplicitReset && e.Targets.Any(t => string.Equals(t.Ref, w.Id))) return true;
        return false;
    }

    /// <summary>All (source, target) work id pairs of an edge group.</summary>
    internal static FSharpList<Tuple<string, string>> EdgePairs(IrEdgeGroup edge)
    {
        var pairs = new List<Tuple<string, string>>();
        foreach (EndpointItem s in edge.Sources)
            foreach (EndpointItem t in edge.Targets)
                pairs.Add(Tuple.Create(s.Ref, t.Ref));
        return SeqModule.ToList(pairs);
    }

    /// <summary>The innermost system span holding a token index.</summary>
    internal static FSharpOption<string> SystemNameAt(FSharpList<Tuple<string, int, int, int>> systemSpans, int index)
    {
        Tuple<string, int, int, int> best = null;
        foreach (Tuple<string, int, int, int> s in systemSpans)
            if (s.Item2 <= index && index <= s.Item3 && (best == null || s.Item3 - s.Item2 < best.Item3 - best.Item2)) best = s;
        return best == null ? null : FSharpOption<string>.Some(best.Item1);
    }

    /// <summary>
    /// A relation statement (operator, source names, target names, token) stands for an edge group:
    /// same operator, inside the system, sharing a source and a target name with the edge.
    /// </summary>
    internal static bool MatchesEdgeGroup(FSharpList<Tuple<string, int, int, int>> systemSpans, IrEdgeGroup edge, string system,
        FSharpSet<string> sources, FSharpSet<string> targets, Tuple<string, FSharpSet<string>, FSharpSet<string>, int> op)
    {
        if (!string.Equals(op.Item1, edge.Op.Symbol)) return false;
        FSharpOption<string> owner = SystemNameAt(systemSpans, op.Item4);
        if (owner == null || !string.Equals(owner.Value, system)) return false;
        return !SetModule.Intersect(op.Item2, sources).IsEmpty && !SetModule.Intersect(op.Item3, targets).IsEmpty;
    }

    internal static FSharpOption<string> FindSystemNameById(ControlProjectIr project, string id)
    {
        FSharpOption<IrWork> w = ListModule.TryFind(FSharpFunc<IrWork, bool>.FromConverter(x => string.Equals(x.Id, id)), project.Works);
        return w == null ? null : FSharpOption<string>.Some(w.Value.SystemName);
    }

    internal static bool IsNameToken(SourceToken t) => string.Equals(t.Kind, "IDENT");

    /// <summary>The expression with every reference passed through the mapper.</summary>
    internal static Expr mapRefs(FSharpFunc<Reference, Reference> refMapper, Expr expr)
    {
        FSharpFunc<Expr, Expr> child = new ExprRefMapper(refMapper);
        switch (expr)
        {
            case Expr.Ref r: return Expr.NewRef(refMapper.Invoke(r.Item));
            case Expr.Unary u: return Expr.NewUnary(u.Item1, u.Item2, mapRefs(refMapper, u.Item3));
            case Expr.Binary b: return Expr.NewBinary(b.Item1, b.Item2, mapRefs(refMapper, b.Item3), mapRefs(refMapper, b.Item4));
            case Expr.Edge e: return Expr.NewEdge(e.Item1, e.Item2, mapRefs(refMapper, e.Item3));
            case Expr.Range g: return Expr.NewRange(g.Item1, mapRefs(refMapper, g.Item2), mapRefs(refMapper, g.Item3), mapRefs(refMapper, g.Item4));
            case Expr.Set s: return Expr.NewSet(s.Item1, mapRefs(refMapper, s.Item2), ListModule.Map(child, s.Item3));
            default: return expr;
        }
    }

    /// <summary>
    /// The IR work a sheet key "system.name" stands for (system through the alias map); the doer
    /// row of that key is remembered in matchedRow.
    /// </summary>
    internal static FSharpOption<IrWork> FindWorkForKey(ControlProjectIr ir, FSharpMap<string, string> alias, FSharpList<Row> doerRows,
        Dictionary<Tuple<string, int>, IrWork> matchedRow, string key)
    {
        Tuple<string, string> sp = splitKey(key);
        FSharpOption<IrWork> w = ListModule.TryFind(new WorkAliasFilter(alias, sp.Item1, sp.Item2), ir.Works);
        if (w != null)
            foreach (Row row in doerRows)
                if (string.Equals(entityKey(row), key)) matchedRow[Tuple.Create(row.tableName, row.rowIndex)] = w.Value;
        return w;
    }

    internal static bool MatchesCallTarget(ControlProjectIr ir, FSharpMap<string, string> alias, FSharpList<Row> doerRows,
        Dictionary<Tuple<string, int>, IrWork> matchedRow, string call, IrCallSpec b)
    {
        FSharpOption<IrWork> w = FindWorkForKey(ir, alias, doerRows, matchedRow, call);
        return w != null && string.Equals(b.TargetWorkId, w.Value.Id);
    }

    /// <summary>The index-th token of a guard slot keyword inside the authored work's span.</summary>
    internal static FSharpOption<int> FindSlotTokenIndex(SourceToken[] tokens, AuthoringWork[] authWorks, Dictionary<Tuple<int, int>, int> startAt,
        Dictionary<Tuple<int, int>, int> endAt, IrWork w, string slot, int index)
    {
        AuthoringWork a = authWorks.FirstOrDefault(x => new AuthoringWorkFilter(w).Invoke(x));
        FSharpOption<Tuple<int, int>> span = a == null ? null : FindSpanOffsets(startAt, endAt, a.sourceRange);
        if (span == null) return null;
        int seen = 0;
        for (int i = span.Value.Item1; i <= span.Value.Item2 && i < tokens.Length; i++)
        {
            if (!string.Equals(tokens[i].Val, slot)) continue;
            if (seen == index) return FSharpOption<int>.Some(i);
            seen++;
        }
        return null;
    }

    /// <summary>The assumption or unknown row about one sheet target ("of").</summary>
    internal static FSharpOption<Row> FindRow(Sheet sheet, string of) =>
        ListModule.TryFind(new RowKeyMatcher(of), ListModule.Append(sheet.Assumptions3, sheet.Unknowns2));

    /// <summary>A literal as written, without quotes.</summary>
    internal static string literalText(string text)
    {
        string t = (text ?? "").Trim();
        return t.Length >= 2 && t[0] == '"' && t[t.Length - 1] == '"' ? t.Substring(1, t.Length - 2) : t;
    }

    /// <summary>Two literals are equal as numbers, as booleans (any case) or as unquoted text.</summary>
    internal static bool equalLiteral(string a, string b)
    {
        string x = literalText(a), y = literalText(b);
        if (decimal.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal dx)
            && decimal.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal dy)) return dx == dy;
        if (bool.TryParse(x, out bool bx) && bool.TryParse(y, out bool by)) return bx == by;
        return string.Equals(x, y);
    }

    /// <summary>
    /// A marker comment (r.marker) binds to its line: at the end of the line itself, or on the
    /// comment-only lines right above it (a blank line breaks the binding). Lines count from 1.
    /// </summary>
    internal static bool HasNearbyRuleComment(IntakeRules r, string[] lines, string[] code, FSharpOption<string>[] comment, int line)
    {
        bool marked(int i) => i >= 0 && i < comment.Length && comment[i] != null && r.marker.IsMatch(comment[i].Value);
        int at = line - 1;
        if (at < 0 || at >= lines.Length) return false;
        if (marked(at)) return true;
        for (int i = at - 1; i >= 0 && string.IsNullOrWhiteSpace(code[i]) && comment[i] != null; i--)
            if (marked(i)) return true;
        return false;
    }

    /// <summary>A line is marked itself, or lies in a block whose opening line carries the marker.</summary>
    internal static bool IsLineSuppressed(IntakeRules r, string[] lines, string[] code, FSharpOption<string>[] comment, FSharpList<Tuple<int, int>> blocks, int line) =>
        HasNearbyRuleComment(r, lines, code, comment, line) || ListModule.Exists(new BlockMatcher(r, lines, code, comment, line), blocks);

    internal static void AddLineFact(List<LineFact> lineFacts, string kind, int line, FSharpList<int> alt, FactStatus status, string what, string path) =>
        lineFacts.Add(new LineFact(line, alt, status, what, path, kind));

    /// <summary>Source text from the start of one token to the end of another on the same line.</summary>
    internal static FSharpOption<string> GetTextBetweenTokens(string[] lines, SourceToken[] tokens, int first, int last)
    {
        if (first < 0 || last >= tokens.Length || first > last) return null;
        SourceToken a = tokens[first], b = tokens[last];
        if (a.Line != b.EndLine || a.Line < 1 || a.Line > lines.Length) return null;
        string text = lines[a.Line - 1];
        int from = a.Column - 1, to = b.EndColumn - 1;
        if (from < 0 || to > text.Length || to < from) return null;
        return FSharpOption<string>.Some(text.Substring(from, to - from));
    }

    /// <summary>A quick fix replacing one piece of a line, when the piece stands on it and both texts fit r.quickFixChars.</summary>
    internal static FSharpOption<QuickFix> MakeQuickFix(IntakeRules r, string[] lines, int line, string from, string to)
    {
        if (line < 1 || line > lines.Length || !lines[line - 1].Contains(from)) return null;
        if (runeLength(from) > r.quickFixChars || runeLength(to) > r.quickFixChars) return null;
        return FSharpOption<QuickFix>.Some(new QuickFix(line, from, to));
    }

    /// <summary>A sheet row with timing: a time text or a lane it can be read from.</summary>
    internal static bool RowHasTiming(Ctx ctx, Row row) => rowMs(ctx, ctx.Lanes2, row) != null;

    internal static bool HasWork(FSharpList<Row> works, string key) =>
        ListModule.Exists(FSharpFunc<Row, bool>.FromConverter(w => string.Equals(entityKey(w), key)), works);

    /// <summary>The works that call an action key.</summary>
    internal static FSharpList<Row> WorksForAction(FSharpList<Row> works, string key) =>
        ListModule.Filter(FSharpFunc<Row, bool>.FromConverter(w => ListModule.Exists(FSharpFunc<FSharpList<string>, bool>.FromConverter(s => ListModule.Contains(key, s)), callsOf(w))), works);

    /// <summary>The action row of a key, else the work row of that key.</summary>
    internal static FSharpOption<Row> FindActionRow(Ctx ctx, FSharpList<Row> works, string key) =>
        ListModule.TryFind(FSharpFunc<Row, bool>.FromConverter(a => string.Equals(entityKey(a), key)), ListModule.Append(facts(ctx.Sheet2, "actions"), works));

    /// <summary>Milliseconds of a time text such as "500ms" (number and unit of r.timeUnits).</summary>
    internal static FSharpOption<decimal> msOfText(IntakeRules r, string text) => new LangScaleParser(r, "und").Invoke(text);

    /// <summary>
    /// The duration of a row in ms: its time text, else the duration derived from its lane among
    /// the given lanes.
    /// </summary>
    internal static FSharpOption<decimal> rowMs(Ctx ctx, FSharpList<Lane> group, Row row)
    {
        FSharpOption<string> given = optString(row.jsonObj, "time");
        if (given != null) return msOfText(ctx.Rules2, given.Value);
        string key = entityKey(row);
        foreach (Lane lane in group)
        {
            if (!string.Equals(lane.Key, key)) continue;
            FSharpOption<Tuple<long, decimal>> derived = derivedTime(ctx.Rules2, lane);
            if (derived != null) return FSharpOption<decimal>.Some(derived.Value.Item1);
        }
        return null;
    }
}
