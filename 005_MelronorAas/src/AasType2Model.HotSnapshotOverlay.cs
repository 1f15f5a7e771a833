/*
 * Flattens asset-administration element trees into name/value pairs, overlays a scan snapshot's
 * live values onto submodels, and turns XSD-typed scalar strings into JSON scalars.
 * overlayHotSnapshotOnSubmodel is the entry point for the overlay: binding submodels only get an
 * existing HotPlaneLatestScan entry refreshed, while SequenceControlData submodels either get that
 * refresh or have their structured children run through a scan mapper. AppendHotScanProperties
 * uses the key from ResolveFlowName to read phase, elapsed time, output and token values from the
 * snapshot, falling back to defaults. coerceScalarValueOnlyJson dispatches on the value type,
 * using IsSignedIntegerText and CreateBoundedIntegerNode for integers. Input that does not parse
 * or fit stays the original string.
 */
namespace Melronor.Aas;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class AasType2Model
{
    /// <summary>
    /// Appends to flatPairs in place and never removes duplicates, so the same key can appear more
    /// than once in traversal order. It descends only into the named containers checked below.
    /// </summary>
    internal static void CollectFlatPairs(List<Tuple<string, string>> flatPairs, AasElementNode el)
    {
        switch (el)
        {
            case AasElementNode.AasProp prop:
                {
                    string valueStr = prop._valueStr;
                    string idShort = prop._idShort;
                    // Properties named Sha256 are skipped, so the hash value never becomes a flat
                    // pair.
                    if (!string.Equals(idShort, "Sha256", StringComparison.Ordinal))
                    {
                        flatPairs.Add(new Tuple<string, string>(idShort, valueStr));
                    }
                    break;
                }
            case AasElementNode.AasFile file:
                {
                    string rfc8089Uri = file._rfc8089Uri;
                    string idShort = file._idShort;
                    FSharpOption<string> displayLabel = file._displayLabel;
                    // The URI is always recorded under the idShort. The steps below can add alias
                    // keys for the same URI.
                    flatPairs.Add(new Tuple<string, string>(idShort, rfc8089Uri));
                    // The prefix "DigitalFile_" is 12 characters long, so "DigitalFile_Plan" also
                    // adds "Plan". The Length > 12 guard stops a bare "DigitalFile_" from
                    // producing an empty key.
                    if (idShort.StartsWith("DigitalFile_", StringComparison.Ordinal) && idShort.Length > 12)
                    {
                        flatPairs.Add(new Tuple<string, string>(idShort.Substring(12), rfc8089Uri));
                    }
                    // An F# None option is represented as null, so null here means the file has no
                    // display label.
                    if (displayLabel != null)
                    {
                        string label = displayLabel.Value;
                        // The blank and equality checks use the untrimmed label, so a label such
                        // as " X " on an element with idShort "X" still adds a second "X" key
                        // after trimming.
                        if (!string.IsNullOrWhiteSpace(label) && !string.Equals(label, idShort, StringComparison.Ordinal))
                        {
                            flatPairs.Add(new Tuple<string, string>(label.Trim(), rfc8089Uri));
                        }
                    }
                    // Three fixed URIs also get fixed alias keys. Because this is an else-if
                    // chain, at most one of them is added per file.
                    if (string.Equals(rfc8089Uri, "/aasx/files/01_runtime_ir/exec_plan_v2.json", StringComparison.Ordinal))
                    {
                        flatPairs.Add(new Tuple<string, string>("ExecPlanV2Ref", rfc8089Uri));
                    }
                    else if (string.Equals(rfc8089Uri, "/aasx/files/01_runtime_ir/sealed_sdf.json", StringComparison.Ordinal))
                    {
                        flatPairs.Add(new Tuple<string, string>("SealedSdfRef", rfc8089Uri));
                    }
                    else if (string.Equals(rfc8089Uri, "/aasx/files/01_runtime_ir/plc-symbols.json", StringComparison.Ordinal))
                    {
                        flatPairs.Add(new Tuple<string, string>("PlcSymbolsRef", rfc8089Uri));
                    }
                    break;
                }
            case AasElementNode.AasSmc smc:
                {
                    string idShort = smc._idShort;
                    // Only these four collection names are descended into. Any other collection
                    // contributes nothing, including all of its children.
                    if (string.Equals(idShort, "ControlArtifacts", StringComparison.Ordinal)
                        || string.Equals(idShort, "SourceAndTwinArtifacts", StringComparison.Ordinal)
                        || string.Equals(idShort, "RuntimeIrAndProofs", StringComparison.Ordinal)
                        || string.Equals(idShort, "PlcAndHmiDeliverables", StringComparison.Ordinal))
                    {
                        foreach (AasElementNode child in smc._children)
                        {
                            CollectFlatPairs(flatPairs, child);
                        }
                    }
                    break;
                }
            case AasElementNode.AasSmcQual smcQual:
                {
                    string idShort = smcQual._idShort;
                    if (string.Equals(idShort, "ControlArtifacts", StringComparison.Ordinal)
                        || string.Equals(idShort, "SourceAndTwinArtifacts", StringComparison.Ordinal)
                        || string.Equals(idShort, "RuntimeIrAndProofs", StringComparison.Ordinal)
                        || string.Equals(idShort, "PlcAndHmiDeliverables", StringComparison.Ordinal))
                    {
                        foreach (AasElementNode child in smcQual._children)
                        {
                            CollectFlatPairs(flatPairs, child);
                        }
                    }
                    break;
                }
            case AasElementNode.AasSml sml:
                {
                    string idShort = sml._idShort;
                    // Lists use a narrower set of names than collections: ControlArtifacts is not
                    // included here.
                    if (string.Equals(idShort, "SourceAndTwinArtifacts", StringComparison.Ordinal)
                        || string.Equals(idShort, "RuntimeIrAndProofs", StringComparison.Ordinal)
                        || string.Equals(idShort, "PlcAndHmiDeliverables", StringComparison.Ordinal))
                    {
                        foreach (AasElementNode child in sml._children)
                        {
                            // Collections inside a list are unwrapped one level, and their
                            // children are collected directly. Passing such a collection to
                            // CollectFlatPairs would drop it unless its own idShort matched one of
                            // the container names.
                            switch (child)
                            {
                                case AasElementNode.AasSmc childSmc:
                                    foreach (AasElementNode grandChild in childSmc._children)
                                    {
                                        CollectFlatPairs(flatPairs, grandChild);
                                    }
                                    break;
                                case AasElementNode.AasSmcQual childSmcQual:
                                    foreach (AasElementNode grandChild in childSmcQual._children)
                                    {
                                        CollectFlatPairs(flatPairs, grandChild);
                                    }
                                    break;
                                // Non-collection list items are handled like any other element, so
                                // a property placed directly in the list still yields a pair.
                                default:
                                    CollectFlatPairs(flatPairs, child);
                                    break;
                            }
                        }
                    }
                    break;
                }
            case AasElementNode.AasRawJson rawJson:
                {
                    JsonObject rawObj = rawJson._rawObj;
                    string idShort = rawJson._idShort;
                    // Raw JSON counts only when its modelType is the string "Property" and it is
                    // not the Sha256 entry.
                    bool isProperty =
                        !string.Equals(idShort, "Sha256", StringComparison.Ordinal)
                        && rawObj.ContainsKey("modelType")
                        && rawObj["modelType"] != null
                        && string.Equals(rawObj["modelType"].GetValue<string>(), "Property", StringComparison.Ordinal);
                    if (isProperty && rawObj.ContainsKey("value") && rawObj["value"] != null)
                    {
                        // JsonNode.GetValue<string> throws when the value is not a JSON string,
                        // for example a number. The catch turns that into skipping the entry.
                        try
                        {
                            flatPairs.Add(new Tuple<string, string>(idShort, rawObj["value"].GetValue<string>()));
                        }
                        catch (Exception)
                        {
                            // value conversion failure is a no-op
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Resolve optional hot <c>Scan</c>/<c>Tokens</c> lookup keys for a work unit.
    /// Tries flow-qualified then unqualified <c>{System}.{Unit}</c> / bare unit name.
    /// When no candidate is found in <paramref name="snap"/>, the first candidate is returned.
    /// </summary>
    internal static FSharpOption<string> ResolveFlowName(ScanSnapshot snap, string sysName, FSharpOption<string> flowNameOpt, FSharpList<AasElementNode> wChildren)
    {
        // ListCollector accumulates candidates in insertion order and produces an F# list on
        // Close. Its order decides which key wins.
        ListCollector<string> candidates = default;
        // A value picked from the children by TagValuePicker is returned immediately, without
        // consulting the snapshot.
        FSharpOption<string> canonicalOpt = ListModule.TryPick<AasElementNode, string>(TagValuePicker.Instance, wChildren);
        if (canonicalOpt != null)
        {
            return FSharpOption<string>.Some(canonicalOpt.Value);
        }
        // With no fallback name either, the method returns None, and AppendHotScanProperties then
        // leaves the children unchanged.
        FSharpOption<string> unitNameOpt = ListModule.TryPick<AasElementNode, string>(FallbackNamePicker.Instance, wChildren);
        if (unitNameOpt == null)
        {
            return null;
        }
        string unitName = unitNameOpt.Value;
        if (flowNameOpt != null)
        {
            string flowPart = flowNameOpt.Value;
            // Flow-qualified candidates are added only for a non-blank flow other than
            // "SystemScope". Otherwise only the system-qualified and bare names are tried.
            if (!string.IsNullOrWhiteSpace(flowPart) && !string.Equals(flowPart, "SystemScope", StringComparison.Ordinal))
            {
                PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>
                    threePartFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s");
                // Worked order: system "S", flow "F", unit "U" give the candidates "S.F.U", "F.U",
                // "S.U", "U". Without a usable flow, the list is "S.U", "U".
                candidates.Add(FSharpFunc<string, string>.InvokeFast<string, string>(
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(threePartFormat),
                        sysName, flowPart, unitName));
                PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>
                    flowFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s");
                candidates.Add(FSharpFunc<string, string>.InvokeFast<string>(
                        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(flowFormat),
                        flowPart, unitName));
            }
        }
        PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>
            systemFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s");
        candidates.Add(FSharpFunc<string, string>.InvokeFast<string>(
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(systemFormat),
                sysName, unitName));
        candidates.Add(unitName);
        FSharpList<string> candidateList = candidates.Close();
        // The first candidate, in list order, that the snapshot predicate accepts wins over later
        // ones.
        FSharpOption<string> found = ListModule.TryFind<string>(new IsKnownPhaseOrOutput(snap), candidateList);
        // The head is "S.F.U" when flow-qualified, otherwise "S.U". The list is never empty,
        // because the unit name is always added.
        FSharpOption<string> first = ListModule.TryHead<string>(candidateList);
        if (found != null)
        {
            return found;
        }
        return first;
    }

    /// <summary>
    /// Populate <c>Phase</c> / <c>ElapsedTime</c> / <c>OutputActive</c> / <c>TokenRootId</c> on leaf units
    /// from the <c>ScanSnapshot</c>, adding the properties that the children do not carry yet.
    /// </summary>
    internal static FSharpList<AasElementNode> AppendHotScanProperties(ScanSnapshot snap, string sysName, FSharpOption<string> flowNameOpt, FSharpList<AasElementNode> wChildren)
    {
        // Collects the properties that the children lack, appended after the mapped children.
        ListCollector<AasElementNode> extras = default;
        FSharpOption<string> scanKeyOpt = ResolveFlowName(snap, sysName, flowNameOpt, wChildren);
        if (scanKeyOpt == null)
        {
            return wChildren;
        }
        string scan = scanKeyOpt.Value;
        // Each lookup falls back on its own: phase to "Ready", elapsed time to 0, output to false,
        // token to 0. A key absent from every map still produces a full set of default values.
        FSharpOption<string> phaseOpt = MapModule.TryFind<string, string>(scan, snap.Phases);
        string phase = phaseOpt != null ? phaseOpt.Value : "Ready";
        FSharpOption<int> elapsedOpt = MapModule.TryFind<string, int>(scan, snap.ElapsedMs);
        int elapsedMs = elapsedOpt != null ? elapsedOpt.Value : 0;
        FSharpOption<bool> outputOpt = MapModule.TryFind<string, bool>(scan, snap.Outputs);
        bool outputActive = outputOpt != null ? outputOpt.Value : false;
        FSharpOption<int> tokenOpt = MapModule.TryFind<string, int>(scan, snap.Tokens);
        int tokenRootId = tokenOpt != null ? tokenOpt.Value : 0;
        // These shared mutable cells start false and are passed to HotValueMarker. They are read
        // only after ListModule.Map has run, so any flag the mapper sets during mapping suppresses
        // the matching extra property.
        FSharpRef<bool> hasPhase = new FSharpRef<bool>(false);
        FSharpRef<bool> hasElapsed = new FSharpRef<bool>(false);
        FSharpRef<bool> hasOutput = new FSharpRef<bool>(false);
        FSharpRef<bool> hasToken = new FSharpRef<bool>(false);
        // ListModule.Map is eager, so every child has been visited before the flags are checked.
        FSharpList<AasElementNode> mapped = ListModule.Map<AasElementNode, AasElementNode>(new HotValueMarker(phase, elapsedMs, outputActive, tokenRootId, hasPhase, hasElapsed, hasOutput, hasToken), wChildren);
        if (!hasPhase.contents)
        {
            extras.Add(hotStr("Phase", null, phase));
        }
        if (!hasElapsed.contents)
        {
            extras.Add(hotInt("ElapsedTime", null, elapsedMs));
        }
        if (!hasOutput.contents)
        {
            extras.Add(hotBool("OutputActive", null, outputActive));
        }
        if (!hasToken.contents)
        {
            extras.Add(hotInt("TokenRootId", null, tokenRootId));
        }
        // Extras follow the existing children in the fixed order Phase, ElapsedTime, OutputActive,
        // TokenRootId.
        return Operators.op_Append<AasElementNode>(mapped, extras.Close());
    }

    /// <summary>
    /// Returns the first value that FlowNameFinder picks from the children, or None when no child
    /// yields one.
    /// </summary>
    internal static FSharpOption<string> FindSystemName(FSharpList<AasElementNode> ch)
    {
        return ListModule.TryPick<AasElementNode, string>(FlowNameFinder.Instance, ch);
    }

    /// <summary>
    /// Captures the snapshot, system name and optional flow so the result can be passed directly to
    /// ListModule.Map.
    /// </summary>
    internal static FSharpFunc<AasElementNode, AasElementNode> CreateScanMapper(ScanSnapshot snap, string sysName, FSharpOption<string> flowNameOpt)
    {
        return new ScanElementMapper(snap, sysName, flowNameOpt);
    }

    /// <summary>
    /// Handles everything that is not a binding submodel. Submodels whose idShort is not
    /// SequenceControlData come back unchanged.
    /// </summary>
    internal static AasSubmodelDoc ApplySequenceControlDefaults(AasSubmodelDoc sm, ScanSnapshot snap, Unit unitVar)
    {
        // The plain case needs all three conditions: the idShort matches, the id lacks ":system:",
        // and the flat elements already hold a HotPlaneLatestScan key.
        bool isPlainSequenceWithScan = string.Equals(sm.idShortValue, "SequenceControlData", StringComparison.Ordinal)
            && !sm.idValue.Contains(":system:", StringComparison.Ordinal)
            && MapModule.ContainsKey<string, string>("HotPlaneLatestScan", sm.elementsValue);
        if (isPlainSequenceWithScan)
        {
            // Invariant culture keeps the scan counter free of locale-specific digit grouping or
            // signs.
            string scanText = snap.Scan.ToString(CultureInfo.InvariantCulture);
            // Map.Add replaces the existing entry, so only the value changes.
            // syncFlatPropsIntoStructured then runs on the rebuilt document.
            return syncFlatPropsIntoStructured(new AasSubmodelDoc(sm.idValue, sm.idShortValue, sm.displayNameValue, sm.semanticIdValue, sm.summaryValue, MapModule.Add<string, string>("HotPlaneLatestScan", scanText, sm.elementsValue), sm.structuredElementsValue));
        }
        if (string.Equals(sm.idShortValue, "SequenceControlData", StringComparison.Ordinal))
        {
            // The sequence name comes from the flat SystemName entry first, then from the
            // structured elements, and otherwise defaults to "Main".
            FSharpOption<string> systemNameOpt = MapModule.TryFind<string, string>("SystemName", sm.elementsValue);
            if (systemNameOpt == null)
            {
                systemNameOpt = ListModule.TryPick<AasElementNode, string>(SystemNameElementPicker.Instance, sm.structuredElementsValue);
            }
            string sequenceName = systemNameOpt != null ? systemNameOpt.Value : "Main";
            // No flow is passed here, so the mapper is built from the snapshot and system name
            // alone.
            FSharpFunc<AasElementNode, AasElementNode> mapper = CreateScanMapper(snap, sequenceName, null);
            FSharpList<AasElementNode> patchedChildren = ListModule.Map<AasElementNode, AasElementNode>(mapper, sm.structuredElementsValue);
            // Only the structured children are replaced; the flat elements map is carried over
            // as-is.
            return new AasSubmodelDoc(sm.idValue, sm.idShortValue, sm.displayNameValue, sm.semanticIdValue, sm.summaryValue, sm.elementsValue, patchedChildren);
        }
        return sm;
    }

    public static AasSubmodelDoc overlayHotSnapshotOnSubmodel(FSharpOption<ScanSnapshot> snapOpt, AasSubmodelDoc sm)
    {
        // Without a snapshot there is nothing to overlay, and the submodel is returned unchanged.
        if (snapOpt == null)
        {
            return sm;
        }
        ScanSnapshot snap = snapOpt.Value;
        bool isBindingSubmodel = string.Equals(sm.idShortValue, "OpcUaAndIoBinding", StringComparison.Ordinal)
            || string.Equals(sm.idShortValue, "SM_03_OpcUaAndIoBinding", StringComparison.Ordinal)
            || string.Equals(sm.idShortValue, "AssetInterfacesMappingConfiguration", StringComparison.Ordinal);
        // Binding submodels only refresh a HotPlaneLatestScan entry that already exists. The entry
        // is never added here, and their structured children are not mapped.
        if (isBindingSubmodel)
        {
            if (MapModule.ContainsKey<string, string>("HotPlaneLatestScan", sm.elementsValue))
            {
                string scanText = snap.Scan.ToString(CultureInfo.InvariantCulture);
                return syncFlatPropsIntoStructured(new AasSubmodelDoc(sm.idValue, sm.idShortValue, sm.displayNameValue, sm.semanticIdValue, sm.summaryValue, MapModule.Add<string, string>("HotPlaneLatestScan", scanText, sm.elementsValue), sm.structuredElementsValue));
            }
            return sm;
        }
        // All other submodels go through the SequenceControlData handling, which returns
        // non-matching ones unchanged.
        return ApplySequenceControlDefaults(sm, snap, null);
    }

    /// <summary>
    /// Accepts one optional leading sign followed by at least one ASCII digit. For example, "+12"
    /// and "-7" pass, while "", "-", "1 2" and " 5" fail. Callers must therefore pass text that is
    /// already trimmed.
    /// </summary>
    internal static bool IsSignedIntegerText(string txt)
    {
        if (string.IsNullOrEmpty(txt))
        {
            return false;
        }
        char c0 = txt[0];
        // start is the index of the first digit. A lone sign makes start equal to the length and
        // fails below.
        int start = c0 == '+' || c0 == '-' ? 1 : 0;
        if (start >= txt.Length)
        {
            return false;
        }
        bool allDigits = true;
        for (int i = start; i <= txt.Length - 1; i++)
        {
            if (!char.IsAsciiDigit(txt[i]))
            {
                allDigits = false;
            }
        }
        return allDigits;
    }

    internal static JsonNode CreateBoundedIntegerNode(string vtStr, string s, string trimmed, Unit unitVar)
    {
        // Exact range per vt: byte=8, short=16, int=32 bits. A value outside the range returns the
        // raw string rather than widening.
        if (long.TryParse(trimmed, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long n))
        {
            // The type is trimmed again because the caller passes the original valueType string
            // rather than its trimmed copy.
            string valueType = vtStr.Trim();
            bool fits;
            // Worked case: xs:byte with "200" parses to 200, which is above 127, so the untrimmed
            // raw string is returned.
            if (string.Equals(valueType, "xs:byte", StringComparison.Ordinal))
            {
                fits = n >= -128L && n <= 127L;
            }
            else if (string.Equals(valueType, "xs:short", StringComparison.Ordinal))
            {
                fits = n >= -32768L && n <= 32767L;
            }
            else if (string.Equals(valueType, "xs:int", StringComparison.Ordinal))
            {
                fits = n >= -2147483648L && n <= 2147483647L;
            }
            else if (string.Equals(valueType, "xs:unsignedByte", StringComparison.Ordinal))
            {
                fits = n >= 0L && n <= 255L;
            }
            else if (string.Equals(valueType, "xs:unsignedShort", StringComparison.Ordinal))
            {
                fits = n >= 0L && n <= 65535L;
            }
            else if (string.Equals(valueType, "xs:unsignedInt", StringComparison.Ordinal))
            {
                fits = n >= 0L && n <= 4294967295L;
            }
            else if (string.Equals(valueType, "xs:positiveInteger", StringComparison.Ordinal))
            {
                fits = n >= 1L;
            }
            else if (string.Equals(valueType, "xs:nonNegativeInteger", StringComparison.Ordinal))
            {
                fits = n >= 0L;
            }
            else if (string.Equals(valueType, "xs:negativeInteger", StringComparison.Ordinal))
            {
                fits = n <= -1L;
            }
            else if (string.Equals(valueType, "xs:nonPositiveInteger", StringComparison.Ordinal))
            {
                fits = n <= 0L;
            }
            else
            {
                // xs:long, xs:integer and any other type land here. Every value long.TryParse
                // accepts fits, while text beyond the long range already failed parsing above and
                // stays a string.
                fits = true;
            }
            if (fits)
            {
                return JsonValue.Create(n == 0L ? 0L : n);
            }
            else
            { return JsonValue.Create(s); }
        }
        else
        { return JsonValue.Create(s); }
    }

    /// <summary>
    /// Numeric / scalar coercion from XSD <c>valueType</c> to JSON scalars.
    /// Non-finite doubles stay string; huge unsigned stays string.
    /// </summary>
    public static JsonNode coerceScalarValueOnlyJson(string vtStr, string rawVal)
    {
        // A null value becomes "", and a null type becomes "xs:string", which falls through to the
        // final string return.
        string s = rawVal == null ? "" : rawVal;
        string trimmed = s.Trim();
        string vt = vtStr == null ? "xs:string" : vtStr.Trim();
        if (string.Equals(vt, "xs:boolean", StringComparison.Ordinal))
        {
            // Matching is exact and case-sensitive: only "true", "1", "false" and "0" convert, so
            // "True" stays a string.
            if (string.Equals(trimmed, "true", StringComparison.Ordinal) || string.Equals(trimmed, "1", StringComparison.Ordinal))
            {
                return JsonValue.Create(true);
            }
            if (string.Equals(trimmed, "false", StringComparison.Ordinal) || string.Equals(trimmed, "0", StringComparison.Ordinal))
            {
                return JsonValue.Create(false);
            }
            // Unrecognised booleans keep the untrimmed original text, as all string fallbacks in
            // this method do.
            return JsonValue.Create(s);
        }
        if (string.Equals(vt, "xs:unsignedLong", StringComparison.Ordinal))
        {
            // xs:unsignedLong is parsed as ulong, so values above long.MaxValue still become
            // numbers. For example, "+5" becomes 5 after the sign is stripped.
            if (IsSignedIntegerText(trimmed) && !trimmed.StartsWith("-", StringComparison.Ordinal))
            {
                string digits = trimmed.StartsWith("+", StringComparison.Ordinal) ? trimmed.Substring(1) : trimmed;
                // NumberStyles.None accepts digits only. Parsing can fail here only when the value
                // overflows the ulong range.
                if (ulong.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out ulong n))
                {
                    return JsonValue.Create(n);
                }
                return JsonValue.Create(s);
            }
            // "-0" is the one negative-looking text accepted, and it is mapped to 0. Every other
            // negative stays a string.
            if (string.Equals(trimmed, "-0", StringComparison.Ordinal))
            {
                return JsonValue.Create(0UL);
            }
            return JsonValue.Create(s);
        }
        bool isIntegerType = string.Equals(vt, "xs:byte", StringComparison.Ordinal)
            || string.Equals(vt, "xs:short", StringComparison.Ordinal)
            || string.Equals(vt, "xs:int", StringComparison.Ordinal)
            || string.Equals(vt, "xs:long", StringComparison.Ordinal)
            || string.Equals(vt, "xs:integer", StringComparison.Ordinal)
            || string.Equals(vt, "xs:unsignedByte", StringComparison.Ordinal)
            || string.Equals(vt, "xs:unsignedShort", StringComparison.Ordinal)
            || string.Equals(vt, "xs:unsignedInt", StringComparison.Ordinal)
            || string.Equals(vt, "xs:positiveInteger", StringComparison.Ordinal)
            || string.Equals(vt, "xs:nonNegativeInteger", StringComparison.Ordinal)
            || string.Equals(vt, "xs:negativeInteger", StringComparison.Ordinal)
            || string.Equals(vt, "xs:nonPositiveInteger", StringComparison.Ordinal);
        if (isIntegerType)
        {
            // Integer text that fails the sign-and-digits shape, such as "1.0" or "1e3", stays a
            // string rather than being rounded.
            if (IsSignedIntegerText(trimmed))
            {
                return CreateBoundedIntegerNode(vtStr, s, trimmed, null);
            }
            return JsonValue.Create(s);
        }
        bool isFloatType = string.Equals(vt, "xs:float", StringComparison.Ordinal)
            || string.Equals(vt, "xs:double", StringComparison.Ordinal)
            || string.Equals(vt, "xs:decimal", StringComparison.Ordinal);
        if (isFloatType)
        {
            // NumberStyles.Float accepts a sign, a decimal point and an exponent, so "1.5e3"
            // becomes 1500. "NaN" and "Infinity" parse but fail IsFinite below, so they stay
            // strings.
            if (double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                if (double.IsFinite(d) && trimmed.Length > 0)
                {
                    // -0.0 equals 0.0, so a parsed negative zero is written as 0.0 instead of
                    // -0.0.
                    return JsonValue.Create(d == 0.0 ? 0.0 : d);
                }
            }
            return JsonValue.Create(s);
        }
        // Every other value type, including xs:string and date or time types, keeps the untrimmed
        // original text.
        return JsonValue.Create(s);
    }
}
