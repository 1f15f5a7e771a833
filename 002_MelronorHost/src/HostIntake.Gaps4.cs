using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Host;

/// <summary>
/// The sheet schema check (ValidateNode and the grouping of its issues), the time label of a row,
/// the relations a sheet states between two keys, and the source lines of works and calls.
/// </summary>
public static partial class HostIntake
{
    /// <summary>
    /// Checks one node against one schema object (type, const, enum, string length and pattern,
    /// number bounds, required/properties/additionalProperties, item count and items, and
    /// "$ref" to "#/$defs/…" of the intake schema). Issues are S101, unknown keys S106, each with
    /// the JSON path of the node.
    /// </summary>
    internal static void ValidateNode(FSharpFunc<string, string> show, List<SchemaIssue> issues, FSharpRef<int> counter,
        JsonObject schema, JsonNode node, FSharpList<PathSeg> path)
    {
        if (schema["$ref"] is JsonValue refNode && refNode.GetValue<string>().StartsWith("#/$defs/", StringComparison.Ordinal))
        {
            JsonNode target = schemaNode.Value["$defs"]?[refNode.GetValue<string>().Substring(8)];
            if (target is JsonObject resolved) ValidateNode(show, issues, counter, resolved, node, path);
            return;
        }
        FSharpList<PathSeg> at(PathSeg seg) => ListModule.Append(path, FSharpList<PathSeg>.Cons(seg, FSharpList<PathSeg>.Empty));
        JsonNode type = schema["type"];
        if (type != null)
        {
            FSharpList<string> names = type is JsonArray ta
                ? SeqModule.ToList(ta.Select(t => t.GetValue<string>()))
                : FSharpList<string>.Cons(type.GetValue<string>(), FSharpList<string>.Empty);
            if (!typeMatches(names, node))
            {
                AddIssue(issues, counter, "S101", path, $"{kindLabel(node)} 대신 {string.Join("|", names)} 여야 한다");
                return;
            }
        }
        if (schema.ContainsKey("const") && !jsonEquals(schema["const"], node))
            AddIssue(issues, counter, "S101", path, $"값은 {NodeSerializer.Instance.Invoke(schema["const"])} 여야 한다");
        if (schema["enum"] is JsonArray allowed && !SeqModule.Exists(new NodeEqualsPredicate(node), allowed))
            AddIssue(issues, counter, "S101", path,
                $"값 {show.Invoke(NodeSerializer.Instance.Invoke(node))} 는 {string.Join("|", allowed.Select(a => NodeSerializer.Instance.Invoke(a)))} 중 하나여야 한다");
        switch (kindOf(node))
        {
            case JsonValueKind.String:
            {
                string s = node.GetValue<string>();
                int len = runeLength(s);
                if (numberOf(schema["minLength"]) is FSharpOption<decimal> minL && len < minL.Value)
                    AddIssue(issues, counter, "S101", path, $"글자 수 {len} 가 {minL.Value} 보다 적다");
                if (numberOf(schema["maxLength"]) is FSharpOption<decimal> maxL && len > maxL.Value)
                    AddIssue(issues, counter, "S101", path, $"글자 수 {len} 가 {maxL.Value} 보다 많다");
                if (schema["pattern"] is JsonValue p && !Regex.IsMatch(s, p.GetValue<string>(), RegexOptions.CultureInvariant))
                    AddIssue(issues, counter, "S101", path, $"'{show.Invoke(s)}' 가 형식 {p.GetValue<string>()} 에 맞지 않다");
                break;
            }
            case JsonValueKind.Number:
            {
                FSharpOption<decimal> n = numberOf(node);
                if (n != null && numberOf(schema["minimum"]) is FSharpOption<decimal> min && n.Value < min.Value)
                    AddIssue(issues, counter, "S101", path, $"{fmtMs(n.Value)} 는 {fmtMs(min.Value)} 이상이어야 한다");
                if (n != null && numberOf(schema["maximum"]) is FSharpOption<decimal> max && n.Value > max.Value)
                    AddIssue(issues, counter, "S101", path, $"{fmtMs(n.Value)} 는 {fmtMs(max.Value)} 이하여야 한다");
                break;
            }
            case JsonValueKind.Object:
            {
                JsonObject obj = node.AsObject();
                if (schema["required"] is JsonArray req)
                    foreach (JsonNode k in req)
                    {
                        string key = k.GetValue<string>();
                        if (!obj.ContainsKey(key)) AddIssue(issues, counter, "S101", at(new PathSeg.Key(key)), $"필수 키 '{key}' 가 없다");
                    }
                JsonObject props = schema["properties"] as JsonObject ?? new JsonObject();
                foreach (string key in ListModule.SortWith(OrdinalStringComparer.Instance, SeqModule.ToList(SeqModule.Map(PropertyKeySelector.Instance, obj))))
                {
                    if (props[key] is JsonObject sub) ValidateNode(show, issues, counter, sub, obj[key], at(new PathSeg.Key(key)));
                    else if (schema["additionalProperties"] is JsonObject extra) ValidateNode(show, issues, counter, extra, obj[key], at(new PathSeg.Key(key)));
                    else if (schema["additionalProperties"] is JsonValue ap && ap.GetValueKind() == JsonValueKind.False && new ExtensionKeyFilter(props).Invoke(key))
                        AddIssue(issues, counter, "S106", at(new PathSeg.Key(key)), $"알 수 없는 키 '{show.Invoke(key)}'");
                }
                break;
            }
            case JsonValueKind.Array:
            {
                JsonArray arr = node.AsArray();
                if (numberOf(schema["minItems"]) is FSharpOption<decimal> minI && arr.Count < minI.Value)
                    AddIssue(issues, counter, "S101", path, $"항목 {arr.Count} 개는 {minI.Value} 개 이상이어야 한다");
                if (numberOf(schema["maxItems"]) is FSharpOption<decimal> maxI && arr.Count > maxI.Value)
                    AddIssue(issues, counter, "S101", path, $"항목 {arr.Count} 개는 {maxI.Value} 개 이하여야 한다");
                if (schema["items"] is JsonObject items)
                    for (int i = 0; i < arr.Count; i++)
                        ValidateNode(show, issues, counter, items, arr[i], at(new PathSeg.Index(i)));
                break;
            }
        }
    }

