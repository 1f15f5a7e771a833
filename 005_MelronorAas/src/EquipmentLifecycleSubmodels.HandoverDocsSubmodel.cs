/*
 * Builds raw AAS JSON elements (File, SubmodelElementCollection, SubmodelElementList), reads
 * optional typed values out of option objects, and assembles the Handover Documentation submodel
 * and single maintenance-step collections. The raw builders share one pattern: set modelType, add
 * idShort only when non-empty, add displayName only when a label is given, then attach semantic
 * references and values. The read helpers return None for a missing or JSON-null key and throw
 * ArgumentException, naming the caller's parameter, for any present value of the wrong type or
 * range. The submodel builder registers concept specs first, maps each document while collecting
 * package files, nests the results in one ordered list, and converts the finished document to IDTA
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
    /// <summary>File element pointing at the packaged path, with an optional sha256 qualifier.</summary>
    internal static JsonObject rawFile(string idShort, FSharpOption<string> labelOpt, string semUri, string contentType,
        string zipRelPath, string shaHex)
    {
        var o = new JsonObject { ["modelType"] = JsonValue.Create("File") };
        // An empty idShort leaves the key out entirely, which rawSmc relies on for anonymous step
        // collections; a non-empty one goes through sanitizeIdShortPart first.
        if (!string.Equals(idShort, "", StringComparison.Ordinal))
            o["idShort"] = JsonValue.Create(sanitizeIdShortPart(idShort));
        // A null option is F#'s None, so displayName is added only when a label produced display
        // JSON.
        var d = mkDisplayJson(labelOpt);
        if (d != null)
        {
            var da = d.Value;
            o["displayName"] = da;
        }

        o["semanticId"] = mkExtRefJson(semUri);
        o["contentType"] = JsonValue.Create(contentType);
        // The stored path always has exactly one leading slash: "docs/a.pdf" and "//docs/a.pdf"
        // both become "/docs/a.pdf".
        o["value"] = JsonValue.Create("/" + zipRelPath.TrimStart('/'));
        // A blank or whitespace-only hash adds no qualifiers array at all, rather than an empty
        // one.
        if (!string.IsNullOrWhiteSpace(shaHex))
        {
            var qArr = new JsonArray();
            var q = new JsonObject();
            q["type"] = JsonValue.Create("sha256");
            q["valueType"] = JsonValue.Create("xs:string");
            q["value"] = JsonValue.Create(shaHex);
            qArr.Add(q);
            o["qualifiers"] = qArr;
        }

        return o;
    }

    /// <summary>SubmodelElementCollection with mixed children (e.g. File entries alongside MultiLanguageProperty).</summary>
    internal static JsonObject rawSmc(string idShort, FSharpOption<string> labelOpt, string semUri,
        FSharpList<JsonObject> children)
    {
        var o = new JsonObject { ["modelType"] = JsonValue.Create("SubmodelElementCollection") };
        if (!string.Equals(idShort, "", StringComparison.Ordinal))
            o["idShort"] = JsonValue.Create(sanitizeIdShortPart(idShort));
        var d = mkDisplayJson(labelOpt);
        if (d != null)
        {
            var da = d.Value;
            o["displayName"] = da;
        }

        o["semanticId"] = mkExtRefJson(semUri);

        // An empty child list leaves out "value" instead of writing an empty array.
        if (!children.IsEmpty)
        {
            var arr = new JsonArray();
            // Walks the F# list from head to tail, so children keep the caller's order.
            for (var node = children;
                 !node.IsEmpty;
                 node = node.TailOrNull)
                arr.Add(node.HeadOrDefault);
            o["value"] = arr;
        }

        return o;
    }

    /// <summary>SubmodelElementList: orderRelevant => each element's idShort must be absent (IDTA 02004 / SMT).</summary>
    internal static JsonObject rawSml(string idShort, FSharpOption<string> labelOpt, string semUri,
        string listElemSemUri, string typeValueListElement, FSharpOption<string> valueTypeListElementOpt,
        FSharpList<JsonObject> children)
    {
        var o = new JsonObject { ["modelType"] = JsonValue.Create("SubmodelElementList") };
        if (!string.Equals(idShort, "", StringComparison.Ordinal))
            o["idShort"] = JsonValue.Create(sanitizeIdShortPart(idShort));
        var d = mkDisplayJson(labelOpt);
        if (d != null)
        {
            var da = d.Value;
            o["displayName"] = da;
        }

        o["semanticId"] = mkExtRefJson(semUri);
        // Always ordered; together with the idShort removal below, this matches the rule in the
        // summary.
        o["orderRelevant"] = JsonValue.Create(true);
        o["semanticIdListElement"] = mkExtRefJson(listElemSemUri);
        o["typeValueListElement"] = JsonValue.Create(typeValueListElement);
        // valueTypeListElement is written only when an option is supplied, because null here is
        // None.
        if (valueTypeListElementOpt != null)
        {
            var vt = valueTypeListElementOpt.Value;
            o["valueTypeListElement"] = JsonValue.Create(vt);
        }

        if (!children.IsEmpty)
        {
            var arr = new JsonArray();
            for (var node = children;
                 !node.IsEmpty;
                 node = node.TailOrNull)
            {
                var child = node.HeadOrDefault;
                // Removes idShort from the caller's JSON objects in place, so the same objects no
                // longer carry their idShort after this call.
                child.Remove("idShort");
                arr.Add(child);
            }

            o["value"] = arr;
        }

        return o;
    }

    /// <summary>Wrap raw JSON so the submodel tree still lists the block.</summary>
    internal static AasElementNode wrapRaw(JsonObject jo)
    {
        // A missing or JSON-null idShort gives the node the name "Elem".
        var idShort = jo.ContainsKey("idShort") && jo["idShort"] != null
            ? jo["idShort"].GetValue<string>()
            : "Elem";
        return AasElementNode.NewAasRawJson(idShort, jo);
    }

    internal static bool isValidIsoDate(string s)
    {
        // The regex enforces the shape with four-digit year and two-digit month and day;
        // TryParseExact then rejects dates that fit the shape but don't exist, such as
        // "2023-02-30".
        if (string.IsNullOrWhiteSpace(s) || !Regex.IsMatch(s, @"^\d{4}-\d{2}-\d{2}$"))
            return false;
        DateTime dt;
        return DateTime.TryParseExact(s, "yyyy-MM-dd", InvariantCulture,
            System.Globalization.DateTimeStyles.None, out dt);
    }

    internal static FSharpOption<string> readStringOpt(string paramName, JsonObject o, string key)
    {
        // A missing key and an explicit JSON null are both treated as absent.
        if (!o.ContainsKey(key) || o[key] == null) return FSharpOption<string>.None;
        var val = o[key];
        // Arrays and objects are not JsonValue, so they fail here with the same message as a
        // number.
        if (!(val is JsonValue jv))
            throw new ArgumentException($"{key} must be a string.", paramName);
        string s = "";
        if (!jv.TryGetValue(out s))
            throw new ArgumentException($"{key} must be a string.", paramName);
        // The returned value is trimmed: "  abc " yields Some "abc", while "   " throws instead of
        // returning None.
        var stripped = s.Trim();
        if (string.IsNullOrWhiteSpace(stripped))
            throw new ArgumentException($"{key} must be a non-empty string.", paramName);
        return FSharpOption<string>.Some(stripped);
    }

    internal static FSharpOption<bool> readBoolOpt(string paramName, JsonObject o, string key)
    {
        if (!o.ContainsKey(key) || o[key] == null) return FSharpOption<bool>.None;
        var val = o[key];
        if (!(val is JsonValue jv))
            throw new ArgumentException($"{key} must be a boolean.", paramName);
        var b = false;
        // Any JSON value that does not convert to bool throws instead of falling back to false.
        if (!jv.TryGetValue(out b))
            throw new ArgumentException($"{key} must be a boolean.", paramName);
        return FSharpOption<bool>.Some(b);
    }

    internal static FSharpOption<int> readPositiveIntOpt(string paramName, JsonObject o, string key)
    {
        if (!o.ContainsKey(key) || o[key] == null) return FSharpOption<int>.None;
        var val = o[key];
        if (!(val is JsonValue jv))
            throw new ArgumentException($"{key} must be a positive integer.", paramName);
        var n = 0;
        // Zero and negatives are rejected as well as values that don't convert to int, so 0 and -3
        // both throw.
        if (!jv.TryGetValue(out n) || n <= 0)
            throw new ArgumentException($"{key} must be a positive integer.", paramName);
        return FSharpOption<int>.Some(n);
    }

    internal static FSharpOption<double> readFinitePositiveFloatOpt(string paramName, JsonObject o, string key,
        bool allowZero)
    {
        if (!o.ContainsKey(key) || o[key] == null) return FSharpOption<double>.None;
        var val = o[key];
        if (!(val is JsonValue jv))
            throw new ArgumentException($"{key} must be a number.", paramName);
        // allowZero picks both the message and the lower bound checked below.
        var rangeMessage = allowZero
            ? $"{key} must be a non-negative finite number."
            : $"{key} must be a positive finite number.";
        var d = 0.0;
        // NaN and infinities are rejected before the range test, since comparisons on NaN would be
        // false for both bounds.
        if (!jv.TryGetValue(out d) || double.IsNaN(d) || double.IsInfinity(d))
            throw new ArgumentException(rangeMessage, paramName);
        // With allowZero false, 0.0 throws "positive finite"; with allowZero true, 0.0 returns
        // Some 0.0 and only negatives throw.
        var ok = allowZero ? d >= 0.0 : d > 0.0;
        if (!ok)
            throw new ArgumentException(rangeMessage, paramName);
        return FSharpOption<double>.Some(d);
    }

    public static FSharpOption<HandoverDocumentationOptions>
        parseHandoverDocumentationOptions(FSharpOption<JsonNode> nodeOpt)
    {
        // Both a None option and Some holding null count as "not supplied" and return None.
        if (nodeOpt == null || nodeOpt.Value == null)
            return FSharpOption<HandoverDocumentationOptions>.None;
        // Any non-object node, such as an array or string, throws with the JSON property name as
        // the parameter name.
        if (nodeOpt.Value is not JsonObject handoverO)
            throw new ArgumentException("handoverDocumentation must be a JSON object.", "handoverDocumentation");
        return djf(handoverO, null);
    }

    public static FSharpOption<MaintenanceInstructionsOptions>
        parseMaintenanceInstructionsOptions(FSharpOption<JsonNode> nodeOpt)
    {
        if (nodeOpt == null || nodeOpt.Value == null)
            return FSharpOption<MaintenanceInstructionsOptions>.None;
        if (nodeOpt.Value is not JsonObject maintO)
            throw new ArgumentException("maintenanceInstructions must be a JSON object.", "maintenanceInstructions");
        return djg(maintO, null);
    }

    public static FSharpOption<PredictiveMaintenanceOptions> parsePredictiveMaintenanceOptions(
        FSharpOption<JsonNode> nodeOpt,
        FSharpOption<JsonObject> sharedAnalyticsOptsOpt)
    {
        // Same null and shape checks as the other two parsers; the shared analytics options are
        // passed through unchanged.
        if (nodeOpt == null || nodeOpt.Value == null)
            return FSharpOption<PredictiveMaintenanceOptions>.None;
        if (nodeOpt.Value is not JsonObject pmO)
            throw new ArgumentException("predictiveMaintenance must be a JSON object.", "predictiveMaintenance");
        return djh(sharedAnalyticsOptsOpt, pmO, null);
    }

    public static BuiltLifecycleSubmodel buildHandoverDocumentationSubmodel(
        string smId,
        string projectName,
        string sourceSha256,
        FSharpList<HandoverDocumentInput> documents)
    {
        // Concept specs are registered before any element is built.
        ensureConceptSpecsRegistered();
        // zipFiles and usedIdShorts are handed to the mapper and read back afterwards; the idShort
        // set ignores case, so "Manual" and "manual" count as the same entry.
        var zipFiles = new List<Tuple<string, byte[]>>();
        var usedIdShorts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // MapIndexed passes each document with its zero-based position and runs eagerly, so
        // zipFiles is filled by the time it is converted below.
        var docEls = ListModule.MapIndexed<HandoverDocumentInput, JsonObject>(
            new DocumentEntryMapper(sourceSha256, zipFiles, usedIdShorts), documents);

        // rawSml strips the idShort from every mapped document entry, so the entries inside this
        // list carry none.
        var folder = rawSml("Documents", FSharpOption<string>.Some("Handover Documents"),
            "0173-1#02-ABI500#003",
            "0173-1#02-ABI500#003/0173-1#01-AHF579#003", "SubmodelElementCollection", null, docEls);

        // For projectName "LineA" and three documents, the description reads "IDTA 02004-2-0
        // Handover Documentation for LineA (3 documents, VDI 2770:2020)".
        var doc = new AasSubmodelDoc(
            smId,
            "HandoverDocumentation",
            FSharpOption<string>.Some("Handover Documentation"),
            "0173-1#01-AHF578#003",
            PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string,
                    Tuple<string, int>>(
                    "IDTA 02004-2-0 Handover Documentation for %s (%d documents, VDI 2770:2020)"))
                .Invoke(projectName).Invoke(documents.Length),
            Microsoft.FSharp.Collections.MapModule.Empty<string, string>(),
            FSharpList<AasElementNode>.Cons(wrapRaw(folder), FSharpList<AasElementNode>.Empty));

        // The returned record carries the converted JSON tree plus the package files gathered
        // while mapping, with the same semantic id used for the document.
        var tree = AasType2Model.submodelToIdtaJson(doc);
        return new BuiltLifecycleSubmodel("HandoverDocumentation", smId, "0173-1#01-AHF578#003", tree,
            SeqModule.ToList(zipFiles));
    }

    /// <summary>One maintenance step collection; the sequence-control reference is added only when a submodel id is given.</summary>
    internal static JsonObject BuildMaintenanceStepJson(FSharpOption<string> seqControlSmIdOpt,
        int stepNum, string titleEn, string titleKo, string descEn, string descKo,
        FSharpOption<string> targetWorkIdOpt, bool lotoReq, double estMin)
    {
        // An empty idShort makes rawSmc leave the step collection unnamed, suiting its place as an
        // element of an ordered list.
        const string smt = "";
        const string mli = "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceStep/1/0";
        // Elements are collected in the order they should appear: number, title, description, the
        // optional work id and reference, lockout flag, then duration.
        var body = default(ListCollector<JsonObject>);
        body.Add(rawProp("StepNumber", FSharpOption<string>.Some("Step Number"),
            "https://admin-shell.io/idta/MaintenanceInstructions/StepNumber/1/0", "xs:int", fmtInt(stepNum)));
        body.Add(rawMlp("StepTitle", FSharpOption<string>.Some("Step Title"),
            "https://admin-shell.io/idta/MaintenanceInstructions/StepTitle/1/0",
            FSharpList<Tuple<string, string>>.Cons(Tuple.Create("en", titleEn),
                FSharpList<Tuple<string, string>>.Cons(Tuple.Create("ko", titleKo),
                    FSharpList<Tuple<string, string>>.Empty))));
        body.Add(rawMlp("StepDescription", FSharpOption<string>.Some("Step Description"),
            "https://admin-shell.io/idta/MaintenanceInstructions/StepDescription/1/0",
            FSharpList<Tuple<string, string>>.Cons(Tuple.Create("en", descEn),
                FSharpList<Tuple<string, string>>.Cons(Tuple.Create("ko", descKo),
                    FSharpList<Tuple<string, string>>.Empty))));

        // TargetWorkId is added only when an id is given and it is not blank.
        if (targetWorkIdOpt != null
            && !string.IsNullOrWhiteSpace(targetWorkIdOpt.Value))
            body.Add(arbProp("TargetWorkId", "xs:string", targetWorkIdOpt.Value));

        // The reference points at a whole submodel by id, using a single key of type Submodel.
        if (seqControlSmIdOpt != null
            && !string.IsNullOrWhiteSpace(seqControlSmIdOpt.Value))
            body.Add(rawRef("TargetWorkRef", FSharpOption<string>.Some("Sequence Control Reference"),
                "https://admin-shell.io/idta/MaintenanceInstructions/TargetWorkRef/1/0",
                mkModelRefJson(FSharpList<Tuple<string, string>>.Cons(Tuple.Create("Submodel",
                        seqControlSmIdOpt.Value),
                    FSharpList<Tuple<string, string>>.Empty))));

        // Written as lowercase "true"/"false", the lexical form xs:boolean expects.
        body.Add(rawProp("SafetyLockoutRequired", FSharpOption<string>.Some("Safety Lockout Required"),
            "https://admin-shell.io/idta/MaintenanceInstructions/SafetyLockoutRequired/1/0", "xs:boolean",
            lotoReq ? "true" : "false"));
        body.Add(rawProp("EstimatedDurationMinutes",
            FSharpOption<string>.Some("Estimated Duration (min)"),
            "https://admin-shell.io/idta/MaintenanceInstructions/EstimatedDurationMinutes/1/0", "xs:double",
            fmtDouble(estMin)));

        return rawSmc(smt, FSharpOption<string>.None, mli, body.Close());
    }
}
