/*
 * Rebuilds DS2 text from an AAS environment JSON and checks names used in that rebuild. The public
 * entry points first require a `submodels` array and then hand off to shared core routines. Small
 * helpers read scalar values, find elements by idShort, strip bracketed index suffixes and map
 * data-type strings. ResolveDs2Source tries three sources in turn: the lite decoder, then
 * reconstruction, then a DSL source embedded in a submodel. A second path runs DS2 text forward
 * into an environment and back, and two counters sum declarations in a parsed document.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    /// <summary>
    /// Fails with the AAS-E422 code when the environment is null or has no `submodels` array.
    /// Otherwise the optional override name goes straight to the core reconstruction, which
    /// receives null as its third argument.
    /// </summary>
    internal static FSharpResult<string, Tuple<string, string>> reconstructDs2FromSequenceControlDataJsonWithProjectName(
        FSharpOption<string> overrideProjectNameOpt,
        JsonObject jEnv)
    {
        // The null test must come first, because `ContainsKey` would throw on a null environment.
        if (jEnv == null
            || !jEnv.ContainsKey("submodels")
            || jEnv["submodels"] == null
            || jEnv["submodels"] is not JsonArray)
        {
            return FSharpResult<string, Tuple<string, string>>.NewError(
                Tuple.Create(
                    "AAS-E422_NO_SEQUENCE_SUBMODEL",
                    "Environment에 submodels 배열이 없습니다."));
        }

        return reconstructDs2FromEnvironmentCore(overrideProjectNameOpt, jEnv, null);
    }

    /// <summary>
    /// Same as the override-aware variant, with the project name left as None so it comes from the
    /// environment.
    /// </summary>
    public static FSharpResult<string, Tuple<string, string>> reconstructDs2FromSequenceControlDataJson(JsonObject jEnv)
    {
        return reconstructDs2FromSequenceControlDataJsonWithProjectName(FSharpOption<string>.None, jEnv);
    }

    // Helper functions

    internal static string GetJsonValueText(System.Text.Json.Nodes.JsonObject? o, string k)
    {
        // Returns a string value as is and any other scalar as its JSON text, so a number 5 gives
        // "5" and true gives "true". A missing key, a JSON null, an object or an array all give
        // "".
        if (o != null && o.ContainsKey(k)
            && o[k] != null
            && o[k] is System.Text.Json.Nodes.JsonValue)
        {
            var v = o[k]!.AsValue();
            string s = "";
            // `TryGetValue<string>` fails for numbers and booleans, which then fall back to
            // `ToJsonString`.
            if (v.TryGetValue<string>(out s))
            {
                return s;
            }
            return o[k]!.ToJsonString();
        }
        return "";
    }

    /// <summary>
    /// Returns the first displayName entry that NonBlankTextExtractor accepts. A null result is the
    /// F# None, returned when there is no displayName array.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string>? GetDisplayName(System.Text.Json.Nodes.JsonObject o)
    {
        if (o != null && o.ContainsKey("displayName")
            && o["displayName"] != null
            && o["displayName"] is System.Text.Json.Nodes.JsonArray)
        {
            var da = o["displayName"]!.AsArray();
            // `TryPick` stops at the first Some, so later displayName entries are never examined.
            return Microsoft.FSharp.Collections.SeqModule.TryPick<System.Text.Json.Nodes.JsonNode, string>(NonBlankTextExtractor.Instance, da);
        }
        return null;
    }

    /// <summary>
    /// Returns the first array element that IdShortMatcher2 accepts, or None when nothing matches
    /// or the array is null.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject> FindElementByIdShort2(System.Text.Json.Nodes.JsonArray? elems, string idShort)
    {
        if (elems == null) return null;
        return Microsoft.FSharp.Collections.SeqModule.TryPick<System.Text.Json.Nodes.JsonNode, System.Text.Json.Nodes.JsonObject>(
            new IdShortMatcher2(idShort), elems);
    }

    /// <summary>
    /// Gives callers an array they can always iterate: either the element's existing `value` array
    /// or a new empty one when the option is None or `value` is not an array.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonArray GetValueArrayOrEmpty2(Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>? eoOpt)
    {
        if (eoOpt != null)
        {
            var o = eoOpt.Value;
            if (o.ContainsKey("value")
                && o["value"] != null
                && o["value"] is System.Text.Json.Nodes.JsonArray)
            {
                return o["value"]!.AsArray();
            }
        }
        return new System.Text.Json.Nodes.JsonArray();
    }

    /// <summary>
    /// Returns None when the element is missing, its `value` is not a scalar, or the text is blank.
    /// Otherwise it returns the text trimmed, so "  Station1 " becomes "Station1" and the number 3
    /// becomes "3".
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> GetTrimmedElementValue(System.Text.Json.Nodes.JsonArray? elems, string idShort)
    {
        Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>? objOpt = FindElementByIdShort2(elems, idShort);
        if (objOpt == null)
        {
            return null;
        }
        var o = objOpt.Value;
        if (o.ContainsKey("value")
            && o["value"] != null
            && o["value"] is System.Text.Json.Nodes.JsonValue)
        {
            string v = GetJsonValueText(o, "value");
            if (string.IsNullOrWhiteSpace(v))
            {
                return null;
            }
            return Microsoft.FSharp.Core.FSharpOption<string>.Some(v.Trim());
        }
        return null;
    }

    internal static string StripIndexSuffix2(string raw)
    {
        // Matches a bracket-free name followed by one bracketed run of digits, commas and spaces,
        // so "Cyl[0, 1]" becomes "Cyl". "Cyl[]", "a[b]" and "[1]" do not match and come back
        // unchanged.
        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(raw, "^([^\\[\\]]+)\\[[0-9,\\s]+\\]$");
        if (m.Success)
        {
            return m.Groups[1].Value;
        }
        return raw;
    }

    /// <summary>
    /// Appends to `errors` instead of stopping, so one name can collect SMT-E001, SMT-E002 and
    /// SMT-E003 together. Passing None for `seenOpt` skips the uniqueness check.
    /// </summary>
    internal static void ValidateNamingRules(List<Tuple<string, string>> errors, string kindLabel, string scopePath, Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.HashSet<string>>? seenOpt, string rawName)
    {
        string n = StripIndexSuffix2(rawName);
        // Builds the "scope.name" context from the stripped name; scope "Sys1" with raw "Cyl[0]"
        // gives "Sys1.Cyl".
        string ctx = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s.%s")).Invoke(scopePath).Invoke(n);
        if (!Melronor.Core.CoreEngine.isValidSmtIdent(n))
        {
            errors.Add(Tuple.Create("SMT-E001", Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string>>("[%s] %s name '%s' violates SMT unquoted Ident rule (ASCII/Hangul letter or '_' start; letters/Hangul/digits/'_' only; no '.', '-', spaces, or quotes).")).Invoke(ctx).Invoke(kindLabel).Invoke(n)));
        }
        if (Melronor.Core.CoreEngine.isSmtForbiddenKeyword(n))
        {
            errors.Add(Tuple.Create("SMT-E002", Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string>>("[%s] %s name '%s' collides case-insensitively with a forbidden structural prefix or IEC ST keyword.")).Invoke(ctx).Invoke(kindLabel).Invoke(n)));
        }
        if (seenOpt != null)
        {
            var seen = seenOpt.Value;
            // Uniqueness is tested on the raw name, so "Cyl[0]" and "Cyl[1]" do not collide.
            // Case-insensitivity comes from the comparer of the set the caller supplies, and `Add`
            // returns false for an existing entry.
            if (!seen.Add(rawName))
            {
                errors.Add(Tuple.Create("SMT-E003", Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string, string>>("[%s] Duplicate %s name '%s' (case-insensitive uniqueness required in scope '%s').")).Invoke(ctx).Invoke(kindLabel).Invoke(rawName).Invoke(scopePath)));
            }
        }
    }

    /// <summary>
    /// Order matters: the prefix tests run first, then "=" literals are classified, and anything
    /// else defaults to "bool". For example "boolean" gives bool, "DINT" gives int32, "=3.5" gives
    /// float32, "=\"x\"" gives string, "=7" gives int32 and "uint16" gives bool.
    /// </summary>
    internal static string MapDataTypeName(string rawVal)
    {
        string v = rawVal.Trim();
        if (v.StartsWith("bool", System.StringComparison.OrdinalIgnoreCase)) return "bool";
        if (v.StartsWith("int32", System.StringComparison.OrdinalIgnoreCase) || v.Equals("DINT", System.StringComparison.OrdinalIgnoreCase)) return "int32";
        if (v.StartsWith("float32", System.StringComparison.OrdinalIgnoreCase) || v.Equals("REAL", System.StringComparison.OrdinalIgnoreCase)) return "float32";
        if (v.StartsWith("string", System.StringComparison.OrdinalIgnoreCase)) return "string";
        // A leading "=" marks an initial-value literal whose type is inferred from its text.
        if (v.StartsWith("=", System.StringComparison.Ordinal))
        {
            string inner = v.Substring(1).Trim();
            if (inner.Equals("true", System.StringComparison.OrdinalIgnoreCase) || inner.Equals("false", System.StringComparison.OrdinalIgnoreCase)) return "bool";
            if (inner.StartsWith("\"", System.StringComparison.Ordinal)) return "string";
            if (inner.Contains(".")) return "float32";
            return "int32";
        }
        return "bool";
    }

    /// <summary>
    /// A missing `submodels` array yields a one-item error list coded SMT-E001. Otherwise
    /// array-based validation runs with None as its second argument.
    /// </summary>
    public static FSharpResult<Unit, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>> validateSequenceControlDataNaming(JsonObject jEnv)
    {
        if (jEnv == null
            || !jEnv.ContainsKey("submodels")
            || jEnv["submodels"] == null
            || jEnv["submodels"] is not JsonArray)
        {
            return FSharpResult<Unit, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>>
                .NewError(
                    Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Cons(
                        Tuple.Create("SMT-E001", "Environment에 submodels 배열이 없습니다."),
                        Microsoft.FSharp.Collections.FSharpList<Tuple<string, string>>.Empty));
        }
        return validateSequenceControlDataNamingFromArray(jEnv, null);
    }

    /// <summary>
    /// Returns None when the parse reports any error diagnostic, the project name is blank, or
    /// anything throws. Otherwise it returns the trimmed project name.
    /// </summary>
    internal static FSharpOption<string>? tryExtractParsedProjectNameOpt(string rawDs2)
    {
        try
        {
            // Drops a leading U+FEFF byte-order mark so the parser does not see it as text.
            string prettyDs2 = rawDs2.StartsWith("\uFEFF", StringComparison.Ordinal)
                ? rawDs2.Substring(1)
                : rawDs2;
            string textDs2 = normalizeLf(prettyDs2);
            var pair = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(textDs2);
            var sdfDoc = pair.Item1;
            var diags = pair.Item2;
            // Any diagnostic accepted by ErrorDiagnosticFilter1 makes the whole result None, even
            // if a document was produced.
            if (ListModule.Exists(ErrorDiagnosticFilter1.Instance, diags))
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(sdfDoc.Project.Name))
            {
                return null;
            }
            return FSharpOption<string>.Some(sdfDoc.Project.Name.Trim());
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Deterministic SCD reconstruction previewed from the given DS2 text (parse → IR → verification stub → promotion → hybrid env → reconstruct).
    /// Returns null if DS2 cannot be translated or reconstruction fails.
    /// </summary>
    internal static FSharpOption<string>? tryComputeExpectedScdReconstructionForDs2(string rawDs2)
    {
        try
        {
            string prettyDs2 = rawDs2.StartsWith("\uFEFF", StringComparison.Ordinal)
                ? rawDs2.Substring(1)
                : rawDs2;
            string textDs2 = normalizeLf(prettyDs2);
            var pair = Melronor.Core.CoreEngine.parseAndAnalyzeDs2(textDs2);
            var sdfDoc = pair.Item1;
            var diags = pair.Item2;
            if (ListModule.Exists(ErrorDiagnosticFilter2.Instance, diags))
            {
                return null;
            }

            // The stub report is built without running verification. The same instance feeds both
            // promotion and the environment builder, so they see the same inputs.
            var ir = Melronor.Ir.IrLowering.lowerSdfToIr(sdfDoc, 10);
            var stubReport = new Melronor.Runtime.VerificationReport(
                "NOT_RUN",
                FSharpOption<Melronor.Runtime.DivergenceRecord>.None,
                0,
                10,
                0,
                0,
                0.0,
                FSharpList<Melronor.Runtime.MutantResult>.Empty,
                FSharpList<Melronor.Runtime.ScanSnapshot>.Empty,
                FSharpList<Melronor.Runtime.ScanSnapshot>.Empty);
            var prom = SandboxPolicy.computeSandboxPromotion(ir, stubReport);
            var hybrid = AasType2Model.buildLeanHybridEnvironment(
                FSharpOption<Melronor.Core.SdfDocument>.Some(sdfDoc),
                ir,
                stubReport,
                prom,
                null,
                null,
                null,
                null,
                null,
                FSharpOption<string>.Some("COMPILED"),
                0,
                null,
                FSharpList<Tuple<string, string, string, string>>.Empty,
                false);
            // Submodels are Item3 followed by Item4, and the shell list is Item1 consed in front
            // of Item2. Both are serialised and reparsed so reconstruction works on the same JSON
            // shape an external environment would have.
            var submodels = ListModule.Append(hybrid.Item3, hybrid.Item4);
            var envDoc = FSharpList<AasShellDoc>.Cons(hybrid.Item1, hybrid.Item2);
            string envJson = AasType2Model.environmentToIdtaJson(envDoc, submodels);
            var jEnv = JsonNode.Parse(envJson)!.AsObject()!;
            // The parsed project name is passed as the override so the rebuilt DS2 carries the
            // source's name rather than one read from the environment.
            var rr = reconstructDs2FromSequenceControlDataJsonWithProjectName(
                FSharpOption<string>.Some(sdfDoc.Project.Name),
                jEnv);
            if (rr.IsOk)
            {
                // Only an Ok result yields Some; reconstruction errors and exceptions both return
                // None.
                return FSharpOption<string>.Some(rr.ResultValue);
            }
            return null;
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Requires a Some option, since `.Value` on None (null) throws; ResolveDs2SourceOrNull is the
    /// guarded entry. The first non-blank result among the three strategies wins.
    /// </summary>
    internal static FSharpOption<string>? ResolveDs2Source(FSharpOption<JsonObject>? primaryEnvJsonOpt, Unit unitVar)
    {
        var eOpt = primaryEnvJsonOpt;
        var e = eOpt.Value;
        // The lite decoder reads text, so the environment is serialised compactly before parsing.
        string envJsonText = e.ToJsonString(jsonCompactOpts);
        FSharpOption<string> exLite;
        try
        {
            // Any exception from the lite parse, decode or render is swallowed so the next
            // strategy can run.
            var jLite = Ds2AasSubmodel1.parseJVal(envJsonText);
            exLite = Microsoft.FSharp.Core.FSharpOption<string>.Some(Ds2AasSubmodel1.renderProjectToDs2(Ds2AasSubmodel1.decodeEnvironment(jLite)));
        }
        catch (System.Exception)
        {
            exLite = null;
        }
        if (exLite != null)
        {
            string liteDs2 = exLite.Value;
            // Blank lite output counts as a failure and falls through to reconstruction.
            if (!string.IsNullOrWhiteSpace(liteDs2))
            {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some(liteDs2);
            }
        }
        // No override here, so the project name comes from the environment itself.
        var rr = reconstructDs2FromSequenceControlDataJsonWithProjectName(FSharpOption<string>.None, e);
        if (rr.IsOk)
        {
            if (!string.IsNullOrWhiteSpace(rr.ResultValue))
            {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some(rr.ResultValue);
            }
        }
        // Last resort: the first submodel for which CanonicalDslSourceExtractor yields text.
        if (e.ContainsKey("submodels") && e["submodels"] != null && e["submodels"] is System.Text.Json.Nodes.JsonArray arr)
        {
            return Microsoft.FSharp.Collections.SeqModule.TryPick<JsonNode, string>(CanonicalDslSourceExtractor.Instance, arr.AsArray());
        }
        return null;
    }

    internal static FSharpOption<string>? ResolveDs2SourceOrNull(FSharpOption<JsonObject>? primaryEnvJsonOpt, Unit unitVar0)
    {
        if (primaryEnvJsonOpt != null)
        {
            return ResolveDs2Source(primaryEnvJsonOpt, null);
        }
        return null;
    }

    /// <summary>
    /// Sums each system's own links plus the links of each of its flows. Two systems, one with 2
    /// links and flows holding 1 and 3, the other with nothing, give 2 + 4 + 0 = 6. `TailOrNull`
    /// being null marks the empty F# list, so the loop stops when the current node is the empty
    /// one.
    /// </summary>
    internal static int CountLinks(Melronor.Core.SdfDocument sdfDoc)
    {
        var systems = sdfDoc.Project.Systems;
        FSharpList<Melronor.Core.SystemDecl> e0 = systems;
        if (e0.TailOrNull == null)
        {
            return 0;
        }
        else
        {
            int linkCount = 0;
            var e1 = systems;
            FSharpList<Melronor.Core.SystemDecl> tail = e1.TailOrNull!;
            while (tail != null)
            {
                var sys = e1.HeadOrDefault;
                int l0 = linkCount;
                int systemLinks = sys.Links.Length;
                FSharpList<Melronor.Core.FlowDecl> flowsList = sys.Flows;
                int flowLinks;
                if (flowsList.TailOrNull == null)
                {
                    flowLinks = 0;
                }
                else
                {
                    int local1 = 0;
                    FSharpList<Melronor.Core.FlowDecl> fl = flowsList;
                    FSharpList<Melronor.Core.FlowDecl> tail1 = fl.TailOrNull!;
                    while (tail1 != null)
                    {
                        var flo = fl.HeadOrDefault;
                        // This addition is checked and throws OverflowException on overflow, while
                        // `systemLinks + flowLinks` below is unchecked.
                        local1 = checked(local1 + flo.Links.Length);
                        fl = tail1;
                        tail1 = fl.TailOrNull;
                    }
                    flowLinks = local1;
                }
                linkCount = checked(l0 + unchecked(systemLinks + flowLinks));
                e1 = tail;
                tail = e1.TailOrNull;
            }
            return linkCount;
        }
    }

    /// <summary>
    /// Counts products and systems, then each system's variables, observes, apis, links and flows,
    /// then each flow's works and links. One product and one system with 2 variables, 1 api and one
    /// flow holding 3 works and 1 link give 1+1 + (2+1+1) + (3+1) = 10.
    /// </summary>
    internal static int CountElements(Melronor.Core.SdfDocument sdfDoc)
    {
        int productsAndSystems = sdfDoc.Project.Products.Length + sdfDoc.Project.Systems.Length;
        var systems = sdfDoc.Project.Systems;
        FSharpList<Melronor.Core.SystemDecl> e0 = systems;
        // With no systems only products contribute, because the systems length is 0.
        if (e0.TailOrNull == null)
        {
            return productsAndSystems;
        }
        else
        {
            int leaves = 0;
            var e1 = systems;
            FSharpList<Melronor.Core.SystemDecl> tail = e1.TailOrNull!;
            while (tail != null)
            {
                var sys = e1.HeadOrDefault;
                int l0 = leaves;
                int systemDirect = sys.Variables.Length + sys.Observes.Length + sys.Apis.Length + sys.Links.Length + sys.Flows.Length;
                FSharpList<Melronor.Core.FlowDecl> flowsList = sys.Flows;
                int flowInner;
                if (flowsList.TailOrNull == null)
                {
                    flowInner = 0;
                }
                else
                {
                    int local1 = 0;
                    FSharpList<Melronor.Core.FlowDecl> fl = flowsList;
                    FSharpList<Melronor.Core.FlowDecl> tail1 = fl.TailOrNull!;
                    while (tail1 != null)
                    {
                        var flo = fl.HeadOrDefault;
                        local1 = checked(local1 + unchecked(flo.Works.Length + flo.Links.Length));
                        fl = tail1;
                        tail1 = fl.TailOrNull;
                    }
                    flowInner = local1;
                }
                leaves = checked(l0 + unchecked(systemDirect + flowInner));
                e1 = tail;
                tail = e1.TailOrNull;
            }
            return productsAndSystems + leaves;
        }
    }
}