    /// <summary>The first issue of a group in issue order (code, path, then sequence).</summary>
    [Serializable]
    internal sealed class FirstSortedIssue : FSharpFunc<Tuple<string, FSharpList<SchemaIssue>>, SchemaIssue>
    {
        public override SchemaIssue Invoke(Tuple<string, FSharpList<SchemaIssue>> g) => ListModule.Head(ListModule.SortWith(SchemaIssueOrder.Instance, g.Item2));

        internal static readonly FirstSortedIssue Instance = new FirstSortedIssue();
    }

    [Serializable]
    internal sealed class SchemaIssueOrder : OptimizedClosures.FSharpFunc<SchemaIssue, SchemaIssue, int>
    {
        public override int Invoke(SchemaIssue a, SchemaIssue b) => a.Seq.CompareTo(b.Seq);

        internal static readonly SchemaIssueOrder Instance = new SchemaIssueOrder();
    }

    [Serializable]
    internal sealed class IssueTableLookup : FSharpFunc<SchemaIssue, string>
    {
        public FSharpSet<string> tables;

        internal IssueTableLookup(FSharpSet<string> tables) { this.tables = tables; }

        public override string Invoke(SchemaIssue i) => PathLocator(tables, i.IssuePath);
    }

    [Serializable]
    internal sealed class IssueToFinding : FSharpFunc<SchemaIssue, Finding>
    {
        public IntakeRules r;

        internal IssueToFinding(IntakeRules r) { this.r = r; }

        public override Finding Invoke(SchemaIssue i) =>
            finding(r, i.IssueCode, pointer(i.IssuePath), i.Text, FSharpOption<string>.Some("intake.schema.json 형식대로 고친다"));
    }

    /// <summary>
    /// The time shown for an action or work row: its "time" text, or else the duration derived from
    /// its timeline lane ("Nms(유도)"); "" when neither is known.
    /// </summary>
    internal static string timeLabel(Ctx ctx, Row row)
    {
        FSharpOption<string> given = optString(row.jsonObj, "time");
        if (given != null) return echo(ctx.Rules2, given.Value);
        string key = entityKey(row);
        foreach (Lane lane in ctx.Lanes2)
        {
            if (!string.Equals(lane.Key, key)) continue;
            FSharpOption<Tuple<long, decimal>> derived = derivedTime(ctx.Rules2, lane);
            if (derived != null) return fmtMs(derived.Value.Item1) + "ms(유도)";
        }
        return "";
    }

    /// <summary>Position (step index) of a key in a work's calls, or -1.</summary>
    private static int StepOf(Row work, string key)
    {
        int i = 0;
        foreach (FSharpList<string> step in callsOf(work))
        {
            if (ListModule.Contains(key, step)) return i;
            i++;
        }
        return -1;
    }

