/*
 * Builds the PLCopen export's JSON symbol table and cross-checks a compiled source map against the
 * exported XML. symbolsJson writes the project header, copies program fields from a successful
 * compile, then builds lookup maps once (works by id and qualified id, channels by symbol,
 * compiled variables by name, source-map entries by rung) and hands them to PlcVarSymbolMapper and
 * ChannelJsonMapper, which call symbolJson and channelJson once per variable or channel.
 * verifySourceMapCrossReference loads the XML, collects its network ids and localIds, and reports
 * every mismatch in both directions. The nested FSharpFunc subclasses are the closures passed to
 * the F# List, Seq and Map functions; the JSON option properties read and write shared
 * JsonSettings statics.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using ExportConstants;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class PlcOpenSymbolTable
    {
        /// <summary>
        /// Placeholder written as physicalAddress for symbols that have no address; its value comes
        /// from JsonSettings.UnboundText.
        /// </summary>
        public static string unboundAddress
        {
            get
            {
                return JsonSettings.UnboundText;
            }
        }

        /// <summary>
        /// Serializer options used by sourceMapJson; resolves to JsonSettings.CompactJsonOptions.
        /// </summary>
        internal static JsonSerializerOptions hostJsonOptions
        {
            get
            {
                return JsonSettings.CompactJsonOptions;
            }
        }

        /// <summary>
        /// Reads and writes JsonSettings.DefaultJsonOptions, not JsonSettings.CompactJsonOptions,
        /// so the setter replaces a shared static that every reader of that setting sees.
        /// </summary>
        internal static JsonSerializerOptions CompactJsonOptions
        {
            get
            {
                return JsonSettings.DefaultJsonOptions;
            }
            set
            {
                JsonSettings.DefaultJsonOptions = value;
            }
        }

        /// <summary>
        /// Options for the final symbols document in symbolsJson; resolves to
        /// JsonSettings.IndentedJsonOptions.
        /// </summary>
        internal static JsonSerializerOptions indentedJsonOptions
        {
            get
            {
                return JsonSettings.IndentedJsonOptions;
            }
        }

        /// <summary>
        /// Reads and writes JsonSettings.FallbackJsonOptions; the setter changes shared state for
        /// all callers.
        /// </summary>
        internal static JsonSerializerOptions DefaultJsonOptions
        {
            get
            {
                return JsonSettings.FallbackJsonOptions;
            }
            set
            {
                JsonSettings.FallbackJsonOptions = value;
            }
        }

        /// <summary>
        /// Culture used by scalarText so number text does not depend on the current thread culture
        /// (for example, a comma decimal separator).
        /// </summary>
        internal static CultureInfo InvariantCulture
        {
            get
            {
                return JsonSettings.InvariantCulture;
            }
        }

        /// <summary>
        /// Null becomes "" so the property always holds a JSON string node; JsonValue.Create with a
        /// null string would give no node at all.
        /// </summary>
        internal static JsonNode text(string value)
        {
            string value2 = value;
            if (value == null)
            {
                value2 = "";
            }
            JsonNodeOptions? options = null;
            return JsonValue.Create(value2, options);
        }

        internal static JsonNode number(int value)
        {
            JsonNodeOptions? options = null;
            return JsonValue.Create(value, options);
        }

        /// <summary>
        /// Returns the compile's sourceMap as compact JSON when the compile succeeded and a
        /// sourceMap node exists; in every other case, including an explicit JSON null, it returns
        /// the empty array text "[]".
        /// </summary>
        public static string sourceMapJson(JsonObject compiled)
        {
            if (PlcOpenStEmitter.isCompiledOk(compiled))
            {
                JsonNode item = ((JsonNode)compiled)["sourceMap"];
                bool flag;
                // The JsonNode indexer yields null both for a missing key and for a JSON null
                // value, so both count as absent here.
                if ((object)item == null)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
                if (!flag)
                {
                    // Any CRLF in the serialized text becomes LF, so the result is the same on
                    // every platform.
                    return ((JsonNode)compiled)["sourceMap"].ToJsonString(hostJsonOptions).Replace("\r\n", "\n");
                }
            }
            return "[]";
        }

        /// <summary>
        /// Cross-checks the compiled source map against the TC6 bytes: every entry names a network
        /// that the document maps and localIds that the document holds, and every mapped network
        /// has an entry. Ok carries the number of source-map entries.
        /// </summary>
        public static FSharpResult<int, FSharpList<string>> verifySourceMapCrossReference(string sourceMapJson, byte[] xmlBytes)
        {
            // A document that fails to load short-circuits with a single error, and no source-map
            // checks run.
            FSharpResult<XDocument, string> loaded = XmlSchemaVerifier.loadDocument(xmlBytes);
            if (loaded.IsError)
            {
                return FSharpResult<int, FSharpList<string>>.NewError(ListModule.Singleton(loaded.ErrorValue));
            }
            XDocument document = loaded.ResultValue;
            // networkId attribute values of every element named PlcOpenDefaults2.MappingName;
            // elements without that attribute are skipped, and the set removes duplicates.
            FSharpSet<string> networkIds = new FSharpSet<string>(SeqModule.Choose(NetworkIdSelectorFunc.Instance, document.Descendants(PlcOpenDefaults2.MappingName)));
            // Every localId attribute on any element in the whole document, compared as plain
            // text; the set removes duplicates.
            FSharpSet<string> localIds = new FSharpSet<string>(SeqModule.Map(XAttributeValueFunc.Instance, SeqModule.Collect<XElement, IEnumerable<XAttribute>, XAttribute>(LocalIdAttributesFunc.Instance, document.Descendants())));
            JsonArray entries;
            try
            {
                // Valid JSON that is not an array, such as an object or the literal null, makes
                // the cast yield null; the check below handles that.
                entries = JsonNode.Parse(sourceMapJson) as JsonArray;
            }
            catch (JsonException ex)
            {
                return FSharpResult<int, FSharpList<string>>.NewError(ListModule.Singleton("sourceMap is not valid JSON: " + ex.Message));
            }
            if (entries == null)
            {
                return FSharpResult<int, FSharpList<string>>.NewError(ListModule.Singleton("sourceMap is not a JSON array."));
            }
            // Non-object array members are dropped here without an error, so they are neither
            // checked nor counted in the Ok result.
            FSharpList<JsonObject> items = SeqModule.ToList(SeqModule.Choose(AsJsonObjectFunc.Instance, entries));
            // Curried formatter taking the network id and then the localId, for example "N1:
            // localId 7 is not in the TC6 document".
            FSharpFunc<string, FSharpFunc<string, string>> missingLocalId = new CurriedStringFunc(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s: localId %s is not in the TC6 document")));
            FSharpFunc<JsonObject, FSharpOption<string>> readNetworkId = ReadStringProperty("networkId");
            List<string> errors = new List<string>();
            // Records every network an entry names, even one missing from the document, so the
            // loop after this one only has to find document networks that no entry covers.
            HashSet<string> mapped = new HashSet<string>(StringComparer.Ordinal);
            foreach (JsonObject item in items)
            {
                FSharpOption<string> networkId = readNetworkId.Invoke(item);
                // An entry without networkId adds one error, skips its localId checks and does not
                // count as covering any network.
                if (networkId == null)
                {
                    errors.Add("sourceMap entry without networkId");
                    continue;
                }
                mapped.Add(networkId.Value);
                if (!networkIds.Contains(networkId.Value))
                {
                    errors.Add(networkId.Value + ": network is not in the TC6 document");
                }
                // When localIds is absent or is not an array, no localId checks run for this
                // entry.
                if (((JsonNode)item)["localIds"] is JsonArray ids)
                {
                    foreach (JsonNode id in ids)
                    {
                        // String values are taken raw, and other values use their JSON text: the
                        // number 7 becomes "7" and matches localId="7", but 7.0 becomes "7.0" and
                        // does not. A null element becomes "" and is looked up as that.
                        string idText = id == null ? "" : (id.GetValueKind() == JsonValueKind.String ? id.GetValue<string>() : id.ToJsonString());
                        if (!localIds.Contains(idText))
                        {
                            errors.Add(FSharpFunc<string, string>.InvokeFast(missingLocalId, networkId.Value, idText));
                        }
                    }
                }
            }
            // FSharpSet enumerates in sorted order, so these coverage errors come after all entry
            // errors, sorted by network id.
            foreach (string networkId in networkIds)
            {
                if (!mapped.Contains(networkId))
                {
                    errors.Add(networkId + ": TC6 network has no sourceMap entry");
                }
            }
            // Collects every error rather than stopping at the first; Ok carries the count of
            // object entries, including entries that had no networkId.
            return errors.Count == 0
                ? FSharpResult<int, FSharpList<string>>.NewOk(items.Length)
                : FSharpResult<int, FSharpList<string>>.NewError(ListModule.OfSeq(errors));
        }

        /// <summary>The IR's per-work IO binding plan, one object per work.</summary>
        internal static JsonNode legacyWorkSymbols(ControlProjectIr ir)
        {
            // Each IoBindingEntry becomes one object through IoBindingEntryJsonMapper, in plan
            // order; blank addresses become null nodes.
            return EngineeringCommon.array(ListModule.Map<IoBindingEntry, JsonNode>(IoBindingEntryJsonMapper.Instance, ir.IoBindingPlan));
        }

        /// <summary>
        /// Renders a ScalarValue as IEC-style literal text, switching on the union tag; any tag not
        /// listed falls through to the Boolean case below.
        /// </summary>
        public static string scalarText(ScalarValue value)
        {
            switch (value.Tag)
            {
                case 1:
                    {
                        ScalarValue.IntegerValue integerValue = (ScalarValue.IntegerValue)value;
                        int item2 = integerValue.Item;
                        return item2.ToString(InvariantCulture);
                    }
                case 2:
                    {
                        ScalarValue.RealValue realValue = (ScalarValue.RealValue)value;
                        float item = realValue.Item;
                        // "R" gives round-trip text. ".0" is added only when the text has no point
                        // and no exponent: 3f gives "3.0", -3f gives "-3.0", 1.5f stays "1.5", and
                        // 1E+20 stays as it is.
                        string text = item.ToString("R", InvariantCulture);
                        if (text.Contains('.') || text.Contains('E') || text.Contains('e'))
                        {
                            return text;
                        }
                        return text + ".0";
                    }
                case 3:
                    {
                        ScalarValue.LRealValue lRealValue = (ScalarValue.LRealValue)value;
                        double item3 = lRealValue.Item;
                        string text2 = item3.ToString("R", InvariantCulture);
                        string text3;
                        if (text2.Contains('.') || text2.Contains('E') || text2.Contains('e'))
                        {
                            text3 = text2;
                        }
                        else
                        {
                            text3 = text2 + ".0";
                        }
                        // LREAL values get an explicit type prefix, so 2.0 renders as "LREAL#2.0"
                        // and 0.25 as "LREAL#0.25".
                        return "LREAL#" + text3;
                    }
                case 4:
                    {
                        ScalarValue.StringValue stringValue = (ScalarValue.StringValue)value;
                        // The string is wrapped in double quotes as it stands.
                        return "\"" + stringValue.Item + "\"";
                    }
                case 5:
                    return "UNMEASURED";
                case 6:
                    return "NOT_APPLICABLE";
            }
            // Reached for the Boolean tag and for any tag the switch does not name.
            ScalarValue.BooleanValue booleanValue = (ScalarValue.BooleanValue)value;
            if (booleanValue.Item)
            {
                return "TRUE";
            }
            return "FALSE";
        }

        /// <summary>
        /// Maps a scalar kind to its IEC type name; the Boolean tag and any unlisted tag give
        /// "BOOL".
        /// </summary>
        internal static string kindText(ScalarKind kind)
        {
            switch (kind.Tag)
            {
                case 1:
                    return "DINT";
                case 2:
                    return "REAL";
                case 3:
                    return "LREAL";
                case 4:
                    return "STRING";
            }
            return "BOOL";
        }

        /// <summary>
        /// Contact polarity text; the default branch gives "NO" for the remaining tag.
        /// </summary>
        internal static string polarityText(ContactPolarityV2 polarity)
        {
            switch (polarity.Tag)
            {
                case 1:
                    return "NC";
                case 2:
                    return "RISE";
                case 3:
                    return "FALL";
            }
            return "NO";
        }

        /// <summary>
        /// Source-kind text; the default branch gives "PLANT_OR_HARDWARE".
        /// </summary>
        internal static string sourceKindText(IoSourceKindV2 kind)
        {
            switch (kind.Tag)
            {
                case 1:
                    return "LOGICAL_PORT";
                case 2:
                    return "HMI_COMMAND";
                case 3:
                    return "HMI_TELEMETRY";
            }
            return "PLANT_OR_HARDWARE";
        }

        /// <summary>
        /// Builds one channel object. addressStatus prefers a declared PLC address, then a declared
        /// plant channel, and otherwise gives LOGICAL_UNBOUND, the same test
        /// ChannelHasAddressPredicate uses for the bound count. Each writer's workUid is resolved
        /// through the works map.
        /// </summary>
        internal static JsonNode channelJson(FSharpMap<string, IrWork> works, IoChannelBindingV2 channel)
        {
            FSharpList<JsonNode> values = ListModule.Map<IoChannelWriterSpecV2, JsonNode>(new WriterSpecJsonMapper(works), channel.Writers);
            return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("channelUid", text(channel.ChannelUid)),
                new Tuple<string, JsonNode>("logicalPath", text(channel.LogicalPath)),
                new Tuple<string, JsonNode>("plcSymbol", text(channel.PlcSymbol)),
                new Tuple<string, JsonNode>("validBitSymbol", (channel.ValidBitSymbol != null) ? text(channel.ValidBitSymbol.Value) : null),
                new Tuple<string, JsonNode>("direction", text(channel.Direction.IsIoDirOutput ? "output" : "input")),
                new Tuple<string, JsonNode>("iecType", text(kindText(channel.DataType))),
                new Tuple<string, JsonNode>("physicalAddress", text(PlcOpenStEmitter.channelAddress(channel))),
                new Tuple<string, JsonNode>("addressStatus", text((channel.PlcAddressOpt != null) ? "DECLARED_PLC_ADDRESS" : ((channel.PlantChannel != null) ? "DECLARED_PLANT_CHANNEL" : "LOGICAL_UNBOUND"))),
                new Tuple<string, JsonNode>("sourceKind", text(sourceKindText(channel.SourceKind))),
                new Tuple<string, JsonNode>("polarity", text(polarityText(channel.Polarity))),
                new Tuple<string, JsonNode>("initialValue", text(scalarText(channel.InitialValue))),
                new Tuple<string, JsonNode>("releaseValue", text(scalarText(channel.ReleaseValue))),
                new Tuple<string, JsonNode>("safeState", text(scalarText(channel.SafeValue))),
                new Tuple<string, JsonNode>("ownerControllerId", text(channel.OwnerControllerId)),
                new Tuple<string, JsonNode>("writers", EngineeringCommon.array(values))
            }));
        }

        /// <summary>
        /// Returns a reusable closure that reads the string value under key from a JSON object.
        /// </summary>
        internal static FSharpFunc<JsonObject, FSharpOption<string>> ReadStringProperty(string key)
        {
            return new StringPropertyReader(key);
        }

        /// <summary>
        /// Returns a reusable closure that reads the int value under key from a JSON object.
        /// </summary>
        internal static FSharpFunc<JsonObject, FSharpOption<int>> ReadIntProperty(string key)
        {
            return new IntPropertyReader(key);
        }

        /// <summary>
        /// Canonicalises an element id: blank or whitespace gives "GLOBAL", "GLOBAL" and ids
        /// already starting with "uid_" are kept, and anything else is prefixed. For example, "abc"
        /// gives "uid_abc" and "uid_abc" stays unchanged. Both checks are case-sensitive, so
        /// "Global" gives "uid_Global".
        /// </summary>
        internal static string NormalizeUid(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "GLOBAL";
            }
            if (string.Equals(raw, "GLOBAL") || raw.StartsWith("uid_", StringComparison.Ordinal))
            {
                return raw;
            }
            return "uid_" + raw;
        }

        /// <summary>
        /// Builds one symbol object for a PLC variable, resolving its work, channel, compiled
        /// record and source-map rung, then filling each field from a fixed fallback chain.
        /// </summary>
        internal static JsonNode symbolJson(FSharpMap<string, IrWork> works, FSharpMap<string, IrWork> worksByQualifiedId, FSharpMap<string, IoChannelBindingV2> channelsBySymbol, FSharpMap<string, JsonObject> compiledVarsByName, FSharpMap<int, JsonObject> sourceMapByRung, TypedPlcIr.PlcVarSpec variable)
        {
            JsonNodeOptions? options = null;
            // The work is found by OwnerWorkId in the id map, else by SourceName in the
            // qualified-id map; F# None is null, so ?? moves to the second lookup.
            FSharpOption<IrWork> work = MapModule.TryFind(variable.OwnerWorkId, works) ?? MapModule.TryFind(variable.SourceName, worksByQualifiedId);
            // Matches either a channel's PlcSymbol or its non-empty ValidBitSymbol, because
            // ChannelSymbolPairCollector keys channels under both.
            FSharpOption<IoChannelBindingV2> channel = MapModule.TryFind(variable.Name, channelsBySymbol);
            FSharpOption<JsonObject> compiled = MapModule.TryFind(variable.Name, compiledVarsByName);

            string safeState;
            // Only variables whose direction is exactly "output" get a safe state: the channel's
            // SafeValue, or NOT_DECLARED when no channel matches. Every other direction gets
            // NOT_APPLICABLE.
            if (string.Equals(variable.Direction, "output"))
            {
                safeState = (channel != null) ? scalarText(channel.Value.SafeValue) : "NOT_DECLARED";
            }
            else
            {
                safeState = "NOT_APPLICABLE";
            }

            // The element id comes from the first non-blank of the compiled elementUid, the work
            // Uid and the channel Uid, else "GLOBAL", and is then normalised. For example, with no
            // compiled record and work Uid "W1", the result is "uid_W1".
            FSharpFunc<JsonObject, FSharpOption<string>> readElementUid = ReadStringProperty("elementUid");
            FSharpOption<string> compiledElementUid = (compiled != null) ? readElementUid.Invoke(compiled.Value) : null;
            string uid;
            if (compiledElementUid != null && !string.IsNullOrWhiteSpace(compiledElementUid.Value))
            {
                uid = compiledElementUid.Value;
            }
            else if (work != null && !string.IsNullOrWhiteSpace(work.Value.Uid))
            {
                uid = work.Value.Uid;
            }
            else if (channel != null && !string.IsNullOrWhiteSpace(channel.Value.ChannelUid))
            {
                uid = channel.Value.ChannelUid;
            }
            else
            {
                uid = "GLOBAL";
            }
            string canonicalId = NormalizeUid(uid);

            // The qualified name comes from the first non-blank of the compiled qualifiedName,
            // SourceName and the channel LogicalPath; after those it joins the work QualifiedId
            // with the variable name, so "Line.Press" and "x" give "Line.Press.x". The bare name
            // is the last fallback.
            FSharpFunc<JsonObject, FSharpOption<string>> readQualifiedName = ReadStringProperty("qualifiedName");
            FSharpOption<string> compiledQualifiedName = (compiled != null) ? readQualifiedName.Invoke(compiled.Value) : null;
            string qualifiedName;
            if (compiledQualifiedName != null && !string.IsNullOrWhiteSpace(compiledQualifiedName.Value))
            {
                qualifiedName = compiledQualifiedName.Value;
            }
            else if (!string.IsNullOrWhiteSpace(variable.SourceName))
            {
                qualifiedName = variable.SourceName;
            }
            else if (channel != null && !string.IsNullOrWhiteSpace(channel.Value.LogicalPath))
            {
                qualifiedName = channel.Value.LogicalPath;
            }
            else if (work != null && !string.IsNullOrWhiteSpace(work.Value.QualifiedId))
            {
                qualifiedName = work.Value.QualifiedId + "." + variable.Name;
            }
            else
            {
                qualifiedName = variable.Name;
            }

            // Without a compiled rungIndex the rung is 0, and only rungs greater than 0 are looked
            // up in the source map.
            FSharpFunc<JsonObject, FSharpOption<int>> readInt = ReadIntProperty("rungIndex");
            FSharpOption<int> compiledRung = (compiled != null) ? readInt.Invoke(compiled.Value) : null;
            int rung = (compiledRung != null) ? compiledRung.Value : 0;
            FSharpOption<JsonObject> rungEntry = (rung > 0) ? MapModule.TryFind(rung, sourceMapByRung) : null;

            // The ST line comes from the compiled stLine, else the rung entry's stStartLine, else
            // 1.
            readInt = ReadIntProperty("stLine");
            FSharpOption<int> lineOpt = (compiled != null) ? readInt.Invoke(compiled.Value) : null;
            if (lineOpt == null)
            {
                readInt = ReadIntProperty("stStartLine");
                lineOpt = (rungEntry != null) ? readInt.Invoke(rungEntry.Value) : null;
            }
            int stLine = (lineOpt != null) ? lineOpt.Value : 1;

            // localIds are deep-cloned because a JsonNode can belong to only one parent; attaching
            // the compiled node directly would throw, since that node is still inside the compile
            // result.
            JsonNode localIds;
            if (compiled != null && ((JsonNode)compiled.Value)["localIds"] != null)
            {
                localIds = ((JsonNode)compiled.Value)["localIds"].DeepClone();
            }
            else if (rungEntry != null && ((JsonNode)rungEntry.Value)["localIds"] != null)
            {
                localIds = ((JsonNode)rungEntry.Value)["localIds"].DeepClone();
            }
            else
            {
                localIds = new JsonArray(options);
            }

            // An address present but equal to "" counts as unbound, the same rule
            // VarHasAddressPredicate applies to the physicalSymbols count.
            bool hasAddress = variable.AddressOpt != null && !string.Equals(variable.AddressOpt.Value, "");
            // stateRole and role both carry variable.Role. addressStatus is LOGICAL_UNBOUND
            // without an address, DECLARED_DIAGNOSTIC_QUALITY for the INPUT_VALID role, and
            // DECLARED_PHYSICAL otherwise.
            return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("name", text(variable.Name)),
                new Tuple<string, JsonNode>("iecType", text(variable.DataType)),
                new Tuple<string, JsonNode>("direction", text(variable.Direction)),
                new Tuple<string, JsonNode>("stateRole", text(variable.Role)),
                new Tuple<string, JsonNode>("role", text(variable.Role)),
                new Tuple<string, JsonNode>("physicalAddress", text(hasAddress ? variable.AddressOpt.Value : unboundAddress)),
                new Tuple<string, JsonNode>("addressStatus", text(!hasAddress ? "LOGICAL_UNBOUND" : (string.Equals(variable.Role, "INPUT_VALID") ? "DECLARED_DIAGNOSTIC_QUALITY" : "DECLARED_PHYSICAL"))),
                new Tuple<string, JsonNode>("initialValue", text(variable.Initial)),
                new Tuple<string, JsonNode>("safeState", text(safeState)),
                new Tuple<string, JsonNode>("workId", text((work != null) ? work.Value.Id : "")),
                new Tuple<string, JsonNode>("workUid", text((work != null) ? work.Value.Uid : "")),
                new Tuple<string, JsonNode>("qualifiedId", text((work != null) ? work.Value.QualifiedId : "")),
                new Tuple<string, JsonNode>("qualifiedName", text(qualifiedName)),
                new Tuple<string, JsonNode>("elementUid", text(canonicalId)),
                new Tuple<string, JsonNode>("stLine", (JsonNode)JsonValue.Create(stLine, (JsonNodeOptions?)null)),
                new Tuple<string, JsonNode>("rungIndex", (JsonNode)JsonValue.Create(rung, (JsonNodeOptions?)null)),
                new Tuple<string, JsonNode>("localIds", localIds),
                new Tuple<string, JsonNode>("sourceName", text(variable.SourceName)),
                new Tuple<string, JsonNode>("displayLabel", text(variable.DisplayLabel))
            }));
        }

        /// <summary>
        /// Blank or whitespace addresses become a null node instead of an empty string.
        /// </summary>
        internal static JsonNode optAddr(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }
            return text(s);
        }

        /// <summary>
        /// Assembles the whole symbols document. Keys are written in insertion order, and the
        /// compile's success decides whether program fields are copied or a fallback program name
        /// is used.
        /// </summary>
        public static string symbolsJson(ControlProjectIr ir, ControlProjectIr projected, FSharpOption<JsonObject> compiledOpt, FSharpOption<TypedPlcIr.LoweredPlcBundle> bundleOpt)
        {
            JsonNodeOptions? options = null;
            JsonObject jsonObject = new JsonObject(options);
            ((JsonNode)jsonObject)["schema"] = text("melronor-plc-symbols/1.1");
            ((JsonNode)jsonObject)["projectName"] = text(ir.ProjectName);
            ((JsonNode)jsonObject)["projectUid"] = text(ir.ProjectUid);
            ((JsonNode)jsonObject)["scanPeriodMs"] = (JsonNode)JsonValue.Create(ir.ScanPeriodMs, (JsonNodeOptions?)null);
            ((JsonNode)jsonObject)["languageVersion"] = text(ir.LanguageVersion);
            if (compiledOpt != null && PlcOpenStEmitter.isCompiledOk(compiledOpt.Value))
            {
                JsonObject value = compiledOpt.Value;
                // Keys missing from the compile result are left out, so a successful compile
                // without programName produces no programName key.
                foreach (string key in new[] { "programName", "programHash", "variables" })
                {
                    if (((JsonNode)value)[key] != null)
                    {
                        ((JsonNode)jsonObject)[key] = ((JsonNode)value)[key].DeepClone();
                    }
                }
                ((JsonNode)jsonObject)["canonicalCompile"] = text("OK");
            }
            else
            {
                ((JsonNode)jsonObject)["programName"] = text((bundleOpt != null) ? bundleOpt.Value.ProgramName : CodegenEngine.safeAsciiPouName(ir.ProjectName));
                ((JsonNode)jsonObject)["canonicalCompile"] = text("UNSUPPORTED");
            }
            ((JsonNode)jsonObject)["workSymbols"] = legacyWorkSymbols(ir);
            ((JsonNode)jsonObject)["workSymbolsAddressPolicy"] = text("CORE_IR_IO_BINDING_PLAN");
            // ir works come first and projected works second; Map.ofList keeps the last value for
            // a repeated key, so a projected work replaces an ir work with the same Id.
            FSharpMap<string, IrWork> works = MapModule.OfList(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdPairer.Instance, Operators.op_Append(ir.Works, projected.Works)));
            FSharpMap<string, IrWork> worksByQualifiedId = MapModule.OfList(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByQualifiedIdPairer.Instance, Operators.op_Append(ir.Works, projected.Works)));
            // Without a bundle, the channel and variable lists are empty, so the symbols and
            // channels arrays come out empty and the counts are 0.
            FSharpList<IoChannelBindingV2> channels = (bundleOpt != null) ? bundleOpt.Value.IoPlan.Channels : FSharpList<IoChannelBindingV2>.Empty;
            // Each channel is keyed under PlcSymbol and, when non-empty, ValidBitSymbol; when two
            // channels share a symbol, the later one wins.
            FSharpMap<string, IoChannelBindingV2> channelsBySymbol = MapModule.OfList(ListModule.Collect<IoChannelBindingV2, Tuple<string, IoChannelBindingV2>>(ChannelSymbolPairCollector.Instance, channels));
            FSharpMap<string, JsonObject> compiledVarsByName;
            FSharpMap<int, JsonObject> sourceMapByRung;
            // Rechecks the same compile-success test so the lookup maps stay empty whenever the
            // program fields above were not copied.
            if (compiledOpt != null && PlcOpenStEmitter.isCompiledOk(compiledOpt.Value))
            {
                JsonObject value2 = compiledOpt.Value;
                JsonArray jsonArray = ((JsonNode)value2)["variables"] as JsonArray;
                if (jsonArray != null)
                {
                    // Non-object entries and entries without name are dropped; a repeated name
                    // keeps the last entry.
                    compiledVarsByName = MapModule.OfSeq(SeqModule.Choose<JsonNode, Tuple<string, JsonObject>>(NameKeyedObjectPicker.Instance, jsonArray));
                }
                else
                {
                    compiledVarsByName = MapModule.Empty<string, JsonObject>();
                }
                JsonArray jsonArray2 = ((JsonNode)value2)["sourceMap"] as JsonArray;
                if (jsonArray2 != null)
                {
                    // Source-map entries are keyed by rungIndex; entries without one are dropped,
                    // and a repeated rung keeps the last entry.
                    sourceMapByRung = MapModule.OfSeq(SeqModule.Choose<JsonNode, Tuple<int, JsonObject>>(RungKeyedObjectPicker.Instance, jsonArray2));
                }
                else
                {
                    sourceMapByRung = MapModule.Empty<int, JsonObject>();
                }
            }
            else
            {
                compiledVarsByName = MapModule.Empty<string, JsonObject>();
                sourceMapByRung = MapModule.Empty<int, JsonObject>();
            }
            FSharpList<TypedPlcIr.PlcVarSpec> variables = (bundleOpt != null) ? bundleOpt.Value.Variables : FSharpList<TypedPlcIr.PlcVarSpec>.Empty;
            ((JsonNode)jsonObject)["symbolSource"] = text((bundleOpt != null) ? "TYPED_PLC_IR" : "NOT_AVAILABLE_CANONICAL_COMPILE_UNSUPPORTED");
            ((JsonNode)jsonObject)["addressPolicy"] = text("DECLARED_ONLY_UNBOUND_NOT_SYNTHESIZED");
            ((JsonNode)jsonObject)["symbols"] = EngineeringCommon.array(ListModule.Map<TypedPlcIr.PlcVarSpec, JsonNode>(new PlcVarSymbolMapper(works, worksByQualifiedId, channelsBySymbol, compiledVarsByName, sourceMapByRung), variables));
            ((JsonNode)jsonObject)["channels"] = EngineeringCommon.array(ListModule.Map<IoChannelBindingV2, JsonNode>(new ChannelJsonMapper(works), channels));
            // Bound means a declared PLC address or plant channel, so unboundChannels is simply
            // the remainder.
            int value3 = ListModule.Filter<IoChannelBindingV2>(ChannelHasAddressPredicate.Instance, channels).Length;
            ((JsonNode)jsonObject)["counts"] = (JsonNode)EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("symbols", (JsonNode)JsonValue.Create(variables.Length, (JsonNodeOptions?)null)),
                new Tuple<string, JsonNode>("physicalSymbols", (JsonNode)JsonValue.Create(ListModule.Filter<TypedPlcIr.PlcVarSpec>(VarHasAddressPredicate.Instance, variables).Length, (JsonNodeOptions?)null)),
                new Tuple<string, JsonNode>("channels", (JsonNode)JsonValue.Create(channels.Length, (JsonNodeOptions?)null)),
                new Tuple<string, JsonNode>("boundChannels", (JsonNode)JsonValue.Create(value3, (JsonNodeOptions?)null)),
                new Tuple<string, JsonNode>("unboundChannels", (JsonNode)JsonValue.Create(channels.Length - value3, (JsonNodeOptions?)null)),
                new Tuple<string, JsonNode>("workSymbols", (JsonNode)JsonValue.Create(ir.IoBindingPlan.Length, (JsonNodeOptions?)null))
            }));
            ((JsonNode)jsonObject)["physicalExecution"] = text("NOT_RUN");
            ((JsonNode)jsonObject)["vendorIdeImport"] = text("NOT_RUN");
            // Indented output with LF line endings and one trailing newline, so the text is the
            // same on every platform.
            return ((JsonNode)jsonObject).ToJsonString(indentedJsonOptions).Replace("\r\n", "\n") + "\n";
        }

        /// <summary>
        /// Turns a channel writer spec into an object holding its work id, resolved work uid and
        /// optional call id.
        /// </summary>
        internal sealed class WriterSpecJsonMapper : FSharpFunc<IoChannelWriterSpecV2, JsonNode>
        {
            private readonly FSharpMap<string, IrWork> works;

            internal WriterSpecJsonMapper(FSharpMap<string, IrWork> works)
            {
                this.works = works;
            }

            /// <summary>
            /// The work uid comes from the works map when WriterWorkId is found there, otherwise
            /// from the spec's own WriterWorkUid; a missing call id gives a null node.
            /// </summary>
            public override JsonNode Invoke(IoChannelWriterSpecV2 w)
            {
                FSharpOption<IrWork> work = MapModule.TryFind(w.WriterWorkId, works);
                string workUid = (work != null) ? work.Value.Uid : w.WriterWorkUid;
                return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("workId", text(w.WriterWorkId)),
                    new Tuple<string, JsonNode>("workUid", text(workUid)),
                    new Tuple<string, JsonNode>("callId", (w.CallIdOpt != null) ? text(w.CallIdOpt.Value) : null)
                }));
            }
        }

        /// <summary>
        /// Closure returning None when the key is missing or holds JSON null, and Some of the
        /// string otherwise.
        /// </summary>
        internal sealed class StringPropertyReader : FSharpFunc<JsonObject, FSharpOption<string>>
        {
            private readonly string key;

            internal StringPropertyReader(string key)
            {
                this.key = key;
            }

            public override FSharpOption<string> Invoke(JsonObject o)
            {
                JsonNode jsonNode = ((JsonNode)o)[key];
                if (jsonNode == null)
                {
                    return null;
                }
                // GetValue<string> throws InvalidOperationException when the value is not a JSON
                // string, for example a number, and that exception reaches the caller.
                return FSharpOption<string>.Some(jsonNode.GetValue<string>());
            }
        }

        /// <summary>
        /// Closure returning None for a missing or null key; a value that is not an integer, such
        /// as 3.5 or "3", makes GetValue&lt;int&gt; throw.
        /// </summary>
        internal sealed class IntPropertyReader : FSharpFunc<JsonObject, FSharpOption<int>>
        {
            private readonly string key;

            internal IntPropertyReader(string key)
            {
                this.key = key;
            }

            public override FSharpOption<int> Invoke(JsonObject o)
            {
                JsonNode jsonNode = ((JsonNode)o)[key];
                if (jsonNode == null)
                {
                    return null;
                }
                return FSharpOption<int>.Some(jsonNode.GetValue<int>());
            }
        }

        /// <summary>
        /// Stateless singleton mapping one IO binding plan entry to JSON; every address goes
        /// through optAddr, so blank addresses are null.
        /// </summary>
        internal sealed class IoBindingEntryJsonMapper : FSharpFunc<IoBindingEntry, JsonNode>
        {
            internal static readonly IoBindingEntryJsonMapper Instance = new IoBindingEntryJsonMapper();

            internal IoBindingEntryJsonMapper()
            {
            }

            public override JsonNode Invoke(IoBindingEntry b)
            {
                return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("workId", text(b.WorkId)),
                    new Tuple<string, JsonNode>("qualifiedId", text(b.QualifiedId)),
                    new Tuple<string, JsonNode>("sensorInputAddress", optAddr(b.SensorInputAddress)),
                    new Tuple<string, JsonNode>("actuatorOutputAddress", optAddr(b.ActuatorOutputAddress)),
                    new Tuple<string, JsonNode>("phaseRegisterAddress", optAddr(b.PhaseRegisterAddress)),
                    new Tuple<string, JsonNode>("tokenRootRegisterAddress", optAddr(b.TokenRootRegisterAddress)),
                    new Tuple<string, JsonNode>("elapsedMsRegisterAddress", optAddr(b.ElapsedMsRegisterAddress))
                }));
            }
        }

        /// <summary>
        /// Pairs a work with its Id to feed Map.ofList.
        /// </summary>
        internal sealed class WorkByIdPairer : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal static readonly WorkByIdPairer Instance = new WorkByIdPairer();

            internal WorkByIdPairer()
            {
            }

            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                return new Tuple<string, IrWork>(w.Id, w);
            }
        }

        /// <summary>
        /// Pairs a work with its QualifiedId for the fallback lookup by SourceName.
        /// </summary>
        internal sealed class WorkByQualifiedIdPairer : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal static readonly WorkByQualifiedIdPairer Instance = new WorkByQualifiedIdPairer();

            internal WorkByQualifiedIdPairer()
            {
            }

            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                return new Tuple<string, IrWork>(w.QualifiedId, w);
            }
        }

        /// <summary>
        /// Emits one or two (symbol, channel) pairs per channel so that lookups by either PlcSymbol
        /// or ValidBitSymbol find the same channel.
        /// </summary>
        internal sealed class ChannelSymbolPairCollector : FSharpFunc<IoChannelBindingV2, FSharpList<Tuple<string, IoChannelBindingV2>>>
        {
            internal static readonly ChannelSymbolPairCollector Instance = new ChannelSymbolPairCollector();

            internal ChannelSymbolPairCollector()
            {
            }

            public override FSharpList<Tuple<string, IoChannelBindingV2>> Invoke(IoChannelBindingV2 c)
            {
                List<Tuple<string, IoChannelBindingV2>> pairs = new List<Tuple<string, IoChannelBindingV2>>();
                pairs.Add(new Tuple<string, IoChannelBindingV2>(c.PlcSymbol, c));
                if (c.ValidBitSymbol != null && !string.Equals(c.ValidBitSymbol.Value, ""))
                {
                    pairs.Add(new Tuple<string, IoChannelBindingV2>(c.ValidBitSymbol.Value, c));
                }
                return ListModule.OfSeq(pairs);
            }
        }

        /// <summary>
        /// Keeps only JSON objects that have a name, keyed by that name; a non-string name throws
        /// from GetValue.
        /// </summary>
        internal sealed class NameKeyedObjectPicker : FSharpFunc<JsonNode, FSharpOption<Tuple<string, JsonObject>>>
        {
            internal static readonly NameKeyedObjectPicker Instance = new NameKeyedObjectPicker();

            internal NameKeyedObjectPicker()
            {
            }

            public override FSharpOption<Tuple<string, JsonObject>> Invoke(JsonNode node)
            {
                JsonObject jsonObject = node as JsonObject;
                if (jsonObject != null && ((JsonNode)jsonObject)["name"] != null)
                {
                    return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>(((JsonNode)jsonObject)["name"].GetValue<string>(), jsonObject));
                }
                return null;
            }
        }

        /// <summary>
        /// Keeps only JSON objects that have a rungIndex, keyed by its int value.
        /// </summary>
        internal sealed class RungKeyedObjectPicker : FSharpFunc<JsonNode, FSharpOption<Tuple<int, JsonObject>>>
        {
            internal static readonly RungKeyedObjectPicker Instance = new RungKeyedObjectPicker();

            internal RungKeyedObjectPicker()
            {
            }

            public override FSharpOption<Tuple<int, JsonObject>> Invoke(JsonNode node)
            {
                JsonObject jsonObject = node as JsonObject;
                if (jsonObject != null && ((JsonNode)jsonObject)["rungIndex"] != null)
                {
                    return FSharpOption<Tuple<int, JsonObject>>.Some(new Tuple<int, JsonObject>(((JsonNode)jsonObject)["rungIndex"].GetValue<int>(), jsonObject));
                }
                return null;
            }
        }

        /// <summary>
        /// Holds the five lookup maps that symbolsJson builds once, so each variable's symbolJson
        /// call reuses them instead of rebuilding them.
        /// </summary>
        internal sealed class PlcVarSymbolMapper : FSharpFunc<TypedPlcIr.PlcVarSpec, JsonNode>
        {
            private readonly FSharpMap<string, IrWork> works;
            private readonly FSharpMap<string, IrWork> worksByQualifiedId;
            private readonly FSharpMap<string, IoChannelBindingV2> channelsBySymbol;
            private readonly FSharpMap<string, JsonObject> compiledVarsByName;
            private readonly FSharpMap<int, JsonObject> sourceMapByRung;

            internal PlcVarSymbolMapper(FSharpMap<string, IrWork> works, FSharpMap<string, IrWork> worksByQualifiedId, FSharpMap<string, IoChannelBindingV2> channelsBySymbol, FSharpMap<string, JsonObject> compiledVarsByName, FSharpMap<int, JsonObject> sourceMapByRung)
            {
                this.works = works;
                this.worksByQualifiedId = worksByQualifiedId;
                this.channelsBySymbol = channelsBySymbol;
                this.compiledVarsByName = compiledVarsByName;
                this.sourceMapByRung = sourceMapByRung;
            }

            public override JsonNode Invoke(TypedPlcIr.PlcVarSpec variable)
            {
                return symbolJson(works, worksByQualifiedId, channelsBySymbol, compiledVarsByName, sourceMapByRung, variable);
            }
        }

        /// <summary>
        /// Holds the works map so each channel's writers can resolve work uids in channelJson.
        /// </summary>
        internal sealed class ChannelJsonMapper : FSharpFunc<IoChannelBindingV2, JsonNode>
        {
            private readonly FSharpMap<string, IrWork> works;

            internal ChannelJsonMapper(FSharpMap<string, IrWork> works)
            {
                this.works = works;
            }

            public override JsonNode Invoke(IoChannelBindingV2 channel)
            {
                return channelJson(works, channel);
            }
        }

        /// <summary>
        /// True when the channel declares a PLC address or a plant channel; this mirrors the
        /// non-LOGICAL_UNBOUND cases of addressStatus in channelJson.
        /// </summary>
        internal sealed class ChannelHasAddressPredicate : FSharpFunc<IoChannelBindingV2, bool>
        {
            internal static readonly ChannelHasAddressPredicate Instance = new ChannelHasAddressPredicate();

            internal ChannelHasAddressPredicate()
            {
            }

            public override bool Invoke(IoChannelBindingV2 c)
            {
                if (c.PlcAddressOpt != null)
                {
                    return true;
                }
                return c.PlantChannel != null;
            }
        }

        /// <summary>
        /// True only for a present, non-empty address; a whitespace-only address still counts as
        /// physical.
        /// </summary>
        internal sealed class VarHasAddressPredicate : FSharpFunc<TypedPlcIr.PlcVarSpec, bool>
        {
            internal static readonly VarHasAddressPredicate Instance = new VarHasAddressPredicate();

            internal VarHasAddressPredicate()
            {
            }

            public override bool Invoke(TypedPlcIr.PlcVarSpec v)
            {
                if (v.AddressOpt == null)
                {
                    return false;
                }
                return !string.Equals(v.AddressOpt.Value, "");
            }
        }

        /// <summary>
        /// Seq.choose filter that keeps JSON objects and drops arrays, values and null members.
        /// </summary>
        internal sealed class AsJsonObjectFunc : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            internal static readonly AsJsonObjectFunc Instance = new AsJsonObjectFunc();

            internal AsJsonObjectFunc()
            {
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                JsonObject jsonObject = n as JsonObject;
                if (jsonObject != null)
                {
                    return FSharpOption<JsonObject>.Some(jsonObject);
                }
                return null;
            }
        }

        /// <summary>
        /// Projects an attribute to its text value for the localId set.
        /// </summary>
        internal sealed class XAttributeValueFunc : FSharpFunc<XAttribute, string>
        {
            internal static readonly XAttributeValueFunc Instance = new XAttributeValueFunc();

            internal XAttributeValueFunc()
            {
            }

            public override string Invoke(XAttribute a)
            {
                return a.Value;
            }
        }

        /// <summary>
        /// Yields the localId attributes of an element, empty when it has none, for Seq.collect
        /// over all descendants.
        /// </summary>
        internal sealed class LocalIdAttributesFunc : FSharpFunc<XElement, IEnumerable<XAttribute>>
        {
            internal static readonly LocalIdAttributesFunc Instance = new LocalIdAttributesFunc();

            internal LocalIdAttributesFunc()
            {
            }

            public override IEnumerable<XAttribute> Invoke(XElement e)
            {
                return e.Attributes(XName.Get("localId"));
            }
        }

        /// <summary>
        /// Returns the networkId attribute value, or None so Seq.choose skips elements without it.
        /// </summary>
        internal sealed class NetworkIdSelectorFunc : FSharpFunc<XElement, FSharpOption<string>>
        {
            internal static readonly NetworkIdSelectorFunc Instance = new NetworkIdSelectorFunc();

            internal NetworkIdSelectorFunc()
            {
            }

            public override FSharpOption<string> Invoke(XElement m)
            {
                XAttribute attribute = m.Attribute(XName.Get("networkId"));
                if (attribute == null)
                {
                    return null;
                }
                return FSharpOption<string>.Some(attribute.Value);
            }
        }

        /// <summary>
        /// Wraps the one-argument string function that CurriedStringFunc produces after receiving
        /// its first argument.
        /// </summary>
        internal sealed class ComposedStringFunc : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;

            internal ComposedStringFunc(FSharpFunc<string, string> innerFunc)
            {
                InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Adapts the printf formatter so that applying the network id returns a function waiting
        /// for the localId; InvokeFast in verifySourceMapCrossReference supplies both arguments in
        /// that order.
        /// </summary>
        internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

            internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
            {
                OuterFunc = outerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> inner = OuterFunc.Invoke(value);
                return new ComposedStringFunc(inner);
            }
        }
    }
}
