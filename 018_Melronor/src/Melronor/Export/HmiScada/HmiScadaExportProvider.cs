/*
 * Builds the hmi-scada export family from a compiled project snapshot. Its outputs are an HMI
 * panel page, an HMI tags JSON, an OPC UA nodeset with a KPI projection, per-vendor HMI tag files
 * with their zip bundle, and HTML or PDF engineering reports. generate normalizes the requested
 * targets into a TargetSelection, parses the vendors option, then hands off to BuildExportOutput.
 * BuildExportOutput resolves one canonical symbol table, builds the HMI package, alarm dictionary
 * and KPI projection, and writes only the selected files plus an ARC-I3 receipt. Inner failures
 * are thrown as ArgumentExceptions with an EXPORT- code in ParamName and become one diagnostic at
 * the outer catch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AlarmExport;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada
{
    public static partial class HmiScadaExportProvider
    {
        /// <summary>
        /// These static members forward to HmiScadaExportDefaults. selectTargets checks requests
        /// against supportedTargets, and ExportProviderAdapter exposes familyId, serviceCodes and
        /// both target sets through IExportProvider.
        /// </summary>
        public static string familyId => HmiScadaExportDefaults.ExportName;

        public static FSharpList<string> serviceCodes => HmiScadaExportDefaults.ServiceCodes;

        public static string targetScadaReportHtmlFile => HmiScadaExportDefaults.ReportHtmlFileName;

        public static string targetScadaReportPdfFile => HmiScadaExportDefaults.ReportPdfFileName;

        public static FSharpSet<string> supportedTargets => HmiScadaExportDefaults.AllTargetSet;

        internal static FSharpList<string> allTargetCodes => HmiScadaExportDefaults.AllTargetCodes;

        /// <summary>
        /// supportedSingleFormats is the report subset of targets and reaches callers only through
        /// the adapter's SupportedSingleFormats.
        /// </summary>
        public static FSharpSet<string> supportedSingleFormats => HmiScadaExportDefaults.ReportTargetSet;

        internal static FSharpList<string> reportTargetCodes => HmiScadaExportDefaults.ReportTargetCodes;

        public static string scadaReportHtmlPath => HmiScadaExportDefaults.ReportHtmlPath;

        public static string scadaReportPdfPath => HmiScadaExportDefaults.ReportPdfPath;

        public static FSharpList<ExportOptionsValidator.OptionSpec> optionSpecs => HmiScadaExportDefaults.OptionSpecs;

        public static IExportProvider provider => HmiScadaExportDefaults.DefaultProvider;

        /// Trims and lowercases the requested targets; `svc-11` folds into the `hmi` target.
        public static FSharpResult<TargetSelection, FSharpList<ExportDiagnostic>> selectTargets(FSharpSet<string> targets)
        {
            // Normalizing first makes " HMI " and "hmi" the same set element. A null entry becomes
            // "" and is then checked against supportedTargets like any other string.
            var normalized = SetModule.Map(FuncConvert.FromFunc<string, string>(t => (t ?? "").Trim().ToLowerInvariant()), targets);
            // Every unknown name is collected rather than only the first, so the caller gets one
            // diagnostic per unsupported target.
            var unsupported = SetModule.ToList(SetModule.Filter(FuncConvert.FromFunc<string, bool>(t => !supportedTargets.Contains(t)), normalized));
            if (!unsupported.IsEmpty)
            {
                // Unknown names are reported before the empty check, so a request mixing valid and
                // invalid targets fails entirely and selects nothing.
                return FSharpResult<TargetSelection, FSharpList<ExportDiagnostic>>.NewError(mapList(unsupported, unsupportedTargetDiagnostic));
            }
            // An empty target set is rejected with a single diagnostic whose target field is
            // empty.
            if (normalized.IsEmpty)
            {
                return FSharpResult<TargetSelection, FSharpList<ExportDiagnostic>>.NewError(
                    FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported(familyId, "", "No hmi-scada target was requested."), FSharpList<ExportDiagnostic>.Empty));
            }
            // The umbrella "hmi" target turns on both the panel HTML and the tags JSON. Every
            // other flag is set only by its own short code or file name. Example: {"hmi",
            // "scada-pdf"} yields Html, Tags and ScadaPdf true, and NodeSet, Vendors and ScadaHtml
            // false.
            bool hmi = normalized.Contains("hmi") || normalized.Contains("svc-11");
            bool html = hmi || normalized.Contains("hmi-html") || normalized.Contains("hmi_panel.html");
            bool tags = hmi || normalized.Contains("hmi-tags.json");
            // This flag becomes NodeSet. A bare "scada" selects the OPC UA nodeset, not the SCADA
            // reports; the reports need scada-html, scada-pdf or the report file names.
            bool opcUa =
                normalized.Contains("opcua-xml")
                || normalized.Contains("scada_opcua_nodeset.xml")
                || normalized.Contains("scada")
                || normalized.Contains("svc-12");
            bool vendors = normalized.Contains("hmi-vendors-zip");
            // Report file names from the defaults are accepted as target strings, next to the
            // short codes.
            bool scadaHtml = normalized.Contains("scada-html") || normalized.Contains(targetScadaReportHtmlFile);
            bool scadaPdf = normalized.Contains("scada-pdf") || normalized.Contains(targetScadaReportPdfFile);
            return FSharpResult<TargetSelection, FSharpList<ExportDiagnostic>>.NewOk(
                new TargetSelection(html, tags, opcUa, vendors, scadaHtml, scadaPdf));
        }

        private static ExportDiagnostic unsupportedTargetDiagnostic(string t)
        {
            // Targets are lowercased by selectTargets before reaching here, so the ordinal
            // "modbus" match still catches "Modbus-TCP". Such names get a message steering toward
            // opcua-xml or hmi-vendors-zip.
            if (t.Contains("modbus", StringComparison.Ordinal))
            {
                return ExportDiagnostics.unsupported(familyId, t,
                    "CAPABILITY_UNSUPPORTED: Modbus register mapping is not implemented in SVC-12 (NOT_RUN); use 'opcua-xml' or 'hmi-vendors-zip'. Target: " + t);
            }
            return ExportDiagnostics.unsupported(familyId, t, "Unsupported hmi-scada target: " + t);
        }

        /// Human OPC UA browse-path segment from optional string manifest key.
        internal static string layerName(JsonObject options, string key)
        {
            // A missing key and an explicit JSON null both give a null node here and end as
            // "UNASSIGNED", as does a blank string. Otherwise the trimmed text is used, e.g. "
            // Line A " becomes "Line A".
            JsonNode node = options[key];
            if (node == null)
            {
                return "UNASSIGNED";
            }
            string v = node.GetValue<string>();
            if (string.IsNullOrWhiteSpace(v))
            {
                return "UNASSIGNED";
            }
            return v.Trim();
        }

        /// <summary>
        /// Returns true when v equals any element of xs under ordinal string equality. Returns
        /// false for an empty list.
        /// </summary>
        internal static bool ContainsValue<T>(string v, T e, FSharpList<string> xs)
        {
            foreach (var x in xs)
            {
                if (string.Equals(v, x))
                {
                    return true;
                }
            }
            return false;
        }

        internal static OpcUaWorkSymbols canonicalWorkSymbolsOf(TypedPlcIr.CanonicalHmiSymbolTable canon)
        {
            // One work-id-keyed map is built per status column from the same canonical rows, so
            // all six maps share the key set of canon.ByWorkId.
            var goingMap = symbolMap(canon.ByWorkId, r => r.Going);
            var finishMap = symbolMap(canon.ByWorkId, r => r.Finish);
            var elapsedMap = symbolMap(canon.ByWorkId, r => r.ElapsedMs);
            var phaseMap = symbolMap(canon.ByWorkId, r => r.Phase);
            var tokenMap = symbolMap(canon.ByWorkId, r => r.TokenRoot);
            var faultMap = symbolMap(canon.ByWorkId, r => r.Fault);
            // The jog map differs: rows whose JogReqOpt is None are dropped. A work without a jog
            // request symbol therefore has no key here, rather than an empty value.
            var jogReqMap =
                MapModule.OfSeq(
                    SeqModule.Choose(
                        FuncConvert.FromFunc<Tuple<string, TypedPlcIr.CanonicalWorkHmiSymbolRow>, FSharpOption<Tuple<string, string>>>(pair =>
                            pair.Item2.JogReqOpt == null
                                ? null
                                : FSharpOption<Tuple<string, string>>.Some(Tuple.Create(pair.Item1, pair.Item2.JogReqOpt.Value))),
                        MapModule.ToSeq(canon.ByWorkId)));
            // The seven maps are passed positionally, so their order must match the
            // OpcUaWorkSymbols constructor.
            return new OpcUaWorkSymbols(goingMap, finishMap, elapsedMap, phaseMap, tokenMap, faultMap, jogReqMap);
        }

        private static FSharpMap<string, string> symbolMap(
            FSharpMap<string, TypedPlcIr.CanonicalWorkHmiSymbolRow> rows,
            Func<TypedPlcIr.CanonicalWorkHmiSymbolRow, string> select)
        {
            // Keeps every key of rows and swaps each row for the selected column. Example: with
            // select r => r.Going, work "W1" maps to its going symbol.
            return MapModule.Map(FuncConvert.FromFunc<string, TypedPlcIr.CanonicalWorkHmiSymbolRow, string>((_, r) => select(r)), rows);
        }

        /// <summary>
        /// Only the string fields vary between slots. directPhysicalOutputWrite is the literal
        /// false for every slot.
        /// </summary>
        internal static JsonObject slotJson(HmiUtilitySlot slot)
        {
            return obj(
                field("slotId", HmiScadaCommon.textNode(slot.slotIdValue)),
                field("panelId", HmiScadaCommon.textNode(slot.panelIdValue)),
                field("targetDevice", HmiScadaCommon.textNode(slot.targetDeviceValue)),
                field("plcReadTag", HmiScadaCommon.textNode(slot.plcReadTagValue)),
                field("plcWriteTag", HmiScadaCommon.textNode(slot.plcWriteTagValue)),
                field("lampColorOn", HmiScadaCommon.textNode(slot.lampColorOnValue)),
                field("directPhysicalOutputWrite", JsonValue.Create(false)),
                field("safetyGuard", HmiScadaCommon.textNode(slot.safetyGuardValue)));
        }

        /// <summary>
        /// Writes one unit slot with homeReady as a JSON boolean and its modes as a string array.
        /// </summary>
        internal static JsonObject unitJson(HmiUnitSlot unit)
        {
            return obj(
                field("unitSlotId", HmiScadaCommon.textNode(unit.unitSlotIdValue)),
                field("unitName", HmiScadaCommon.textNode(unit.unitNameValue)),
                field("system", HmiScadaCommon.textNode(unit.systemValue)),
                field("homeReady", JsonValue.Create(unit.homeReadyValue)),
                field("modes", HmiScadaCommon.stringArray(unit.modesValue)));
        }

        /// <summary>
        /// Groups the interface plan's symbols into push buttons, states and lamps. Jog bindings
        /// are kept only where PlcJogDeclared is true. Every writable parameter is kept.
        /// </summary>
        internal static JsonObject hmiPlanJson(HmiInterfacePlan plan)
        {
            return obj(
                field("schema", HmiScadaCommon.textNode(plan.Schema)),
                field("schemaSha256", HmiScadaCommon.textNode(plan.SchemaSha256)),
                field("heartbeatIn", HmiScadaCommon.textNode(plan.HeartbeatInSymbol)),
                field("commOk", HmiScadaCommon.textNode(plan.CommOkSymbol)),
                field("pushButtons", obj(
                    field("estop", HmiScadaCommon.textNode(plan.EstopSymbol)),
                    field("modeAuto", HmiScadaCommon.textNode(plan.ModeAutoPbSymbol)),
                    field("modeManual", HmiScadaCommon.textNode(plan.ModeManualPbSymbol)),
                    field("start", HmiScadaCommon.textNode(plan.StartPbSymbol)),
                    field("stop", HmiScadaCommon.textNode(plan.StopPbSymbol)),
                    field("hold", HmiScadaCommon.textNode(plan.HoldPbSymbol)),
                    field("step", HmiScadaCommon.textNode(plan.StepPbSymbol)),
                    field("singleCycle", HmiScadaCommon.textNode(plan.SingleCyclePbSymbol)),
                    field("homing", HmiScadaCommon.textNode(plan.HomingPbSymbol)),
                    field("alarmReset", HmiScadaCommon.textNode(plan.AlarmResetPbSymbol)),
                    field("buzzerStop", HmiScadaCommon.textNode(plan.BuzzerStopPbSymbol)))),
                field("states", obj(
                    field("modeAuto", HmiScadaCommon.textNode(plan.ModeAutoStSymbol)),
                    field("modeManual", HmiScadaCommon.textNode(plan.ModeManualStSymbol)),
                    field("runActive", HmiScadaCommon.textNode(plan.RunActiveStSymbol)),
                    field("hold", HmiScadaCommon.textNode(plan.HoldStSymbol)),
                    field("originOk", HmiScadaCommon.textNode(plan.OriginOkStSymbol)),
                    field("firstFaultCode", HmiScadaCommon.textNode(plan.FirstFaultCodeSymbol)),
                    field("silentStop", HmiScadaCommon.textNode(plan.SilentStopActiveSymbol)),
                    field("silentStopWorkCode", HmiScadaCommon.textNode(plan.SilentStopWorkCodeSymbol)),
                    field("cycleCount", HmiScadaCommon.textNode(plan.CycleCountSymbol)))),
                field("lamps", obj(
                    field("red", HmiScadaCommon.textNode(plan.LampRedSymbol)),
                    field("amber", HmiScadaCommon.textNode(plan.LampAmberSymbol)),
                    field("green", HmiScadaCommon.textNode(plan.LampGreenSymbol)),
                    field("buzzer", HmiScadaCommon.textNode(plan.BuzzerOutSymbol)))),
                field("jogBindings", HmiScadaCommon.objectArray(
                    mapList(filterList(plan.JogBindings, j => j.PlcJogDeclared), jogBindingJson))),
                field("writableParams", HmiScadaCommon.objectArray(
                    mapList(plan.WritableParams, writableParamJson))));
        }

        /// <summary>
        /// Absent options become empty strings: a binding without a target channel writes "", and
        /// so does each interlock whose reason is None. sourceExpr is always the interlock tuple's
        /// first element.
        /// </summary>
        private static JsonObject jogBindingJson(HmiJogTagBinding j)
        {
            return obj(
                field("workId", HmiScadaCommon.textNode(j.WorkId)),
                field("workName", HmiScadaCommon.textNode(j.WorkName)),
                field("system", HmiScadaCommon.textNode(j.SystemName)),
                field("flow", HmiScadaCommon.textNode(j.FlowName)),
                field("jogReqSymbol", HmiScadaCommon.textNode(j.JogReqSymbol)),
                field("jogGrantSymbol", HmiScadaCommon.textNode(j.JogGrantSymbol)),
                field("peerWorkIds", HmiScadaCommon.stringArray(j.PeerWorkIds)),
                field("zonePeerWorkIds", HmiScadaCommon.stringArray(j.ZonePeerWorkIds)),
                field("targetChannelSymbol", HmiScadaCommon.textNode(j.TargetChannelSymbolOpt == null ? "" : j.TargetChannelSymbolOpt.Value)),
                field("interlocks", HmiScadaCommon.objectArray(mapList(j.Interlocks, interlock =>
                    obj(
                        field("sourceExpr", HmiScadaCommon.textNode(interlock.Item1)),
                        field("reason", HmiScadaCommon.textNode(interlock.Item2 == null ? "" : interlock.Item2.Value)))))));
        }

        /// <summary>
        /// The data type is written by its kind name. Min and max go through scalarValueNodeOpt, so
        /// that helper decides how an absent bound is rendered.
        /// </summary>
        private static JsonObject writableParamJson(HmiWritableParamBinding p)
        {
            return obj(
                field("qualifiedName", HmiScadaCommon.textNode(p.QualifiedName)),
                field("displayName", HmiScadaCommon.textNode(p.DisplayName)),
                field("dataType", HmiScadaCommon.textNode(HmiScadaCommon.scalarKindName(p.DataType))),
                field("min", HmiScadaCommon.scalarValueNodeOpt(p.MinOpt)),
                field("max", HmiScadaCommon.scalarValueNodeOpt(p.MaxOpt)),
                field("writeReqSymbol", HmiScadaCommon.textNode(p.WriteReqSymbol)),
                field("writeValSymbol", HmiScadaCommon.textNode(p.WriteValSymbol)),
                field("appliedSymbol", HmiScadaCommon.textNode(p.AppliedSymbol)));
        }

        /// Interface tags JSON: unit and utility slots, work status symbols and the legacy I/O binding plan.
        public static JsonObject hmiTagsJson(
            ExportSnapshot snapshot,
            HmiPackage package,
            ScadaAndOeePackage scada,
            ArcI3Receipt receipt,
            OpcUaWorkSymbols symbols,
            FSharpOption<HmiInterfacePlan> hmiPlanOpt)
        {
            // Project identity and the work list come from the snapshot's IR. Slots, menus and the
            // bottleneck come from the package and SCADA projection passed in. All of these are
            // expected to stem from the same snapshot.
            ControlProjectIr ir = snapshot.Ir;
            // Without an IO plan, hmiPlan is a string marker instead of an object, so readers of
            // this JSON must accept either node type.
            JsonNode hmiPlan =
                hmiPlanOpt == null
                    ? HmiScadaCommon.textNode("NOT_AVAILABLE_NO_IO_PLAN_V2")
                    : hmiPlanJson(hmiPlanOpt.Value);
            // arcI3Receipt and alarmDictionary are relative paths of files BuildExportOutput
            // writes whenever it emits this JSON. The legacy binding list keeps only plan rows
            // with at least one non-empty phase, token or elapsed register address.
            return obj(
                field("schema", HmiScadaCommon.textNode("melronor-hmi-tags/2.0")),
                field("regionContract", HmiScadaCommon.textNode("PLC-HMI-REGION-1")),
                field("projectName", HmiScadaCommon.textNode(ir.ProjectName)),
                field("projectUid", HmiScadaCommon.textNode(ir.ProjectUid)),
                field("languageVersion", HmiScadaCommon.textNode(ir.LanguageVersion)),
                field("sourceHash", HmiScadaCommon.textNode(snapshot.NormalizedSourceHash)),
                field("sealDigest", HmiScadaCommon.textNode(snapshot.SealDigest)),
                field("directPhysicalOutputWriteTags", JsonValue.Create(receipt.ReceiptDirectPhysicalOutputWriteTagCount)),
                field("arcI3Receipt", HmiScadaCommon.textNode("hmi/hmi-arc-i3-receipt.json")),
                field("bottleneckWorkId", HmiScadaCommon.textNode(scada.bottleneckWorkId)),
                field("standardMenus", HmiScadaCommon.stringArray(package.standardMenusValue)),
                field("unitSlots", HmiScadaCommon.objectArray(mapList(package.unitSlotsValue, unitJson))),
                field("utilitySlots", HmiScadaCommon.objectArray(mapList(package.utilitySlotsValue, slotJson))),
                field("hmiPlan", hmiPlan),
                field("works", HmiScadaCommon.objectArray(mapList(ir.Works, w => workJson(symbols, w)))),
                field("legacyIoBindingPlan", HmiScadaCommon.objectArray(
                    mapList(
                        filterList(ir.IoBindingPlan, b =>
                            !string.IsNullOrEmpty(b.PhaseRegisterAddress)
                            || !string.IsNullOrEmpty(b.TokenRootRegisterAddress)
                            || !string.IsNullOrEmpty(b.ElapsedMsRegisterAddress)),
                        b => obj(
                            field("workId", HmiScadaCommon.textNode(b.WorkId)),
                            field("qualifiedId", HmiScadaCommon.textNode(b.QualifiedId)),
                            field("stsPhaseRegister", HmiScadaCommon.textNode(b.PhaseRegisterAddress)),
                            field("stsTokenRegister", HmiScadaCommon.textNode(b.TokenRootRegisterAddress)),
                            field("stsElapsedMsRegister", HmiScadaCommon.textNode(b.ElapsedMsRegisterAddress)))))),
                field("alarmDictionary", HmiScadaCommon.textNode("hmi/alarm_interlock_dictionary.json")),
                field("physicalConnected", JsonValue.Create(false)),
                field("physicalAcceptance", HmiScadaCommon.textNode("NOT_RUN")));
        }

        /// <summary>
        /// Each status symbol is looked up by work id in the canonical maps; the token and jog maps
        /// are not used for this entry. The watchdog comes from CodegenEngine.getWorkWatchdogMs
        /// rather than a field of the work.
        /// </summary>
        private static JsonObject workJson(OpcUaWorkSymbols symbols, IrWork w)
        {
            return obj(
                field("workId", HmiScadaCommon.textNode(w.Id)),
                field("qualifiedId", HmiScadaCommon.textNode(w.QualifiedId)),
                field("sourceName", HmiScadaCommon.textNode(w.SourceName)),
                field("system", HmiScadaCommon.textNode(w.SystemName)),
                field("systemInstanceId", HmiScadaCommon.textNode(w.SystemInstanceId)),
                field("flow", HmiScadaCommon.textNode(w.FlowName)),
                field("durationMs", JsonValue.Create(w.DurationMs)),
                field("watchdogMs", JsonValue.Create(CodegenEngine.getWorkWatchdogMs(w))),
                field("statusSymbols", obj(
                    field("going", HmiScadaCommon.textNode(HmiScadaCommon.lookupWorkSymbol(symbols.goingMap, w.Id))),
                    field("finish", HmiScadaCommon.textNode(HmiScadaCommon.lookupWorkSymbol(symbols.finishMap, w.Id))),
                    field("elapsedMs", HmiScadaCommon.textNode(HmiScadaCommon.lookupWorkSymbol(symbols.elapsedMsMap, w.Id))),
                    field("phase", HmiScadaCommon.textNode(HmiScadaCommon.lookupWorkSymbol(symbols.phaseMap, w.Id))),
                    field("faultHs03", HmiScadaCommon.textNode(HmiScadaCommon.lookupWorkSymbol(symbols.faultMap, w.Id))))),
                field("directPhysicalOutputWrite", JsonValue.Create(false)));
        }

        /// Rejects a PlcWriteTag that several utility slots share.
        public static FSharpResult<Unit, ExportDiagnostic> validateUniqueSlotWriteTags(HmiPackage package)
        {
            // Groups utility slots by exact, case-sensitive write tag, skipping blank tags. A text
            // line is kept only for groups with more than one slot.
            var utilityTags =
                ListModule.Choose(
                    FuncConvert.FromFunc<Tuple<string, FSharpList<HmiUtilitySlot>>, FSharpOption<string>>(group =>
                    {
                        var xs = group.Item2;
                        if (xs.Length > 1)
                        {
                            // Each colliding slot is listed as slotId(device). Example: slots S1
                            // on D1 and S2 on D2 both writing "M100" give "M100 -> [S1(D1),
                            // S2(D2)]".
                            var devices = string.Join(", ", mapList(xs, s => $"{s.slotIdValue}({s.targetDeviceValue})"));
                            return FSharpOption<string>.Some($"{group.Item1} -> [{devices}]");
                        }
                        return null;
                    }),
                    ListModule.GroupBy(
                        FuncConvert.FromFunc<HmiUtilitySlot, string>(s => s.plcWriteTagValue),
                        filterList(package.utilitySlotsValue, s => !string.IsNullOrWhiteSpace(s.plcWriteTagValue))));
            if (utilityTags.IsEmpty)
            {
                // null is how F# unit is passed from C#, so this is the success case.
                return FSharpResult<Unit, ExportDiagnostic>.NewOk(null);
            }
            // All collisions go into one E500 diagnostic, joined by "; " and attributed to
            // hmi-tags.json.
            return FSharpResult<Unit, ExportDiagnostic>.NewError(
                new ExportDiagnostic("EXPORT-E500_DUPLICATE_HMI_WRITE_TAG", 500, familyId, "hmi-tags.json",
                    "Duplicate HMI PlcWriteTag assignment across utilitySlots: " + string.Join("; ", utilityTags)));
        }

        // ArgumentExceptions whose ParamName starts with "EXPORT-" carry a typed diagnostic code.
        internal static ExportDiagnostic diagnosticOfException(string target, Exception error)
        {
            // This pairs with okOrThrow and throwFirst, which put a diagnostic's Code into
            // ParamName, so thrown diagnostics come back with their code intact.
            if (error is ArgumentException e && e.ParamName != null && e.ParamName.StartsWith("EXPORT-", StringComparison.Ordinal))
            {
                // The status is read from the code text. "EXPORT-E422_ADDRESS_COLLISION" gives
                // 422, a code containing E400 gives 400, and any other EXPORT- code gives 500.
                int status = e.ParamName.Contains("E400") ? 400 : e.ParamName.Contains("E422") ? 422 : 500;
                return new ExportDiagnostic(e.ParamName, status, familyId, target, e.Message);
            }
            // Other exception types, and ArgumentExceptions without the EXPORT- prefix, become an
            // internal failure prefixed with the exception's type name.
            return ExportDiagnostics.internalFailure(familyId, target, error.GetType().Name + ": " + error.Message);
        }

        internal static void AddSelectedReports(
            ExportSnapshot snapshot,
            JsonObject options,
            FSharpList<string> vendorKeys,
            TargetSelection selection,
            ControlProjectIr ir,
            FSharpOption<HmiInterfacePlan> hmiPlanOpt,
            FSharpOption<VendorUserFbProgram> asciiProgram,
            HmiPackage package,
            ScadaKpiProjection projection,
            FSharpList<AlarmEntry> entries,
            OpcUaWorkSymbols symbols,
            OpcUaHierarchyNames names,
            List<GeneratedFile> files,
            OpcUaNodeSetInput opcInput,
            FSharpOption<Tuple<FSharpList<HmiTagRow>, OpcUaNodeSetSummary>> nodeSetResult,
            FSharpOption<VendorUserFbProgram> xgiProgramOpt,
            FSharpList<VendorHmiTagSet> vendorSets,
            FSharpList<Tuple<string, string, string>> physOutputs)
        {
            Tuple<FSharpList<HmiTagRow>, OpcUaNodeSetSummary> nodeSetRendered;
            // Reuses the nodeset rows and summary when the nodeset target already produced them.
            // Otherwise the nodeset is rendered in memory for the report only: its second and
            // third elements are kept and no file is added.
            if (nodeSetResult != null)
            {
                nodeSetRendered = nodeSetResult.Value;
            }
            else
            {
                var rendered = okOrThrow(OpcUaNodeSetEmitter.render(opcInput));
                nodeSetRendered = Tuple.Create(rendered.Item2, rendered.Item3);
            }
            var nodeRows = nodeSetRendered.Item1;
            var summary = nodeSetRendered.Item2;

            FSharpList<VendorHmiTagSet> reportVendorSets;
            FSharpList<Tuple<string, string, string>> reportPhysOutputs;
            // The report covers vendor tags even when no vendor files are emitted. With the
            // vendors target, the generated sets are reused. Otherwise they are regenerated here
            // from the lowered program, if it exists, and kept out of the file list.
            if (selection.Vendors)
            {
                reportVendorSets = vendorSets;
                reportPhysOutputs = physOutputs;
            }
            else if (asciiProgram != null)
            {
                var ascii = asciiProgram.Value;
                // Reuses the XGI program lowered earlier if there is one; otherwise lowers it
                // again with the same human-readable policy.
                var xgi =
                    xgiProgramOpt != null
                        ? xgiProgramOpt.Value
                        : VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, FSharpOption<SdfDocument>.Some(snapshot.Sdf), ir);
                // An explicit vendors option was already fully validated in BuildExportOutput and
                // is used as is. Otherwise only the vendors that pass filterValidVendors are
                // described.
                var requested =
                    options.ContainsKey("vendors")
                        ? vendorKeys
                        : VendorHmiTagExporters.filterValidVendors(ascii, xgi, vendorKeys);
                reportVendorSets = VendorHmiTagExporters.generate(ir, ascii, xgi, entries, requested);
                // Physical outputs from the chosen vendors are appended to the given list and
                // duplicates removed, mirroring BuildExportOutput.
                reportPhysOutputs =
                    ListModule.Distinct(ListModule.Append(physOutputs, VendorHmiTagExporters.collectPhysicalOutputBindings(ascii, xgi, requested)));
            }
            else
            {
                reportVendorSets = FSharpList<VendorHmiTagSet>.Empty;
                reportPhysOutputs = physOutputs;
            }

            var allRows =
                ListModule.Append(
                    slotRows(package),
                    ListModule.Append(
                        nodeRows,
                        ListModule.Collect(FuncConvert.FromFunc<VendorHmiTagSet, FSharpList<HmiTagRow>>(s => s.rows), reportVendorSets)));
            // The report's receipt is verified over slot rows, nodeset rows and vendor rows
            // whatever files were emitted. It can therefore cover more tags than
            // hmi-arc-i3-receipt.json, and a failed verification aborts the whole export.
            var receipt = okOrThrow(ArcI3BijectionVerifier.verifyWithPhysicalOutputs(reportPhysOutputs, allRows));
            // HTML and PDF are built from this one input object, so both formats describe the same
            // data.
            var engIn = new ScadaEngineeringReportInput(
                snapshot, names, package, hmiPlanOpt, projection, symbols, entries, receipt, summary, reportVendorSets, options);
            if (selection.ScadaHtml)
            {
                files.Add(ScadaAndHmiEngineeringReportEmitter.generateHtml(engIn));
            }
            if (selection.ScadaPdf)
            {
                files.Add(ScadaAndHmiEngineeringReportEmitter.generatePdf(engIn));
            }
        }

        internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> BuildExportOutput(
            ExportSnapshot snapshot,
            FSharpSet<string> targets,
            JsonObject options,
            FSharpList<string> vendorKeys,
            TargetSelection selection)
        {
            // The whole build runs in this try. Any exception, including the deliberate EXPORT-
            // ArgumentExceptions, ends the run with one diagnostic and no files.
            try
            {
                var ir = snapshot.Ir;
                var typedChannels = snapshot.TypedChannels;
                // The canonical table is resolved once and feeds the HMI package, the OPC UA
                // symbol maps and the HMI plan, keeping symbol names consistent across all
                // outputs.
                var canon = TypedPlcIr.resolveCanonicalHmiSymbolTable(snapshot.Sdf, ir);
                // canon.HmiPlan is exposed only when the snapshot has an IO plan v2; otherwise
                // every downstream builder receives None.
                var hmiPlanOpt =
                    snapshot.IoPlanV2 == null
                        ? null
                        : FSharpOption<HmiInterfacePlan>.Some(canon.HmiPlan);
                FSharpOption<VendorUserFbProgram> asciiProgram;
                string vendorUserFbLowerErr;
                // Lowering the vendor program may fail. The error text is kept for the
                // vendor-target exception and the preview's plcProgramLowering field. Steps that
                // need the program are then skipped or produce empty results.
                try
                {
                    asciiProgram = FSharpOption<VendorUserFbProgram>.Some(snapshot.VendorUserFbProgramLazy.Value);
                    vendorUserFbLowerErr = "";
                }
                catch (Exception ex)
                {
                    asciiProgram = null;
                    vendorUserFbLowerErr = ex.GetType().Name + ": " + ex.Message;
                }
                // The package is built from the same canon table, so slot and unit symbols match
                // the OPC UA and tag outputs.
                var package = WebHmiHtmlEmitter.generateHmiPackageWithResolved(
                    FSharpOption<SdfDocument>.Some(snapshot.Sdf),
                    FSharpOption<TypedPlcIr.CanonicalHmiSymbolTable>.Some(canon),
                    ir);
                // Duplicate slot write tags stop the export here with E500, before any file is
                // produced.
                okOrThrow(validateUniqueSlotWriteTags(package));
                // No telemetry is passed, so the KPIs and SCADA metrics come from the IR alone.
                var projection = ScadaKpiAndStageProjection.projectWithTelemetry(ir, null);
                // The alarm dictionary works without the lowered program, since asciiProgram may
                // be None here.
                var entries = AlarmAndInterlockDictionary.build(ir, typedChannels, asciiProgram, hmiPlanOpt);
                // Canonical-only symbol surface: every OPC UA / HMI variable resolves from `canon` rows.
                var symbols = canonicalWorkSymbolsOf(canon);
                // Missing hierarchy options each become UNASSIGNED. The line level of the
                // hierarchy is the project name, as the preview shows.
                var names = new OpcUaHierarchyNames(
                    layerName(options, "enterprise"),
                    layerName(options, "site"),
                    layerName(options, "area"));
                var files = new List<GeneratedFile>();
                // Rows always start with the slot rows and gain nodeset and vendor rows only for
                // selected targets. This list is the input the ARC-I3 receipt verifies.
                var rows = new List<HmiTagRow>();
                rows.AddRange(slotRows(package));
                if (selection.Html)
                {
                    files.Add(GeneratedFiles.ofText("hmi/hmi_panel.html", "text/html;charset=utf-8", ExportProvenance.notRun, package.hmiHtmlValue));
                }
                var opcInput = new OpcUaNodeSetInput(ir, typedChannels, hmiPlanOpt, symbols, projection.kpis, names);
                FSharpOption<Tuple<FSharpList<HmiTagRow>, OpcUaNodeSetSummary>> opcNodeSet = null;
                // Selecting the nodeset also writes the KPI projection JSON. The generated rows
                // and summary are kept so the reports need not render again.
                if (selection.NodeSet)
                {
                    var generated = okOrThrow(OpcUaNodeSetEmitter.generate(opcInput, "scada/scada_opcua_nodeset.xml"));
                    files.Add(generated.Item1);
                    rows.AddRange(generated.Item2);
                    files.Add(GeneratedFiles.ofJson("scada/scada_kpi_projection.json", ExportProvenance.notRun, ScadaKpiAndStageProjection.toJson(projection)));
                    opcNodeSet = FSharpOption<Tuple<FSharpList<HmiTagRow>, OpcUaNodeSetSummary>>.Some(Tuple.Create(generated.Item2, generated.Item3));
                }
                // opcSummary stays None when the nodeset was not generated, and the preview then
                // shows NOT_REQUESTED.
                var opcSummary =
                    opcNodeSet == null
                        ? null
                        : FSharpOption<OpcUaNodeSetSummary>.Some(opcNodeSet.Value.Item2);

                // The presence of the vendors key counts as an explicit request, even when it
                // holds the default list. It turns on strict validation of every named vendor.
                bool explicitVendorTarget = options.ContainsKey("vendors");
                // Keys stay empty when vendors are neither a target nor an explicit option, which
                // later limits physical outputs to the program's own globals.
                var requestedKeys =
                    selection.Vendors || explicitVendorTarget
                        ? vendorKeys
                        : FSharpList<string>.Empty;
                FSharpList<VendorHmiTagSet> vendorSets;
                FSharpOption<VendorUserFbProgram> xgiProgramOpt;
                if (selection.Vendors)
                {
                    // The vendor target cannot proceed without the lowered program. The failure
                    // becomes an E422 diagnostic through diagnosticOfException.
                    if (asciiProgram == null)
                    {
                        throw new ArgumentException("Vendor HMI tags need the lowered vendor program: " + vendorUserFbLowerErr, "EXPORT-E422_UNSUPPORTED");
                    }
                    var ascii = asciiProgram.Value;
                    var xgi = VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, FSharpOption<SdfDocument>.Some(snapshot.Sdf), ir);
                    FSharpList<string> generateKeys;
                    // With an explicit list, every named vendor must be supported and the first
                    // failure is thrown.
                    if (explicitVendorTarget)
                    {
                        throwFirst(VendorHmiTagExporters.validateExplicitlyRequestedVendors(ascii, xgi, vendorKeys));
                        generateKeys = vendorKeys;
                    }
                    else
                    {
                        // Without an explicit list, the default keys are validated and then
                        // narrowed to vendors whose address rules fit all explicit PLC addresses.
                        // An empty result is E422_ADDRESS_COLLISION.
                        throwFirst(VendorHmiTagExporters.validateRequestedVendors(ascii, xgi, vendorKeys));
                        var requested = VendorHmiTagExporters.filterValidVendors(ascii, xgi, vendorKeys);
                        if (requested.IsEmpty)
                        {
                            throw new ArgumentException(
                                "EXPORT-E422_ADDRESS_COLLISION: No HMI vendor target supports all explicit PLC addresses in this source.",
                                "EXPORT-E422_ADDRESS_COLLISION");
                        }
                        // The narrowed list replaces requestedKeys, so the physical-output
                        // collection below uses the same vendors as the generated files.
                        requestedKeys = requested;
                        generateKeys = requested;
                    }
                    vendorSets = VendorHmiTagExporters.generate(ir, ascii, xgi, entries, generateKeys);
                    // Each vendor set adds its files to the output and its rows to the receipt
                    // input.
                    foreach (var set in vendorSets)
                    {
                        files.AddRange(set.files);
                        rows.AddRange(set.rows);
                    }
                    // The lowered XGI program is kept so physical-output collection and the
                    // reports can reuse it.
                    xgiProgramOpt = FSharpOption<VendorUserFbProgram>.Some(xgi);
                }
                else if (explicitVendorTarget)
                {
                    // Explicit `vendors` option without vendor target: validate but do not emit files.
                    if (asciiProgram == null)
                    {
                        // Without a lowered program there is nothing to check against, so an
                        // explicit option passes without validation.
                        vendorSets = FSharpList<VendorHmiTagSet>.Empty;
                        xgiProgramOpt = null;
                    }
                    else
                    {
                        var ascii = asciiProgram.Value;
                        var xgi = VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, FSharpOption<SdfDocument>.Some(snapshot.Sdf), ir);
                        // An explicit vendors option is still checked strictly here, even though
                        // no vendor files are emitted.
                        throwFirst(VendorHmiTagExporters.validateExplicitlyRequestedVendors(ascii, xgi, vendorKeys));
                        vendorSets = FSharpList<VendorHmiTagSet>.Empty;
                        xgiProgramOpt = FSharpOption<VendorUserFbProgram>.Some(xgi);
                    }
                }
                else
                {
                    vendorSets = FSharpList<VendorHmiTagSet>.Empty;
                    xgiProgramOpt = null;
                }

                FSharpList<Tuple<string, string, string>> physOutputs;
                // With no lowered program there are no physical-output bindings, and the receipt
                // sees only tag rows.
                if (asciiProgram == null)
                {
                    physOutputs = FSharpList<Tuple<string, string, string>>.Empty;
                }
                else
                {
                    var ascii = asciiProgram.Value;
                    // Physical outputs start from the program's output globals that have explicit
                    // hardware addresses.
                    var globals = ListModule.Choose(
                        FuncConvert.FromFunc<VendorGlobalSym, FSharpOption<Tuple<string, string, string>>>(physicalOutputBinding),
                        ascii.Globals);
                    // Vendor-specific bindings are added only when vendors were requested;
                    // duplicates across both sources are removed.
                    if (requestedKeys.IsEmpty)
                    {
                        physOutputs = globals;
                    }
                    else
                    {
                        // Reuses the XGI program from the vendor branches when one of them lowered
                        // it.
                        var xgiForPhys =
                            xgiProgramOpt != null
                                ? xgiProgramOpt.Value
                                : VendorUserFbIr.lowerWithPolicy(VendorSymbolPolicy.LsXgiHumanReadable, FSharpOption<SdfDocument>.Some(snapshot.Sdf), ir);
                        physOutputs = ListModule.Distinct(
                            ListModule.Append(globals, VendorHmiTagExporters.collectPhysicalOutputBindings(ascii, xgiForPhys, requestedKeys)));
                    }
                }

                // ARC-I3 is part of preview readiness, not only a validator. It proves the canonical
                // work Tag / PLC Address mirror set and records direct physical writes.
                var receipt = okOrThrow(ArcI3BijectionVerifier.verifyWithPhysicalOutputs(physOutputs, ListModule.OfSeq(rows)));
                // The receipt file is written for every selection, even one that emits only
                // reports. hmi-tags.json and the preview point to this path.
                var arcFile = GeneratedFiles.ofJson("hmi/hmi-arc-i3-receipt.json", ExportProvenance.structural("ARC-I3-AUDIT-1"), ArcI3BijectionVerifier.receiptJson(receipt));
                files.Add(arcFile);

                FSharpList<GeneratedFile> alarmFiles;
                // The alarm dictionary is written as JSON and CSV when tags or the vendor bundle
                // are produced. The same two files are kept for the zip.
                if (selection.Tags || selection.Vendors)
                {
                    var dictFile = GeneratedFiles.ofJson("hmi/alarm_interlock_dictionary.json", ExportProvenance.notRun, AlarmAndInterlockDictionary.toJson(ir, entries));
                    var csvFile = GeneratedFiles.ofText("hmi/alarm_interlock_dictionary.csv", "text/csv;charset=utf-8", ExportProvenance.notRun, AlarmAndInterlockDictionary.toCsv(entries));
                    files.Add(dictFile);
                    files.Add(csvFile);
                    alarmFiles = ListModule.OfArray(new[] { dictFile, csvFile });
                }
                else
                {
                    alarmFiles = FSharpList<GeneratedFile>.Empty;
                }

                // hmi-tags.json takes the receipt computed above, so its
                // directPhysicalOutputWriteTags count matches hmi-arc-i3-receipt.json.
                if (selection.Tags)
                {
                    files.Add(GeneratedFiles.ofJson("hmi/hmi-tags.json", ExportProvenance.structural("ARC-I3-AUDIT-1"),
                        hmiTagsJson(snapshot, package, projection.legacy, receipt, symbols, hmiPlanOpt)));
                }

                if (selection.Vendors)
                {
                    // The zip holds vendor files under their path below hmi/vendors/, followed by
                    // the alarm files and the receipt flattened to their file names.
                    var archiveEntries =
                        ListModule.Append(
                            mapList(
                                ListModule.Collect(FuncConvert.FromFunc<VendorHmiTagSet, FSharpList<GeneratedFile>>(s => s.files), vendorSets),
                                vendorArchiveEntry),
                            ListModule.Append(
                                mapList(alarmFiles, flatArchiveEntry),
                                FSharpList<DeterministicArchiveWriter.ArchiveEntry>.Cons(flatArchiveEntry(arcFile), FSharpList<DeterministicArchiveWriter.ArchiveEntry>.Empty)));
                    // A failure from the archive writer is thrown as its diagnostic and ends the
                    // export.
                    var bytes = okOrThrow(DeterministicArchiveWriter.build(archiveEntries, true));
                    files.Add(GeneratedFiles.ofBytes("hmi/hmi_vendors_bundle.zip", "application/zip", ExportProvenance.structural("DETERMINISTIC-ZIP-1"), bytes));
                }

                // Reports run last because they reuse the nodeset, vendor and physical-output
                // results computed above and append to the same file list.
                if (selection.ScadaHtml || selection.ScadaPdf)
                {
                    AddSelectedReports(snapshot, options, vendorKeys, selection, ir, hmiPlanOpt,
                        asciiProgram, package, projection, entries, symbols, names,
                        files, opcInput, opcNodeSet, xgiProgramOpt, vendorSets, physOutputs);
                }

                // An ordinal sort by relative path makes the file list and manifest independent of
                // the order in which files were added.
                var sortedFiles = ListModule.SortWith(
                    FuncConvert.FromFunc<GeneratedFile, GeneratedFile, int>((a, b) => string.CompareOrdinal(a.RelativePath, b.RelativePath)),
                    ListModule.OfSeq(files));
                var scada = projection.legacy;

                // When no source commit SHA is given, the header states UNAVAILABLE_NOT_INFERRED
                // instead of deriving one.
                var headerFields = ListModule.OfArray(new[]
                {
                    field("schema", HmiScadaCommon.textNode("melronor.engineering.hmi-scada/1")),
                    field("family", HmiScadaCommon.textNode(familyId)),
                    field("serviceCodes", HmiScadaCommon.stringArray(serviceCodes)),
                    field("project", HmiScadaCommon.textNode(ir.ProjectName)),
                    field("projectUid", HmiScadaCommon.textNode(ir.ProjectUid)),
                    field("languageVersion", HmiScadaCommon.textNode(ir.LanguageVersion)),
                    field("sourceHash", HmiScadaCommon.textNode(snapshot.NormalizedSourceHash)),
                    field("exactRequestSha256", HmiScadaCommon.textNode(snapshot.ExactRequestSha256)),
                    field("sourceSha", HmiScadaCommon.textNode(snapshot.SourceCommitSha)),
                    field("sourceShaStatus", HmiScadaCommon.textNode(
                        string.IsNullOrEmpty(snapshot.SourceCommitSha) ? "UNAVAILABLE_NOT_INFERRED" : "PROVIDED")),
                    field("buildCommit", HmiScadaCommon.textNode(snapshot.BuildCommit)),
                    field("sealDigest", HmiScadaCommon.textNode(snapshot.SealDigest)),
                });
                // Projection header pairs from SnapshotBuilder sit between the header and body
                // fields of the preview.
                var projectionFields = mapList(
                    SnapshotBuilder.projectionHeaderPairs(snapshot, familyId),
                    pair => field(pair.Item1, HmiScadaCommon.textNode(pair.Item2)));
                // Counts distinct PLC symbols that trigger work-fault entries. Example: three
                // WORK_FAULT_HS03 entries on symbols F1, F1 and F2 give 2.
                var exposedPlcFaultBits =
                    ListModule.Distinct(
                        mapList(
                            filterList(entries, e => string.Equals(e.triggerRole, "WORK_FAULT_HS03")),
                            e => e.triggerSymbol)).Length;
                // targets lists the caller's raw target strings sorted, not the normalized ones.
                // throughputStatus records whether a throughput value exists. opcua reads
                // NOT_REQUESTED when the nodeset was not generated.
                var bodyFields = ListModule.OfArray(new[]
                {
                    field("targets", HmiScadaCommon.stringArray(ListModule.Sort(SetModule.ToList(targets)))),
                    field("selection", obj(
                        field("html", JsonValue.Create(selection.Html)),
                        field("tags", JsonValue.Create(selection.Tags)),
                        field("nodeSet", JsonValue.Create(selection.NodeSet)),
                        field("vendors", JsonValue.Create(selection.Vendors)),
                        field("scadaHtml", JsonValue.Create(selection.ScadaHtml)),
                        field("scadaPdf", JsonValue.Create(selection.ScadaPdf)))),
                    field("hierarchy", obj(
                        field("enterprise", HmiScadaCommon.textNode(names.enterpriseName)),
                        field("site", HmiScadaCommon.textNode(names.siteName)),
                        field("area", HmiScadaCommon.textNode(names.areaName)),
                        field("line", HmiScadaCommon.textNode(ir.ProjectName)))),
                    field("hmi", obj(
                        field("serviceId", HmiScadaCommon.textNode(package.serviceIdValue)),
                        field("standard", HmiScadaCommon.textNode(package.standardValue)),
                        field("standardMenuCount", JsonValue.Create(package.standardMenusValue.Length)),
                        field("utilitySlotCount", JsonValue.Create(package.utilitySlotsValue.Length)),
                        field("unitSlotCount", JsonValue.Create(package.unitSlotsValue.Length)),
                        field("workCount", JsonValue.Create(ir.Works.Length)))),
                    field("arcI3", obj(
                        field("directPhysicalOutputWriteTags", JsonValue.Create(receipt.ReceiptDirectPhysicalOutputWriteTagCount)),
                        field("totalTags", JsonValue.Create(receipt.ReceiptTotalTags)),
                        field("writableCommandMailboxTags", JsonValue.Create(receipt.ReceiptWritableCommandMailboxTagList.Length)),
                        field("readOnlyStatusAndLampTags", JsonValue.Create(receipt.ReceiptReadOnlyStatusAndLampTagList.Length)),
                        field("receipt", HmiScadaCommon.textNode("hmi/hmi-arc-i3-receipt.json")))),
                    field("alarms", obj(
                        field("entryCount", JsonValue.Create(entries.Length)),
                        field("exposedPlcFaultBits", JsonValue.Create(exposedPlcFaultBits)),
                        field("plcProgramLowering", HmiScadaCommon.textNode(asciiProgram != null ? "AVAILABLE" : "UNAVAILABLE: " + vendorUserFbLowerErr)))),
                    field("scada", obj(
                        field("serviceId", HmiScadaCommon.textNode(scada.serviceId)),
                        field("criticalPathT0Ms", JsonValue.Create(scada.criticalPathT0Ms)),
                        field("bottleneckCycleTimeMs", JsonValue.Create(scada.bottleneckCycleTimeMs)),
                        field("bottleneckWorkId", HmiScadaCommon.textNode(scada.bottleneckWorkId)),
                        field("throughputPerHour", ScadaKpiAndStageProjection.nullableRealNode(scada.throughputPerHour)),
                        field("throughputStatus", HmiScadaCommon.textNode(scada.throughputPerHour.HasValue ? "THEORETICAL_EXIT_BOUNDARY" : "NEEDS_THROUGHPUT_BOUNDARY")),
                        field("cpmModel", HmiScadaCommon.textNode("IR_PRECEDENCE_CPM")),
                        field("metricProvenance", HmiScadaCommon.textNode(projection.metricProvenance)),
                        field("metrics", ScadaKpiAndStageProjection.metricsObject(projection.kpis)),
                        field("kpiStatus", HmiScadaCommon.objectArray(mapList(projection.kpis, kpi => ScadaKpiAndStageProjection.kpiJson(kpi)))))),
                    field("opcua", opcSummary == null
                        ? HmiScadaCommon.textNode("NOT_REQUESTED")
                        : OpcUaNodeSetEmitter.summaryJson(opcSummary.Value)),
                    field("vendors", VendorHmiTagExporters.summaryJson(vendorSets)),
                    field("files", HmiScadaCommon.objectArray(mapList(sortedFiles, f => GeneratedFiles.manifestEntry(familyId, f)))),
                    field("offlineValidation", HmiScadaCommon.textNode("PER_FILE")),
                    field("vendorIdeImport", HmiScadaCommon.textNode("NOT_RUN")),
                    field("physicalAcceptance", HmiScadaCommon.textNode("NOT_RUN")),
                });
                // Header, projection and body fields are concatenated in that order into one
                // preview object.
                var preview = HmiScadaCommon.jsonObject(ListModule.Append(headerFields, ListModule.Append(projectionFields, bodyFields)));

                // Success always reports READY with the preview and the sorted files.
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewOk(
                    new ExportFamilyOutput(familyId, serviceCodes, "READY", FSharpOption<JsonObject>.Some(preview), sortedFiles));
            }
            catch (Exception ex)
            {
                // One catch covers every step, so the diagnostic's target is the whole requested
                // target set, sorted and comma-joined.
                var details = string.Join(",", ListModule.Sort(SetModule.ToList(targets)));
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(
                    FSharpList<ExportDiagnostic>.Cons(diagnosticOfException(details, ex), FSharpList<ExportDiagnostic>.Empty));
            }
        }

        public static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject options)
        {
            // A missing options object is treated as empty, so the vendors key is absent and all
            // vendor keys apply.
            var runtimeOptions = options ?? new JsonObject();
            // Both parses run before either is checked. A target error is returned ahead of a
            // vendor-option error, so only one kind is reported.
            var selection = selectTargets(targets);
            var vendorKeys = requestedVendors(runtimeOptions);
            if (selection.IsError)
            {
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(selection.ErrorValue);
            }
            if (vendorKeys.IsError)
            {
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(vendorKeys.ErrorValue);
            }
            // Options are not checked against optionSpecs here; the adapter's ValidateOptions does
            // that as a separate call.
            return BuildExportOutput(snapshot, targets, runtimeOptions, vendorKeys.ResultValue, selection.ResultValue);
        }

        private static FSharpOption<Tuple<string, string, string>> physicalOutputBinding(VendorGlobalSym g)
        {
            // Only globals marked as physical outputs with an explicit hardware binding and a
            // non-blank address qualify; any other binding gives None.
            if (!g.IsPhysicalOutput)
            {
                return null;
            }
            if (g.Binding is VendorAddressBinding.ExplicitHardware hardware && !string.IsNullOrWhiteSpace(hardware.rawAddr))
            {
                // The address is trimmed and tagged with "*" as the first element. Example: raw
                // address " %QX0.1 " gives ("*", "%QX0.1", data type).
                return FSharpOption<Tuple<string, string, string>>.Some(Tuple.Create("*", hardware.rawAddr.Trim(), g.DataType));
            }
            return null;
        }

        /// <summary>
        /// ARC-I3 rows of the HMI slot table: each utility slot's read tag as a read-only row and
        /// its (non-blank) write tag as a read-write mailbox row.
        /// </summary>
        internal static FSharpList<HmiTagRow> slotRows(HmiPackage package)
        {
            // Both rows are attributed to hmi-tags.json and use the tag string as both tag and
            // address. Each row carries the verifier's own physical-output test of that address.
            var rows = new List<HmiTagRow>();
            foreach (var slot in package.utilitySlotsValue)
            {
                if (!string.IsNullOrWhiteSpace(slot.plcReadTagValue))
                {
                    rows.Add(new HmiTagRow("hmi", "hmi-tags.json", slot.plcReadTagValue, slot.plcReadTagValue, HmiTagAccess.HmiReadOnly, "HMI_SLOT_STATUS",
                        ArcI3BijectionVerifier.isPhysicalOutputAddress(slot.plcReadTagValue)));
                }
                if (!string.IsNullOrWhiteSpace(slot.plcWriteTagValue))
                {
                    rows.Add(new HmiTagRow("hmi", "hmi-tags.json", slot.plcWriteTagValue, slot.plcWriteTagValue, HmiTagAccess.HmiReadWrite, "HMI_SLOT_COMMAND",
                        ArcI3BijectionVerifier.isPhysicalOutputAddress(slot.plcWriteTagValue)));
                }
            }
            return ListModule.OfSeq(rows);
        }

        /// <summary>
        /// The `vendors` option: absent or empty means every vendor key; otherwise each entry is
        /// trimmed and lowercased and must name a known vendor.
        /// </summary>
        internal static FSharpResult<FSharpList<string>, FSharpList<ExportDiagnostic>> requestedVendors(JsonObject options)
        {
            // A missing key or a JSON null yields the full vendor list.
            if (!options.TryGetPropertyValue("vendors", out JsonNode node) || node == null)
            {
                return FSharpResult<FSharpList<string>, FSharpList<ExportDiagnostic>>.NewOk(VendorHmiTagExporters.vendorKeys);
            }
            // Any non-array value, such as a single string, is rejected as one diagnostic.
            if (node is not JsonArray array)
            {
                return FSharpResult<FSharpList<string>, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                    ExportDiagnostics.unsupported(familyId, "vendors", "Option 'vendors' must be an array of vendor keys."), FSharpList<ExportDiagnostic>.Empty));
            }
            var keys = new List<string>();
            var errors = new List<ExportDiagnostic>();
            foreach (JsonNode item in array)
            {
                // A null element becomes "" and is then tested like any other key. Repeats are
                // kept once in first-seen order: ["Alpha", " alpha "] gives just "alpha" when it
                // is a known key.
                string key = item == null ? "" : item.GetValue<string>().Trim().ToLowerInvariant();
                if (ListModule.Contains(key, VendorHmiTagExporters.vendorKeys))
                {
                    if (!keys.Contains(key)) keys.Add(key);
                }
                else
                {
                    errors.Add(ExportDiagnostics.unsupported(familyId, key, "Unsupported HMI vendor: " + key));
                }
            }
            // One unknown key fails the whole option, and every unknown key is reported.
            if (errors.Count > 0)
            {
                return FSharpResult<FSharpList<string>, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfSeq(errors));
            }
            // An empty array falls back to all vendor keys, the same as omitting the option.
            return FSharpResult<FSharpList<string>, FSharpList<ExportDiagnostic>>.NewOk(keys.Count == 0 ? VendorHmiTagExporters.vendorKeys : ListModule.OfSeq(keys));
        }

        /// Flags after Html, in declaration order, false before true.
        internal static int compareSelectionTail(TargetSelection @this, TargetSelection obj, Unit unitVar)
        {
            // Each flag sorts false before true, so the first differing flag decides. Example:
            // selections differing only in Vendors compare as -1 when this one has Vendors false.
            int c = @this.TagsFlag.CompareTo(obj.TagsFlag);
            if (c == 0) c = @this.NodeSetFlag.CompareTo(obj.NodeSetFlag);
            if (c == 0) c = @this.VendorsFlag.CompareTo(obj.VendorsFlag);
            if (c == 0) c = @this.ScadaHtmlFlag.CompareTo(obj.ScadaHtmlFlag);
            if (c == 0) c = @this.ScadaPdfFlag.CompareTo(obj.ScadaPdfFlag);
            return c;
        }

        /// <summary>
        /// The comparer-based path shares the same tail order; no comparer is consulted.
        /// </summary>
        internal static int compareSelectionTailWith(TargetSelection @this, TargetSelection obj, Unit unitVar)
        {
            return compareSelectionTail(@this, obj, unitVar);
        }

        private static DeterministicArchiveWriter.ArchiveEntry vendorArchiveEntry(GeneratedFile file)
        {
            // Vendor files keep their path below hmi/vendors/, so "hmi/vendors/a/tags.csv" becomes
            // "a/tags.csv" in the zip. Other files are stored under their bare file name.
            var payloadPath =
                file.RelativePath.StartsWith("hmi/vendors/", StringComparison.Ordinal)
                    ? file.RelativePath.Substring("hmi/vendors/".Length)
                    : file.FileName;
            // Bytes, content type and provenance are taken from the writer's own conversion; only
            // the entry path is replaced.
            var entry = DeterministicArchiveWriter.ofGeneratedFile(file);
            return new DeterministicArchiveWriter.ArchiveEntry(payloadPath, entry.Bytes, entry.ContentType, entry.Provenance);
        }

        private static DeterministicArchiveWriter.ArchiveEntry flatArchiveEntry(GeneratedFile file)
        {
            // Stores the file at the archive root under its file name, dropping its directory
            // part.
            var entry = DeterministicArchiveWriter.ofGeneratedFile(file);
            return new DeterministicArchiveWriter.ArchiveEntry(file.FileName, entry.Bytes, entry.ContentType, entry.Provenance);
        }

        private static T okOrThrow<T>(FSharpResult<T, ExportDiagnostic> result)
        {
            if (result.IsError)
            {
                // ParamName carries the diagnostic code so diagnosticOfException can rebuild the
                // diagnostic and its status.
                throw new ArgumentException(result.ErrorValue.Message, result.ErrorValue.Code);
            }
            return result.ResultValue;
        }

        private static void throwFirst(FSharpResult<Unit, FSharpList<ExportDiagnostic>> result)
        {
            // Only the first diagnostic of a failed validation is raised. An error holding an
            // empty list is treated like success.
            if (result.IsError && !result.ErrorValue.IsEmpty)
            {
                var d = result.ErrorValue.Head;
                throw new ArgumentException(d.Message, d.Code);
            }
        }

        private static FSharpList<U> mapList<T, U>(FSharpList<T> source, Func<T, U> mapping)
        {
            // Lets C# lambdas drive F# list mapping; the element order is preserved.
            return ListModule.Map(FuncConvert.FromFunc(mapping), source);
        }

        private static FSharpList<T> filterList<T>(FSharpList<T> source, Func<T, bool> predicate)
        {
            // Lets C# lambdas drive F# list filtering, keeping the order of the elements that
            // pass.
            return ListModule.Filter(FuncConvert.FromFunc(predicate), source);
        }

        /// <summary>
        /// Pairs a JSON key with its node for the object builders.
        /// </summary>
        private static Tuple<string, JsonNode> field(string key, JsonNode value)
        {
            return new Tuple<string, JsonNode>(key, value);
        }

        private static JsonObject obj(params Tuple<string, JsonNode>[] fields)
        {
            // Passes the pairs to HmiScadaCommon.jsonObject in the order given.
            return HmiScadaCommon.jsonObject(ListModule.OfArray(fields));
        }

        /// <summary>
        /// Holds the six output flags chosen by selectTargets. Equality, hashing and ordering all
        /// use every flag, with Html compared first.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class TargetSelection : IEquatable<TargetSelection>, IStructuralEquatable, IComparable<TargetSelection>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The flags are internal so compareSelectionTail can read them directly; the
            /// properties expose them read-only.
            /// </summary>
            internal bool HtmlFlag;
            internal bool TagsFlag;
            internal bool NodeSetFlag;
            internal bool VendorsFlag;
            internal bool ScadaHtmlFlag;
            internal bool ScadaPdfFlag;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public bool Html => HtmlFlag;

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public bool Tags => TagsFlag;

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public bool NodeSet => NodeSetFlag;

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public bool Vendors => VendorsFlag;

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public bool ScadaHtml => ScadaHtmlFlag;

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public bool ScadaPdf => ScadaPdfFlag;

            /// <summary>
            /// Arguments follow the field order, so html, tags, nodeSet, vendors, scadaHtml and
            /// scadaPdf must be passed positionally in that order.
            /// </summary>
            public TargetSelection(bool html, bool tags, bool nodeSet, bool vendors, bool scadaHtml, bool scadaPdf)
            {
                HtmlFlag = html;
                TagsFlag = tags;
                NodeSetFlag = nodeSet;
                VendorsFlag = vendors;
                ScadaHtmlFlag = scadaHtml;
                ScadaPdfFlag = scadaPdf;
            }

            public override string ToString()
            {
                // Uses F# "%+A" structured formatting, which prints each field name with its
                // value.
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<TargetSelection, string>, Unit, string, string, TargetSelection>("%+A")).Invoke(this);
            }

            public int CompareTo(TargetSelection obj)
            {
                // A null argument makes this selection compare as greater.
                if (obj is null)
                {
                    return 1;
                }
                // Html is compared first as 0 or 1, e.g. true against false gives 1; only a tie
                // reaches the remaining flags.
                int c = (HtmlFlag ? 1 : 0) - (obj.HtmlFlag ? 1 : 0);
                if (c != 0)
                {
                    return c;
                }
                return compareSelectionTail(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((TargetSelection)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // Same order as CompareTo; the comparer argument is not used.
                var other = (TargetSelection)obj;
                if (other is null)
                {
                    return 1;
                }
                int c = (HtmlFlag ? 1 : 0) - (other.HtmlFlag ? 1 : 0);
                if (c != 0)
                {
                    return c;
                }
                return compareSelectionTailWith(this, other, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                int h = 0;
                // Folds the flags from ScadaPdf back to Html into one value, so equal selections
                // always hash alike. The comparer argument is not consulted.
                h = -1640531527 + ((ScadaPdfFlag ? 1 : 0) + ((h << 6) + (h >> 2)));
                h = -1640531527 + ((ScadaHtmlFlag ? 1 : 0) + ((h << 6) + (h >> 2)));
                h = -1640531527 + ((VendorsFlag ? 1 : 0) + ((h << 6) + (h >> 2)));
                h = -1640531527 + ((NodeSetFlag ? 1 : 0) + ((h << 6) + (h >> 2)));
                h = -1640531527 + ((TagsFlag ? 1 : 0) + ((h << 6) + (h >> 2)));
                h = -1640531527 + ((HtmlFlag ? 1 : 0) + ((h << 6) + (h >> 2)));
                return h;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(TargetSelection obj, IEqualityComparer comp)
            {
                // Structural equality ignores the comparer and compares all six flags, like
                // Equals(TargetSelection).
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is TargetSelection other && Equals(other, comp);
            }

            public bool Equals(TargetSelection obj)
            {
                // Two selections are equal only when every flag matches; a null argument is never
                // equal.
                return obj is not null
                    && HtmlFlag == obj.HtmlFlag
                    && TagsFlag == obj.TagsFlag
                    && NodeSetFlag == obj.NodeSetFlag
                    && VendorsFlag == obj.VendorsFlag
                    && ScadaHtmlFlag == obj.ScadaHtmlFlag
                    && ScadaPdfFlag == obj.ScadaPdfFlag;
            }

            public override bool Equals(object obj)
            {
                return obj is TargetSelection other && Equals(other);
            }
        }

        /// <summary>
        /// Adapts the static functions to IExportProvider. ValidateOptions checks family options
        /// against optionSpecs, and Generate passes the options it receives straight to generate.
        /// </summary>
        [Serializable]
        internal sealed class ExportProviderAdapter : IExportProvider
        {
            string IExportProvider.FamilyId => familyId;

            FSharpList<string> IExportProvider.ServiceCodes => serviceCodes;

            FSharpSet<string> IExportProvider.SupportedTargets => supportedTargets;

            FSharpSet<string> IExportProvider.SupportedSingleFormats => supportedSingleFormats;

            FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> IExportProvider.ValidateOptions(JsonObject familyOptions)
            {
                return ExportOptionsValidator.validate(familyId, optionSpecs, familyOptions);
            }

            FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> IExportProvider.Generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
            {
                return generate(snapshot, targets, validatedOptions);
            }
        }
    }
}