    /// <summary>
    /// The time relation the sheet itself states between two keys: both called by one work (same
    /// step: parallel, else by step order), or an order row from the one work to the other.
    /// </summary>
    internal static FSharpOption<Relation> statedRelation(Sheet sheet, string kx, string ky)
    {
        foreach (Row w in facts(sheet, "works"))
        {
            int ix = StepOf(w, kx), iy = StepOf(w, ky);
            if (ix >= 0 && iy >= 0)
                return FSharpOption<Relation>.Some(ix == iy ? Relation.Parallel : ix < iy ? Relation.Before : Relation.After);
        }
        foreach (Row o in facts(sheet, "order"))
        {
            string sys = ReadString(o, "sys");
            foreach (Tuple<string, string> p in OrderRowExpander.Instance.Invoke(o))
            {
                string a = sys + "." + p.Item1, b = sys + "." + p.Item2;
                if (string.Equals(a, kx) && string.Equals(b, ky)) return FSharpOption<Relation>.Some(Relation.Before);
                if (string.Equals(a, ky) && string.Equals(b, kx)) return FSharpOption<Relation>.Some(Relation.After);
            }
        }
        return null;
    }

    /// <summary>One key is a call inside the work the other key names.</summary>
    internal static bool containedIn(Sheet sheet, string kx, string ky)
    {
        foreach (Row w in facts(sheet, "works"))
        {
            string k = entityKey(w);
            if ((string.Equals(k, ky) && StepOf(w, kx) >= 0) || (string.Equals(k, kx) && StepOf(w, ky) >= 0)) return true;
        }
        return false;
    }

    internal static FSharpOption<IrWork> TryGetWorkById(Dictionary<string, IrWork> workById, string id) =>
        id != null && workById.TryGetValue(id, out IrWork w) ? FSharpOption<IrWork>.Some(w) : null;

    /// <summary>Token indexes of the first and last token of a source range, when both are known.</summary>
    internal static FSharpOption<Tuple<int, int>> FindSpanOffsets(Dictionary<Tuple<int, int>, int> startAt, Dictionary<Tuple<int, int>, int> endAt, AuthoringRange range)
    {
        if (range == null) return null;
        if (startAt.TryGetValue(Tuple.Create(range.startLine, range.startColumn), out int s)
            && endAt.TryGetValue(Tuple.Create(range.endLine, range.endColumn), out int e))
            return FSharpOption<Tuple<int, int>>.Some(Tuple.Create(s, e));
        return null;
    }

    /// <summary>The first source line of the authored work of an IR work (0 when not found).</summary>
    internal static int FindAuthoringLine(AuthoringWork[] authWorks, IrWork w)
    {
        AuthoringWork a = authWorks.FirstOrDefault(x => new AuthoringWorkFilter(w).Invoke(x));
        return a?.sourceRange == null ? 0 : a.sourceRange.startLine;
    }

    /// <summary>The source line of a call of an IR work, else the work's own line.</summary>
    internal static int FindCallLine(AuthoringWork[] authWorks, IrWork w, IrCallSpec call)
    {
        AuthoringWork a = authWorks.FirstOrDefault(x => new AuthoringWorkFilter(w).Invoke(x));
        AuthoringCall c = a?.calls?.FirstOrDefault(x => new CallBindingMatcher(call).Invoke(x));
        return c?.sourceRange == null ? FindAuthoringLine(authWorks, w) : c.sourceRange.startLine;
    }

    internal sealed partial class CurrentPairHolder
    {
        internal CurrentPairHolder(string current) { this.current = current; }

        public override bool Invoke(Tuple<string, string> pair) => string.Equals(pair.Item1, current);
    }

    /// <summary>An interlock of a work as (slot, source expression, position).</summary>
    [Serializable]
    internal sealed class InterlockSpecTupleFactory : OptimizedClosures.FSharpFunc<int, IrInterlockSpec, Tuple<string, FSharpOption<string>, int>>
    {
        public override Tuple<string, FSharpOption<string>, int> Invoke(int i, IrInterlockSpec s) =>
            Tuple.Create("interlock", s.SourceExpr == null ? null : FSharpOption<string>.Some(s.SourceExpr), i);

        internal static readonly InterlockSpecTupleFactory Instance = new InterlockSpecTupleFactory();
    }

    [Serializable]
    internal sealed class OptionalSlotTupleMapper : FSharpFunc<Tuple<string, FSharpOption<string>, int>, FSharpOption<Tuple<string, string, int>>>
    {
        public override FSharpOption<Tuple<string, string, int>> Invoke(Tuple<string, FSharpOption<string>, int> t) =>
            t.Item2 == null ? null : FSharpOption<Tuple<string, string, int>>.Some(Tuple.Create(t.Item1, t.Item2.Value, t.Item3));

        internal static readonly OptionalSlotTupleMapper Instance = new OptionalSlotTupleMapper();
    }
}
