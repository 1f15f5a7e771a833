/*
 * Builds the JSON payloads of the intake kit and reports on a received sheet. buildKit is the
 * entry point for the kit: it gathers the guide, steps, template, cards, rules, syntax and docs,
 * and calls kitTemplate, kitRules and kitDocs for three of them. sheetSummary and report work
 * separately on a parsed Sheet and fill JSON objects from its facts. The report trims its assumed
 * list to a cap and records how many entries were cut in the shared omitted list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostIntake {
    internal static JsonArray kitRules(IntakeRules r, FSharpList<string> ids) =>
        jarray(ListModule.Map<string, JsonNode>(new RuleJsonEntry(r), ids));

    /// <summary>
    /// The result depends only on xs1: true as soon as any element equals "timeline" exactly
    /// (case-sensitive); an empty list gives false.
    /// </summary>
    internal static bool ContainsTimeline<a>(a e, FSharpList<string> xs1) {
        foreach (var d in xs1) {
            if (string.Equals("timeline", d)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Kinds are mapped to rule ids and collected into a set, which later decides which extra empty
    /// tables the template lists.
    /// </summary>
    internal static JsonObject kitTemplate(IntakeRules r, FSharpList<string> kinds) {
        var syntaxTables = new HashSet<string>(ListModule.Collect<string, string>(new KindToRuleIdsMapper(r), kinds));
        var obj = new JsonObject();
        obj["schema"] = JsonValue.Create("melronor-intake/1");
        var src = new JsonArray();
        // i4 grows only for kinds that pass the filter, so ids stay contiguous: two kept kinds
        // give S1 and S2, whatever was skipped between them.
        int i4 = 0;
        foreach (var kind in ListModule.Filter<string>(IsNotAutoKind.Instance, kinds)) {
            var row = new JsonObject();
            row["id"] = JsonValue.Create($"S{i4 + 1}");
            row["kind"] = JsonValue.Create(kind);
            var found = MapModule.TryFind(kind, r.kindTables);
            var labels = found != null ? found.Value : FSharpList<string>.Empty;
            // Kinds whose table list includes "timeline" get placeholder timeBasis and scale
            // fields to fill in; other kinds get only id and kind.
            if (ContainsTimeline("timeline", labels)) {
                row["timeBasis"] = JsonValue.Create("<dur · ms | us>");
                row["scale"] = JsonValue.Create("<mapping · FB·DUT value>");
            }
            src.Add(row); i4++;
        }
        // If no kind survives the filter, one placeholder row S1 with an empty kind is added so
        // sources is never an empty array.
        if (src.Count == 0) { var row = new JsonObject(); row["id"] = JsonValue.Create("S1"); row["kind"] = JsonValue.Create(""); src.Add(row); }
        obj["sources"] = src;
        foreach (var table1 in sheetTables) {
            // "sources" is excluded here so the rows array already built is not replaced by an
            // empty one.
            if (!string.Equals(table1, "sources") && syntaxTables.Contains(table1))
                obj[table1] = new JsonArray();
        }
        return obj;
    }

    internal static JsonNode BuildDocReadEntry(string documentId, FSharpOption<string> section) {
        var arguments = new JsonObject();
        arguments["document_id"] = JsonValue.Create(documentId);
        // A None section arrives as null, so the argument is simply left out rather than written
        // as null.
        if (section != null) arguments["section"] = JsonValue.Create(section.Value);
        return new JsonObject { ["name"] = JsonValue.Create("docs_read"), ["arguments"] = arguments };
    }

    internal static JsonArray kitDocs(IntakeRules r, FSharpList<string> kinds) {
        // Distinct drops repeat document ids when several kinds point to the same one.
        var lawKeys = ListModule.Distinct(ListModule.Choose<string, string>(new DocumentIdSelector(r), kinds));
        // The two contract documents are appended after the kind-specific entries, so they always
        // come last.
        return jarray(ListModule.Append(ListModule.Map<string, JsonNode>(AiImageKitCardNode.Instance, lawKeys),
            ListModule.OfArray(new[] {
                BuildDocReadEntry("contracts/intake.schema.json", null),
                BuildDocReadEntry("contracts/intake-rules.json", null) })));
    }

    internal static JsonObject buildKit(IntakeRules r, string profile, FSharpList<string> kinds, JsonObject syntaxTemplates) {
        var caps = capsFor(r, profile);
        bool compact = string.Equals(profile, "compact");
        var cards = ListModule.Choose<string, Tuple<string, string>>(new CardSelector(r), kinds);

        var obj = new JsonObject();
        obj["schema"] = JsonValue.Create("melronor-intake-kit/1");

        var guide = new JsonObject();
        guide["document_id"] = JsonValue.Create("AI-IMAGE-KIT");
        guide["sha256"] = JsonValue.Create(kitGuideSha256.Value);
        // The sections always start with "0" and "7"; Distinct keeps first occurrences, so card
        // sections ["7","3"] yield ["0","7","3"].
        guide["sections"] = jarray(ListModule.Map<string, JsonNode>(JsonValueFromStringCopy.Instance,
            ListModule.Distinct(ListModule.Append(ListModule.OfArray(new[] { "0", "7" }),
                ListModule.Map<Tuple<string, string>, string>(SecondItemSelector2.Instance, cards)))));
        obj["guide"] = guide;

        obj["steps"] = jarray(ListModule.Map<string, JsonNode>(EmptyJsonNodeFunc.Instance, kitSteps()));

        obj["template"] = kitTemplate(r, kinds);

        var cardObj = new JsonObject();
        foreach (var item in cards) {
            // The compact profile uses the shorter card text; a card that yields None is left out
            // of cards.
            var card = compact ? compactCard(item.Item2) : fullCard(item.Item2);
            if (card != null) cardObj[item.Item1] = JsonValue.Create(card.Value);
        }
        obj["cards"] = cardObj;
        obj["markers"] = JsonValue.Create($"// {string.Join("|", r.markerPrefixes)}: 설명 — 이 접두어만 쓴다. '// 추정:' 은 주석 맨 앞에 쓰고 괄호를 붙이지 않는다(// 추정: 안전측 — …). 결속: 같은 줄 끝 또는 바로 위의 주석만 있는 줄(빈 줄에서 끊긴다). work 선언 줄의 추정은 그 블록 전체에 적용된다.");
        // Compact kits carry only the rule ids tied to the requested kinds; any other profile
        // carries every rule id.
        obj["rules"] = kitRules(r, compact ? kindRuleIds(r, kinds) : r.ruleIds);
        obj["selfCheck"] = jarray(ListModule.Map<string, JsonNode>(JsonValueFromStringCopy.Instance, kitSelfCheck(profile)));
        var syntax = new JsonObject();
        foreach (var key in kitSyntaxKeys(r, kinds, caps.capEight)) {
            var t = syntaxTemplates[key];
            // The template is deep-cloned because a JsonNode can have only one parent, and adding
            // the shared node directly would throw. Keys with no template are skipped.
            if (t != null) syntax[key] = t.DeepClone();
        }
        obj["syntax"] = syntax;
        obj["docs"] = kitDocs(r, kinds);
        return obj;
    }

    internal static JsonObject sheetSummary(Sheet model) {
        var o = new JsonObject();
        // The hash covers the UTF-8 bytes of the serialized received sheet and is written as a
        // lowercase hex string after a "sha256:" prefix.
        o["sha256"] = "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(serialize(model.Received3)))).ToLowerInvariant();
        var rows = new JsonObject();
        foreach (var table1 in sheetTables) {
            var ja = model.Node2[table1] as JsonArray;
            // Only tables holding a non-empty array get a row count; missing, non-array or empty
            // tables are left out of rows.
            if (ja != null && ja.Count > 0) { var j = ja; rows[table1] = j.Count; }
        }
        o["rows"] = rows;
        o["partial"] = optBool(model.Node2, "partial");
        return o;
    }

    internal static JsonObject report(IntakeRules r, CapSet caps, Sheet model, string sheetSha, List<Tuple<string, int>> omitted) {
        var o = new JsonObject();
        var all = allFacts(model);
        // seen counts only facts not marked as assumed.
        o["seen"] = ListModule.Filter<Row>(RowNotAssumed.Instance, all).Length;
        var assumed = ListModule.Append(
            ListModule.Map<Row, Tuple<string, string>>(EntityKeyWithOptionalText.Instance, ListModule.Filter<Row>(AssumedRowFilter.Instance, all)),
            ListModule.Map<Row, Tuple<string, string>>(RowOfAndRule.Instance, model.Assumptions3));
        // Example: with 12 assumed entries and a cap of 10, 10 are shown and 2 are recorded under
        // "report.assumed".
        var shown = ListModule.Truncate(caps.assumed2, assumed);
        if (assumed.Length > shown.Length) recordOmitted(omitted, "report.assumed", assumed.Length - shown.Length);
        o["assumed"] = jarray(ListModule.Map<Tuple<string, string>, JsonNode>(new AssumedNodeMapper(r), shown));
        o["unknown"] = jarray(ListModule.Map<Row, JsonNode>(new RowToMessageJson(r), model.Unknowns2));
        // Ignored rows that map to the same key count once.
        o["ignoredLines"] = ListModule.Distinct(ListModule.Map<Row, string>(IgnoredLineKeyMapper.Instance, model.Ignored3)).Length;
        var premises = new JsonObject { ["inputSnapshot"] = null, ["assumedInputs"] = new JsonArray() };
        o["premises"] = premises;
        o["notVerified"] = jarray(ListModule.OfArray(new JsonNode[] { JsonValue.Create("physicalAcceptance") }));
        o["sheetSha256"] = sheetSha;
        o["sourceSha256"] = null;
        return o;
    }
}
