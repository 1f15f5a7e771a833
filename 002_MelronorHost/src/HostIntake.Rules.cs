using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// Reads the embedded rules file (Melronor.Host.intake-rules.json) into IntakeRules, and the
/// "intake" kinds of a request, with the readers that stand in HostIntake.EmbeddedRules.cs.
/// </summary>
public static partial class HostIntake
{
    internal static IntakeRules parseRules(byte[] bytes)
    {
        JsonObject j = JsonNode.Parse(Encoding.UTF8.GetString(bytes)).AsObject();
        FSharpFunc<JsonNode, string> text = JsonTextReader.Instance;
        FSharpFunc<JsonNode, FSharpList<string>> texts = new JsonStringListReader(text);
        FSharpFunc<string, Regex> rx = CultureInvariantRegexFactory.Instance;
        Regex re(string key) => rx.Invoke(j[key].GetValue<string>());
        FSharpList<string> list(string key) => texts.Invoke(j[key]);
        FSharpSet<string> set(string key) => SetModule.OfList(list(key));
        JsonObject obj(string key) => j[key].AsObject();
        JsonArray rules = j["rules"].AsArray();
        JsonObject caps = obj("caps");
        JsonObject makespan = obj("makespan");
        return new IntakeRules(
            j["version"].GetValue<string>(),
            Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant(),
            list("kinds"),
            MapModule.OfSeq(SeqModule.Map(StringEntryReader.Instance, obj("aliases"))),
            re("marker"),
            list("markerPrefixes"),
            re("assumptionMarker"),
            ListModule.Map(rx, list("badMarkers")),
            ListModule.Map(CultureInvariantRegexBuilder.Instance, list("addr")),
            re("qty"),
            re("quoted"),
            re("wordScan"),
            re("wordPattern"),
            set("wordRoles"),
            set("stopWords"),
            set("coverRoles"),
            MapModule.OfSeq(SeqModule.Map(DecimalEntryReader.Instance, obj("timeUnits"))),
            re("timeText"),
            set("commaLangs"),
            re("distributive"),
            re("realTime"),
            SetModule.OfList(StringToCharList.Instance.Invoke(j["foldRemove"].GetValue<string>())),
            ListModule.Map(JsonTextReader.Instance, ListModule.Map(IdNodeReader.Instance, SeqModule.ToList(rules))),
            MapModule.OfSeq(SeqModule.Map(IdKoPairReader.Instance, rules)),
            MapModule.OfSeq(SeqModule.Map(IdDefaultPairReader.Instance, rules)),
            MapModule.OfSeq(SeqModule.Map(new KeyedTextListReader(text), obj("kindTables"))),
            MapModule.OfSeq(SeqModule.Map(KeyStringEntryReader.Instance, obj("kindCards"))),
            MapModule.OfSeq(SeqModule.Map(new KeyedTextListReaderAlt(text), obj("kindRules"))),
            MapModule.OfSeq(SeqModule.Map(new KeyedStringListReader(text), obj("kindSyntaxKeys"))),
            MapModule.OfSeq(SeqModule.Map(new KeyedNestedListReader(texts), obj("kindRequiredRoles"))),
            MapModule.OfSeq(SeqModule.Map(KeyStringValueReader.Instance, obj("severity"))),
            MapModule.OfSeq(SeqModule.Map(KeyedStringMapReader.Instance, obj("severityOverrides"))),
            SeqModule.ToList(SeqModule.Map(PairStringReader.Instance, obj("partialSheetSeverity"))),
            MapModule.OfList(ListModule.Map(new CapSetLookup(caps), SeqModule.ToList(caps.Select(kv => kv.Key)))),
            j["sheetBytes"].GetValue<int>(),
            j["sheetRows"].GetValue<int>(),
            j["echoChars"].GetValue<int>(),
            j["quickFixChars"].GetValue<int>(),
            list("truncationOrder"),
            re("sheetPlaceholder"),
            SeqModule.ToList(SeqModule.Map(DecimalNodeReader.Instance, j["timeGrid"].AsArray())),
            makespan["base"].GetValue<int>(),
            makespan["perTransferEdge"].GetValue<int>(),
            makespan["perZeroMsWork"].GetValue<int>());
    }

    /// <summary>The "id" node of a rule entry.</summary>
    [Serializable]
    internal sealed class IdNodeReader : FSharpFunc<JsonNode, JsonNode>
    {
        public override JsonNode Invoke(JsonNode r) => r["id"];

        internal static readonly IdNodeReader Instance = new IdNodeReader();
    }

    /// <summary>
    /// The request's "intake": one kind string or an array of 1..4 kind strings, each (after fold
    /// and aliases) one of r.kinds; anything else is the InvalidIntake rejection.
    /// </summary>
    internal static FSharpResult<FSharpList<string>, JsonObject> readKinds(IntakeRules r, JsonNode node)
    {
        FSharpList<JsonNode> items;
        if (stringOf(node) != null) items = FSharpList<JsonNode>.Cons(node, FSharpList<JsonNode>.Empty);
        else if (node is JsonArray arr && arr.Count >= 1 && arr.Count <= 4) items = SeqModule.ToList(arr);
        else return FSharpResult<FSharpList<string>, JsonObject>.NewError(InvalidIntake(null));
        var kinds = new List<string>();
        foreach (JsonNode item in items)
        {
            FSharpOption<string> s = stringOf(item);
            if (s == null) return FSharpResult<FSharpList<string>, JsonObject>.NewError(InvalidIntake(null));
            string k = fold(r, s.Value.Trim());
            FSharpOption<string> alias = MapModule.TryFind(k, r.aliases);
            if (alias != null) k = alias.Value;
            if (!ListModule.Contains(k, r.kinds)) return FSharpResult<FSharpList<string>, JsonObject>.NewError(InvalidIntake(null));
            if (!kinds.Contains(k)) kinds.Add(k);
        }
        return FSharpResult<FSharpList<string>, JsonObject>.NewOk(SeqModule.ToList(kinds));
    }

    /// <summary>Row of a table from its (index, object) pair, as rowsOf maps the table.</summary>
    [Serializable]
    internal sealed class RowFactory : FSharpFunc<Tuple<int, JsonObject>, Row>
    {
        public string table;

        internal RowFactory(string table) { this.table = table; }

        public override Row Invoke(Tuple<int, JsonObject> t) => HostIntake.rowOf(table, t.Item1, t.Item2);
    }

    /// <summary>Schema issues with code S106 are kept apart from the per-table grouping.</summary>
    [Serializable]
    internal sealed class IsS106Predicate : FSharpFunc<SchemaIssue, bool>
    {
        public override bool Invoke(SchemaIssue i) => string.Equals(i.IssueCode, "S106");

        internal static readonly IsS106Predicate Instance = new IsS106Predicate();
    }

    [Serializable]
    internal sealed class NotS106Predicate : FSharpFunc<SchemaIssue, bool>
    {
        public override bool Invoke(SchemaIssue i) => !string.Equals(i.IssueCode, "S106");

        internal static readonly NotS106Predicate Instance = new NotS106Predicate();
    }
}
