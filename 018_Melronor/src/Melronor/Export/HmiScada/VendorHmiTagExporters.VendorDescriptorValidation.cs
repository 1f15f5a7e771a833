/*
 * Builds the per-vendor HMI tag exports and checks vendor keys and PLC addresses before they are
 * produced. plcVendorSpec is the shared table that maps each HMI vendor key to a PLC target, an
 * address style and a flag choosing the XGI program over the ASCII one. vendorAddressReport, both
 * validate functions, TagBindingValidator, filterValidVendors and collectPhysicalOutputBindings
 * all read that table. generate turns the requested keys into VendorHmiTagSet values, and
 * summaryJson lists those sets. alarmSources matches Work fault symbols to Works and feeds the
 * alarm rows of the CODESYS and Beckhoff builders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Export.Abstractions;

namespace Melronor.Export.HmiScada
{
    public static partial class VendorHmiTagExporters
    {
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed partial class VendorDescriptor : IEquatable<VendorDescriptor>, IStructuralEquatable, IComparable<VendorDescriptor>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Backing fields for Key, Name and Tool, in that order. CompareTo compares them in the
            /// same order: tagName first, then categoryName, then variantName.
            /// </summary>
            internal string tagName;
            internal string categoryName;
            internal string variantName;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Key => tagName;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string Name => categoryName;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string Tool => variantName;

            /// <summary>
            /// Stores the three strings without any check, so nulls are kept; string.CompareOrdinal
            /// ranks a null field below any non-null string.
            /// </summary>
            public VendorDescriptor(string key, string name, string tool)
            {
                tagName = key;
                categoryName = name;
                variantName = tool;
            }

            /// <summary>
            /// Uses the F# "%+A" structured format, so the text comes from the F# printer rather
            /// than a hand-built string.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorDescriptor, string>>(
                    new PrintfFormat<FSharpFunc<VendorDescriptor, string>, Unit, string, string, VendorDescriptor>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument gives 1, so null sorts before any descriptor. Comparison is ordinal
            /// and case-sensitive: "B" sorts before "a". Example: ("A","x","z") against
            /// ("A","y","a") has equal keys, and "x" &lt; "y" returns a negative result before the
            /// tool field is looked at.
            /// </summary>
            public int CompareTo(VendorDescriptor obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int byKey = string.CompareOrdinal(tagName, obj.tagName);
                if (byKey != 0)
                {
                    return byKey;
                }
                int byName = string.CompareOrdinal(categoryName, obj.categoryName);
                if (byName != 0)
                {
                    return byName;
                }
                return string.CompareOrdinal(variantName, obj.variantName);
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for any other type; a null object casts to
                // null and yields 1.
                return CompareTo((VendorDescriptor)obj);
            }

            /// <summary>
            /// The comparer argument is not consulted; the result matches
            /// CompareTo(VendorDescriptor) field for field.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                VendorDescriptor other = (VendorDescriptor)obj;
                if (other == null)
                {
                    return 1;
                }
                int byKey = string.CompareOrdinal(tagName, other.tagName);
                if (byKey != 0)
                {
                    return byKey;
                }
                int byName = string.CompareOrdinal(categoryName, other.categoryName);
                if (byName != 0)
                {
                    return byName;
                }
                return string.CompareOrdinal(variantName, other.variantName);
            }
        }

        /// <summary>
        /// Produces two CSV files under hmi/vendors/codesys-webvisu/: the tag table and an alarm
        /// table whose rows come from alarmSources.
        /// </summary>
        internal static VendorHmiTagSet codesysWebVisu(ControlProjectIr ir, VendorUserFbProgram program, FSharpList<AlarmEntry> entries)
        {
            string dir = "hmi/vendors/" + "codesys-webvisu" + "/";
            // Alarm addresses for this vendor come from GvlPrefixedNameFunc, which alarmSources
            // applies to each alarm global.
            FSharpFunc<VendorGlobalSym, string> tagNameOf = GvlPrefixedNameFunc.Default;
            FSharpList<HmiTagRow> rows = ListModule.Map<VendorGlobalSym, HmiTagRow>(CodesysWebvisuRowFunc.Default, hmiTags(program));
            FSharpList<AlarmSource> alarms = alarmSources(program, ir, entries, tagNameOf);

            var alarmCsv = new StringBuilder();
            alarmCsv.Append("AlarmId,Expression,AlarmClass,Message_KO,Message_EN,RecoveryGuide\n");
            // Alarm ids count from one in alarm order with at least three digits: index 0 gives
            // ALM_001 and index 999 gives ALM_1000.
            int index = 0;
            foreach (AlarmSource alarm in alarms)
            {
                string alarmId = $"ALM_{index + 1:D3}";
                // The address and the " = TRUE" suffix are escaped together, so the whole
                // condition is one CSV field.
                string expression = VendorUserFbIr.csvEscape(alarm.address + " = TRUE");
                string alarmClass = "Error";
                string messageKo = VendorUserFbIr.csvEscape(alarm.messageKo);
                string messageEn = VendorUserFbIr.csvEscape(alarm.messageEn);
                string recoveryGuide = VendorUserFbIr.csvEscape(alarm.recoveryGuideKo);
                // The field order here must match the header written above.
                alarmCsv.Append($"{alarmId},{expression},{alarmClass},{messageKo},{messageEn},{recoveryGuide}\n");
                index++;
            }

            FSharpList<GeneratedFile> files = ListModule.OfArray(new[]
            {
                GeneratedFiles.ofText(dir + "codesys_webvisu_hmi_tags.csv", "text/csv;charset=utf-8", ExportProvenance.notRun, codesysWebVisuTagsCsv(program)),
                GeneratedFiles.ofText(dir + "codesys_alarm_table.csv", "text/csv;charset=utf-8", ExportProvenance.notRun, alarmCsv.ToString())
            });
            // tagCount is the number of mapped rows and alarmCount the number of alarm sources,
            // not a count of CSV lines.
            return new VendorHmiTagSet("codesys-webvisu", "CODESYS", "WebVisu", files, rows, rows.Length, alarms.Length);
        }

        /// <summary>
        /// Upper-cases the type with the invariant culture, so dt must not be null. STRING becomes
        /// STRING(32); any other type is returned upper-cased, e.g. "int" gives "INT".
        /// </summary>
        internal static string twincatDataType(string dt)
        {
            string upper = dt.ToUpperInvariant();
            switch (upper)
            {
                case "BOOL":
                    return "BOOL";
                case "DINT":
                    return "DINT";
                case "REAL":
                    return "REAL";
                case "STRING":
                    return "STRING(32)";
                default:
                    return upper;
            }
        }

        public static string beckhoffTcHmiTagsCsv(VendorUserFbProgram program)
        {
            var csv = new StringBuilder();
            // AdsPort is written as the constant 851 on every row, the same value as adsPort in
            // the server block of the mapped-symbols JSON.
            csv.Append("TcHmiSymbolName,AdsPort,AdsSymbolPath,DataType,AccessMode,Category,Comment\n");
            foreach (VendorGlobalSym sym in hmiTags(program))
            {
                // The HMI symbol name gets a TCHMI_ prefix, while the ADS path uses the plain name
                // under PLC1.GVL_MELRONOR; both must stay consistent with the server block in the
                // JSON file.
                string symbolName = "TCHMI_" + sym.Name;
                string symbolPath = "PLC1.GVL_MELRONOR." + sym.Name;
                // Only the exact, case-sensitive value "RW" yields ReadWrite; "rw", "W" or null
                // all give ReadOnly.
                string accessMode = string.Equals(sym.HmiAccess, "RW") ? "ReadWrite" : "ReadOnly";
                // The comment column combines the symbol's binding and its own comment through
                // formatChannelComment.
                string comment = VendorAddressValidation.formatChannelComment(sym.Binding, sym.Comment);
                csv.Append(
                    $"{VendorUserFbIr.csvEscape(symbolName)},851,{VendorUserFbIr.csvEscape(symbolPath)},{VendorUserFbIr.csvEscape(twincatDataType(sym.DataType))},{accessMode},{VendorUserFbIr.csvEscape(sym.HmiCategory)},{VendorUserFbIr.csvEscape(comment)}\n");
            }
            return csv.ToString();
        }

        /// <summary>
        /// Writes a TcHMI tag CSV and a mapped-symbols JSON document under
        /// hmi/vendors/beckhoff-tchmi/.
        /// </summary>
        internal static VendorHmiTagSet beckhoffTcHmi(ControlProjectIr ir, VendorUserFbProgram program, FSharpList<AlarmEntry> entries)
        {
            string dir = "hmi/vendors/" + "beckhoff-tchmi" + "/";
            FSharpFunc<VendorGlobalSym, string> tagNameOf = GvlPrefixedNameFuncPlc1.Default;
            // The tag list is read once and used for both the rows and the JSON mappedSymbols, so
            // the two come from the same list.
            FSharpList<VendorGlobalSym> tags = hmiTags(program);
            FSharpList<HmiTagRow> rows = ListModule.Map<VendorGlobalSym, HmiTagRow>(BeckhoffTchmiRowFunc.Default, tags);
            FSharpList<AlarmSource> alarms = alarmSources(program, ir, entries, tagNameOf);
            FSharpList<JsonObject> mappedSymbols = ListModule.Map<VendorGlobalSym, JsonObject>(JsonTagProjector.Default, tags);
            // MapIndexed passes each alarm's zero-based position to AlarmJsonBuilder along with
            // the alarm.
            FSharpList<JsonObject> alarmNodes = ListModule.MapIndexed<AlarmSource, JsonObject>(AlarmJsonBuilder.Instance, alarms);

            // These values describe the same ADS target as the CSV: port 851, instance PLC1 and
            // GVL_MELRONOR, matching the PLC1.GVL_MELRONOR. symbol paths.
            JsonObject server = HmiScadaCommon.jsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("domain", HmiScadaCommon.textNode("ADS")),
                new Tuple<string, JsonNode>("adsPort", JsonValue.Create(851)),
                new Tuple<string, JsonNode>("plcInstance", HmiScadaCommon.textNode("PLC1")),
                new Tuple<string, JsonNode>("gvl", HmiScadaCommon.textNode("GVL_MELRONOR"))
            }));

            // Keys are written in the order listed. directPhysicalOutputWriteTags is the constant
            // 0, and both vendorIdeImport and physicalAcceptance are reported as NOT_RUN.
            JsonObject document = HmiScadaCommon.jsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("schema", HmiScadaCommon.textNode("melronor-tchmi-mapped-symbols/1")),
                new Tuple<string, JsonNode>("project", HmiScadaCommon.textNode(ir.ProjectName)),
                new Tuple<string, JsonNode>("projectUid", HmiScadaCommon.textNode(ir.ProjectUid)),
                new Tuple<string, JsonNode>("server", server),
                new Tuple<string, JsonNode>("directPhysicalOutputWriteTags", JsonValue.Create(0)),
                new Tuple<string, JsonNode>("mappedSymbols", HmiScadaCommon.objectArray(mappedSymbols)),
                new Tuple<string, JsonNode>("alarms", HmiScadaCommon.objectArray(alarmNodes)),
                new Tuple<string, JsonNode>("vendorIdeImport", HmiScadaCommon.textNode("NOT_RUN")),
                new Tuple<string, JsonNode>("physicalAcceptance", HmiScadaCommon.textNode("NOT_RUN"))
            }));

            // The CSV carries notRun provenance, while the JSON is tagged with the structural
            // check JSON-WELLFORMED-1.
            FSharpList<GeneratedFile> files = ListModule.OfArray(new[]
            {
                GeneratedFiles.ofText(dir + "beckhoff_tchmi_tags.csv", "text/csv;charset=utf-8", ExportProvenance.notRun, beckhoffTcHmiTagsCsv(program)),
                GeneratedFiles.ofJson(dir + "beckhoff_tchmi_mapped_symbols.json", ExportProvenance.structural("JSON-WELLFORMED-1"), document)
            });
            return new VendorHmiTagSet("beckhoff-tchmi", "Beckhoff", "TwinCAT HMI (TcHMI)", files, rows, rows.Length, alarms.Length);
        }

        /// <summary>
        /// Returns (PLC target, address style, use XGI program). Only ls-xpbuilder sets the flag.
        /// Keys match exactly and case-sensitively, so "LS-XPBuilder" returns null, which is F#
        /// None.
        /// </summary>
        internal static FSharpOption<Tuple<string, string, bool>> plcVendorSpec(string hmiVendorKey)
        {
            switch (hmiVendorKey)
            {
                case "ls-xpbuilder":
                    return FSharpOption<Tuple<string, string, bool>>.Some(Tuple.Create("xgi", "IEC_INDEXED", true));
                case "siemens-wincc":
                    return FSharpOption<Tuple<string, string, bool>>.Some(Tuple.Create("tia", "S7_BYTE_OFFSET", false));
                case "mitsubishi-got2000":
                    return FSharpOption<Tuple<string, string, bool>>.Some(Tuple.Create("gxw3", "MELSEC_DEVICE", false));
                case "rockwell-ftview":
                    return FSharpOption<Tuple<string, string, bool>>.Some(Tuple.Create("l5x", "IEC_INDEXED", false));
                case "omron-na":
                    return FSharpOption<Tuple<string, string, bool>>.Some(Tuple.Create("sysmac", "IEC_INDEXED", false));
                case "codesys-webvisu":
                    return FSharpOption<Tuple<string, string, bool>>.Some(Tuple.Create("codesys", "IEC_INDEXED", false));
                case "beckhoff-tchmi":
                    return FSharpOption<Tuple<string, string, bool>>.Some(Tuple.Create("twincat", "IEC_INDEXED", false));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every address or unknown-vendor diagnostic uses this one code with status 422 in the
        /// hmi-scada area, and the vendor key is the subject.
        /// </summary>
        internal static ExportDiagnostic mkAddrDiag(string hmiKey, string msg)
        {
            return new ExportDiagnostic("EXPORT-E422_ADDRESS_COLLISION", 422, "hmi-scada", hmiKey, msg);
        }

        /// <summary>
        /// The vendor's program and its address validation report under the PLC target and
        /// address style of plcVendorSpec; None for an unknown key.
        /// </summary>
        internal static FSharpOption<VendorAddressValidationReport> vendorAddressReport(VendorUserFbProgram asciiProgram, VendorUserFbProgram xgiProgram, string hmiVendorKey)
        {
            var spec = plcVendorSpec(hmiVendorKey);
            if (spec == null)
                return null;
            // Item3 selects the program. For example, "siemens-wincc" is validated as
            // validateForVendor("tia", "S7_BYTE_OFFSET", asciiProgram), while "ls-xpbuilder" uses
            // xgiProgram.
            var program = spec.Value.Item3 ? xgiProgram : asciiProgram;
            return FSharpOption<VendorAddressValidationReport>.Some(VendorAddressValidation.validateForVendor(spec.Value.Item1, spec.Value.Item2, program));
        }

        /// <summary>
        /// One diagnostic per unknown vendor key. Address errors of known vendors are not raised
        /// here: without an explicit `vendors` option such vendors are filtered out afterwards.
        /// </summary>
        public static FSharpResult<Unit, FSharpList<ExportDiagnostic>> validateRequestedVendors(VendorUserFbProgram asciiProgram, VendorUserFbProgram xgiProgram, FSharpList<string> requested)
        {
            // An empty request means every key in vendorKeys. A duplicated unknown key in the
            // request produces one diagnostic per occurrence.
            FSharpList<string> candidates = requested.IsEmpty ? vendorKeys : requested;
            var diags = new List<ExportDiagnostic>();
            foreach (var key in candidates)
            {
                if (plcVendorSpec(key) == null)
                    diags.Add(mkAddrDiag(key, $"EXPORT-E422_ADDRESS_COLLISION: Unknown HMI vendor target '{key}'."));
            }
            // Ok(null) is the F# unit value, meaning success with nothing to return.
            return diags.Count == 0
                ? FSharpResult<Unit, FSharpList<ExportDiagnostic>>.NewOk(null)
                : FSharpResult<Unit, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfSeq(diags));
        }

        /// <summary>
        /// Every explicitly requested vendor must accept all explicit PLC addresses: each error
        /// finding of its address validation becomes one diagnostic, after the unknown keys.
        /// </summary>
        public static FSharpResult<Unit, FSharpList<ExportDiagnostic>> validateExplicitlyRequestedVendors(VendorUserFbProgram asciiProgram, VendorUserFbProgram xgiProgram, FSharpList<string> requested)
        {
            // Unknown-key diagnostics come first. Address errors then follow in candidate order.
            var unknown = validateRequestedVendors(asciiProgram, xgiProgram, requested);
            var diags = new List<ExportDiagnostic>();
            if (unknown.IsError)
                diags.AddRange(unknown.ErrorValue);
            FSharpList<string> candidates = requested.IsEmpty ? vendorKeys : requested;
            foreach (var key in candidates)
            {
                var report = vendorAddressReport(asciiProgram, xgiProgram, key);
                // Unknown keys are skipped here because they were already reported above.
                if (report == null)
                    continue;
                foreach (var f in report.Value.Findings)
                {
                    // Only findings whose Severity is exactly "ERROR" count; any other severity is
                    // left out. An example message is "EXPORT-E422_ADDRESS_COLLISION: omron-na:
                    // CODE SYM 'ADDR': text".
                    if (string.Equals(f.Severity, "ERROR"))
                        diags.Add(mkAddrDiag(key, $"EXPORT-E422_ADDRESS_COLLISION: {key}: {f.Code} {f.Symbol} '{f.Address}': {f.Message}"));
                }
            }
            return diags.Count == 0
                ? FSharpResult<Unit, FSharpList<ExportDiagnostic>>.NewOk(null)
                : FSharpResult<Unit, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfSeq(diags));
        }

        /// <summary>
        /// Physical outputs as (vendor key, vendor address, data type) for ARC-I3: LS XP-Builder
        /// and GOT2000 at the addresses their tag files allocate, every other vendor at the
        /// explicit hardware address.
        /// </summary>
        public static FSharpList<Tuple<string, string, string>> collectPhysicalOutputBindings(VendorUserFbProgram asciiProgram, VendorUserFbProgram xgiProgram, FSharpList<string> requested)
        {
            FSharpList<string> candidates = requested.IsEmpty ? vendorKeys : requested;
            var result = new List<Tuple<string, string, string>>();
            // Distinct lists each vendor once even if it was requested twice.
            foreach (var key in ListModule.Distinct(candidates))
            {
                // These two vendors report the addresses their own allocators assign, not the raw
                // hardware binding.
                if (string.Equals(key, "ls-xpbuilder") || string.Equals(key, "mitsubishi-got2000"))
                {
                    bool xgi = string.Equals(key, "ls-xpbuilder");
                    var program = xgi ? xgiProgram : asciiProgram;
                    // For XGI, xgiSystemOnSymbol is added at the head of the globals before the
                    // map is built, so allocation accounts for it. Only program.Globals are
                    // iterated below, so that symbol itself is never reported.
                    var map = xgi
                        ? buildXgiAddressMap(FSharpList<VendorGlobalSym>.Cons(xgiSystemOnSymbol, program.Globals))
                        : buildMelsecAddressMap(program);
                    foreach (var g in program.Globals)
                    {
                        // A global missing from the map (None) or mapped to a blank address is
                        // skipped; kept addresses are trimmed.
                        var addr = MapModule.TryFind(g.Name, map);
                        if (g.IsPhysicalOutput && addr != null && !string.IsNullOrWhiteSpace(addr.Value))
                            result.Add(Tuple.Create(key, addr.Value.Trim(), g.DataType));
                    }
                }
                else if (plcVendorSpec(key) != null)
                {
                    foreach (var g in asciiProgram.Globals)
                    {
                        if (g.IsPhysicalOutput && g.Binding is VendorAddressBinding.ExplicitHardware hw && !string.IsNullOrWhiteSpace(hw.rawAddr))
                            result.Add(Tuple.Create(key, hw.rawAddr.Trim(), g.DataType));
                    }
                }
            }
            return ListModule.OfSeq(result);
        }

        /// <summary>
        /// Alarm rows of a vendor file: the per-Work watchdog fault bits (matched to their Work as
        /// AlarmAndInterlockDictionary.build does) and every other ALARM-category global, in
        /// declaration order, each with the address addressOf gives it.
        /// </summary>
        internal static FSharpList<AlarmSource> alarmSources(VendorUserFbProgram program, ControlProjectIr ir, FSharpList<AlarmEntry> entries, FSharpFunc<VendorGlobalSym, string> addressOf)
        {
            // One queues object is shared across the whole loop over ir.Works, and each Work calls
            // dequeueFirst against it in ir.Works order.
            var queues = AlarmAndInterlockDictionary.buildSymbolQueues(program, AlarmAndInterlockDictionary.WorkFaultCommentSuffix, AlarmAndInterlockDictionary.AlarmCategory);
            var workBySymbol = MapModule.Empty<string, string>();
            foreach (var w in ir.Works)
            {
                var sym = AlarmAndInterlockDictionary.dequeueFirst(queues, AlarmAndInterlockDictionary.commentCandidates(w, AlarmAndInterlockDictionary.WorkFaultCommentSuffix));
                // A Work for which dequeueFirst returns None gets no entry. F# Map.Add replaces an
                // existing key, so if two Works receive the same symbol, the later Work's id is
                // kept.
                if (sym != null)
                    workBySymbol = workBySymbol.Add(sym.Value, w.Id);
            }
            var sources = new List<AlarmSource>();
            // The output follows declaration order in program.Globals, not Work order. A global
            // qualifies if it was matched to a Work or if its category equals AlarmCategory
            // ordinally.
            foreach (var g in program.Globals)
            {
                if (workBySymbol.ContainsKey(g.Name) || string.Equals(g.HmiCategory, AlarmAndInterlockDictionary.AlarmCategory))
                    sources.AddRange(AlarmSourcesFor(entries, addressOf, workBySymbol, g, null));
            }
            return ListModule.OfSeq(sources);
        }

        /// <summary>
        /// Keeps the candidates' order and duplicates. Unknown keys and vendors whose report is
        /// REJECTED are silently dropped, with no diagnostic.
        /// </summary>
        public static FSharpList<string> filterValidVendors(VendorUserFbProgram asciiProgram, VendorUserFbProgram xgiProgram, FSharpList<string> requested)
        {
            var isValid = new TagBindingValidator(asciiProgram, xgiProgram);
            FSharpList<string> candidates = requested.IsEmpty ? vendorKeys : requested;
            return ListModule.Filter<string>(isValid, candidates);
        }

        /// <summary>
        /// Predicate over HMI vendor keys: true when the vendor is known and its address
        /// validation has no error finding.
        /// </summary>
        [Serializable]
        internal sealed class TagBindingValidator : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Both programs are captured at construction so that Invoke can call
            /// vendorAddressReport for each key the filter tests.
            /// </summary>
            public VendorUserFbProgram asciiProgram;
            public VendorUserFbProgram xgiProgram;

            internal TagBindingValidator(VendorUserFbProgram asciiProgram, VendorUserFbProgram xgiProgram)
            {
                this.asciiProgram = asciiProgram;
                this.xgiProgram = xgiProgram;
            }

            public override bool Invoke(string hmiVendorKey)
            {
                var report = vendorAddressReport(asciiProgram, xgiProgram, hmiVendorKey);
                // Unknown keys give false. A known vendor passes unless its report status is
                // exactly "REJECTED", so warning-only reports pass.
                return report != null && !string.Equals(report.Value.Status, "REJECTED");
            }
        }

        public static FSharpList<VendorHmiTagSet> generate(ControlProjectIr ir, VendorUserFbProgram asciiProgram, VendorUserFbProgram xgiProgram, FSharpList<AlarmEntry> entries, FSharpList<string> requested)
        {
            // The set removes duplicate keys, and an empty request selects every key in
            // vendorKeys. Unknown keys match no branch below and are ignored.
            FSharpSet<string> requestedSet = requested.IsEmpty
                ? new FSharpSet<string>(vendorKeys)
                : new FSharpSet<string>(requested);

            // Output order follows this fixed if-chain, not the request order. generate itself
            // runs no address validation.
            var sets = new List<VendorHmiTagSet>();
            // Only ls-xpbuilder receives xgiProgram, which matches the XGI flag plcVendorSpec sets
            // for that key alone.
            if (requestedSet.Contains("ls-xpbuilder")) sets.Add(lsXpBuilder(ir, xgiProgram, entries));
            if (requestedSet.Contains("siemens-wincc")) sets.Add(siemensWinCc(ir, asciiProgram, entries));
            if (requestedSet.Contains("mitsubishi-got2000")) sets.Add(mitsubishiGot2000(ir, asciiProgram, entries));
            if (requestedSet.Contains("rockwell-ftview")) sets.Add(rockwellFtView(ir, asciiProgram, entries));
            if (requestedSet.Contains("omron-na")) sets.Add(omronNa(ir, asciiProgram, entries));
            if (requestedSet.Contains("codesys-webvisu")) sets.Add(codesysWebVisu(ir, asciiProgram, entries));
            if (requestedSet.Contains("beckhoff-tchmi")) sets.Add(beckhoffTcHmi(ir, asciiProgram, entries));
            return ListModule.OfSeq(sets);
        }

        public static JsonNode summaryJson(FSharpList<VendorHmiTagSet> sets)
        {
            // Emits one object per set in list order. files lists each generated file's
            // RelativePath, and vendorIdeImport is always NOT_RUN.
            return HmiScadaCommon.objectArray(ListModule.Map<VendorHmiTagSet, JsonObject>(FuncConvert.FromFunc<VendorHmiTagSet, JsonObject>(s => HmiScadaCommon.jsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("vendor", HmiScadaCommon.textNode(s.vendorKey)),
                new Tuple<string, JsonNode>("manufacturer", HmiScadaCommon.textNode(s.vendorName)),
                new Tuple<string, JsonNode>("designerTool", HmiScadaCommon.textNode(s.designerTool)),
                new Tuple<string, JsonNode>("files", HmiScadaCommon.stringArray(ListModule.Map(FuncConvert.FromFunc<GeneratedFile, string>(f => f.RelativePath), s.files))),
                new Tuple<string, JsonNode>("tagCount", JsonValue.Create(s.tagCount)),
                new Tuple<string, JsonNode>("alarmCount", JsonValue.Create(s.alarmCount)),
                new Tuple<string, JsonNode>("vendorIdeImport", HmiScadaCommon.textNode("NOT_RUN"))
            }))), sets));
        }
    }
}
