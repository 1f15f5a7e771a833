/*
 * Builds the model-specific safety export: it turns the IR's IO channels, works, mutexes and zone
 * mutexes into scored hazard rows, removes repeated failure-mode ids, and writes the same rows as
 * JSON, an HTML page with a local FAT worksheet, and Markdown. `safety` checks option keys first,
 * then gathers hazards, then builds the shared `root` object that the JSON artifact and the page
 * script both use. The comparison helpers order `FatItem` values field by field, and
 * `CompareFatItems` passes its last partial result on to `CompareFatItemsFrom`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag {
  public static partial class SafetyFmeaAndFatEmitter {
    /// <summary>
    /// Rejects unknown option keys before any output is built, so a typo in options or in an
    /// evidence entry fails the call instead of being ignored.
    /// </summary>
    public static EngineeringExport safety(ControlProjectIr ir, JsonObject options) {
      var keys = ListModule.Append(ReportHelpers.commonKeys, ListModule.OfArray(new[] { "verificationEvidence" }));
      ReportHelpers.allowedKeys(options, keys);
      // Each `verificationEvidence` entry may hold only these eight reference fields; `AsObject`
      // is applied to every element, so entries must be JSON objects.
      foreach (var ev in ReportHelpers.getArray(options, "verificationEvidence")) {
        ReportHelpers.allowedKeys(ev.AsObject(), ListModule.OfArray(new[] { "sourceHash", "sourceSha", "buildCommit", "workId", "testId", "status", "method", "evidenceUri" }));
      }
      var rows = IoChannelPlan.channels(ir);
      // Maps channel id to resolved owner ids; F# `Map.ofList` keeps the last binding when a
      // channel id repeats.
      var channelById = MapModule.OfList(ListModule.Map<IoChannelPlan.IoChannelRow, Tuple<string, FSharpList<string>>>(ChannelOwnerPairing.OwnersSelectorInstance, IoChannelPlan.channelsWithResolvedOwners(ir)));
      var hazards = new List<Hazard>();
      foreach (var r in rows) {
        // Structural owners are the row's declared owners, or, when it declares none, the ids of
        // the works that `ChannelWorkMatcher` accepts for this row.
        var structural = r.Owners.IsEmpty ? ListModule.Map<IrWork, string>(WorkIdSelector.WorkIdSelectorInstance, ListModule.Filter<IrWork>(new ChannelWorkMatcher(r), ir.Works)) : r.Owners;
        var found = MapModule.TryFind(r.Id, channelById);
        // Resolved owners replace the structural ones only when the lookup finds a non-empty list;
        // a missing or empty entry falls back to the structural owners.
        var resolved = found != null && !found.Value.IsEmpty ? found.Value : structural;
        // Only the exact direction "INPUT" gets the input template; any other direction string,
        // including unexpected ones, is scored as an output. The template scores are S/O/D 7/4/7,
        // so the initial RPN is 7×4×7 = 196, against 9×4×8 = 288 for outputs.
        if (r.Direction == "INPUT") AddHazard(hazards, structural, resolved, r.Address, "Input stuck, disconnected or invalid value can misrepresent completion/guard", "INPUT:" + r.Id, "Verify disconnection, stuck-high/low and out-of-range behavior against the declared predicate; confirm detection path", 7, 4, 7, "Inject each input fault and record observed admission/completion behavior and physical safe response");
        else AddHazard(hazards, structural, resolved, r.Address, "Output remains energized or wrong analog demand is applied", "OUTPUT:" + r.Id, "Declared safe value: " + r.Safe + "; verify output gating, wire break, output module failure and safe-state circuit independently", 9, 4, 8, "Force guard drop and output hardware faults; record measured de-energization and validated safe state");
      }
      foreach (var w in ir.Works) {
        // A watchdog hazard is added only when the declared duration or the resolved watchdog is
        // positive. The text shows the value from `CodegenEngine.getWorkWatchdogMs`, not
        // `ResolvedWatchdogMs` directly.
        if (w.DurationMs > 0 || w.ResolvedWatchdogMs > 0) AddHazard(hazards, ListModule.OfArray(new[] { w.Id }), ListModule.OfArray(new[] { w.Id }), w.QualifiedId, "Completion missing or execution overruns watchdog", "WATCHDOG:" + w.Id, $"Declared duration {w.DurationMs}ms; resolved watchdog {CodegenEngine.getWorkWatchdogMs(w)}ms; validate real stop/timeout response", 7, 4, 6, "Suppress completion, exceed watchdog and record alarm, timing and physical safe-state response");
        // Adds one hazard per effective interlock, owned by the work and the interlock's first
        // item. The id includes the guard's source expression, so two interlocks with the same
        // expression on one work share an id and collapse into one row in the dedup step. S/O/D
        // 9/4/7 gives an RPN of 252.
        foreach (var pair in IrSafetyInterlock.effectiveWorkInterlocks(ir, w)) AddHazard(hazards, ListModule.OfArray(new[] { w.Id, pair.Item1.Id }), ListModule.OfArray(new[] { w.Id, pair.Item1.Id }), w.QualifiedId, "Interlock becomes false or invalid during active execution", "INTERLOCK:" + w.Id + ":" + pair.Item2.SourceExpr, "Declared guard: " + pair.Item2.SourceExpr + "; " + (pair.Item2.ReasonOpt != null ? pair.Item2.ReasonOpt.Value : "no hazard rationale supplied"), 9, 4, 7, "Inject guard loss while active and record actual output reaction, restart inhibition and reset behavior");
        // Only works with a `while` expression get this hazard, scored 8/4/7, an RPN of 224.
        if (FSharpOption<string>.get_IsSome(w.WhileExpr)) { var expr = w.WhileExpr.Value; AddHazard(hazards, ListModule.OfArray(new[] { w.Id }), ListModule.OfArray(new[] { w.Id }), w.QualifiedId, "Continuous permit lost during execution", "WHILE:" + w.Id, "Continuous guard: " + expr, 8, 4, 7, "Drop permit during active execution; record timing, held state and safe outputs"); }
      }
      // Scores each mutex pair 9/3/6, an RPN of 162. The id joins scope and both names in declared
      // order, so the pairs A/B and B/A stay separate.
      foreach (var m in ir.Mutexes) AddHazard(hazards, ListModule.OfArray(new[] { m.Left, m.Right }), ListModule.OfArray(new[] { m.Left, m.Right }), m.Scope + ":" + m.Left + " / " + m.Right, "Mutually exclusive actions requested together", "MUTEX:" + m.Scope + ":" + m.Left + ":" + m.Right, "Declared mutual exclusion; verify simultaneous requests, priority, release and fault recovery", 9, 3, 6, "Drive simultaneous requests and confirm no overlapping hazardous outputs");
      // Zone owners are the declared members as given, with no channel rvelteria.
      foreach (var z in ir.ZoneMutexes) { var members = z.Members; AddHazard(hazards, members, members, z.Scope + ":" + z.Name, "Zone capacity exceeded or capacity is not released after a fault", "ZONE:" + z.Scope + ":" + z.Name, $"Declared capacity {z.Capacity}, members: {string.Join(", ", z.Members)}", 9, 3, 6, "Request capacity+1 entrants; record admission limit, release and recovery"); }
      // Keeps the first hazard for each failure-mode id, so collection order (channels, works,
      // mutexes, zones) decides which duplicate survives. Every output below is built from
      // `unique` in this order.
      var unique = SeqModule.ToList(SeqModule.DistinctBy<Hazard, string>(FailureModeIdSelector.IdSelectorInstance, hazards));
      var root = ReportHelpers.metadata(ir, options, "safety");
      // These status fields are fixed values, the same for every model and independent of any
      // evidence supplied.
      root["assessmentStatus"]="TEMPLATE_ESTIMATE_REQUIRES_HAZARD_REVIEW"; root["silAssessment"]="NOT_ASSESSED"; root["evidenceValidation"]="SUPPLIED_REFERENCES_NOT_INDEPENDENTLY_FETCHED"; root["independentValidation"]="NOT_RUN"; root["sil2Compliant"]=false; root["certification"]="NOT_ASSESSED: no PFHd/PFDavg, architecture, diagnostic coverage, common-cause or systematic capability evidence is inferred"; root["riskBasis"]="Ordinal template screening only: severity, occurrence and detection each 1..10; initialRpn=S*O*D. Occurrence and detection are engineering assumptions, not measured probabilities. No residual-risk reduction is claimed without validation.";
      root["fmeaRows"]=EngineeringCommon.array(SeqModule.Map<Hazard, JsonNode>(new HazardJsonBuilder(ir, options), unique));
      var headers = ListModule.OfArray(new[] { "ID / device","Failure mode","S/O/D · RPN (estimate)","Mitigation to verify","Evidence status" });
      var values = ListModule.Map<Hazard, FSharpList<string>>(new HazardRowMapper(ir, options), unique);
      // The formatter gets each hazard's position in `unique`. The page script reads results by
      // that same position in `fatChecklist`, so both lists must come from `unique` in one order.
      var indexed = ListModule.MapIndexed<Hazard, string>(HazardIndexedLineFormatter.PairFormatterInstance, unique); var checklist = string.Concat(indexed);
      var checklistRows = EngineeringCommon.array(SeqModule.Map<Hazard, JsonNode>(FatChecklistJsonMapper.BuilderInstance, unique));
      root["fatChecklist"]=EngineeringCommon.clone(checklistRows);
      // Uses the same headers and row values as the Markdown table, so the HTML and Markdown
      // tables list identical rows.
      var body = ReportHelpers.sourcePanel(options) + "<section class=\"panel\"><h2>Model-specific FMEA and FAT</h2><p class=\"bad\">SIL NOT_ASSESSED · Template risk estimates require competent hazard analysis. Report generation establishes no safety integrity level or physical pass.</p><p>Scores use ordinal S×O×D (1–10). Residual RPN is unknown. Declared guards and watchdogs are verification subjects.</p>" + ReportHelpers.table(headers, values) + "</section><section class=\"panel\"><h2>Local FAT worksheet</h2><p>Entries stay in this page until downloaded. User-entered results are self-reported and do not change the source-bound verification report.</p><table><thead><tr><th>Device / test</th><th>Acceptance</th><th>Local observation</th></tr></thead><tbody>" + checklist + "</tbody></table><div class=\"toolbar\"><label>Assessor <input id=\"assessor\" maxlength=\"200\"></label><label>Sign-off reference <input id=\"signoff\" maxlength=\"400\"></label><button id=\"download-fat\">Download separate FAT evidence JSON</button></div><p id=\"fat-status\" role=\"status\"></p></section>";
      // Escapes `<`, `>`, `&` and U+2028/U+2029 in the embedded JSON so that no value can close
      // the script element or end a JavaScript line early. The click handler copies the source
      // hashes from `base`, adds the assessor, the sign-off and one result and note per checklist
      // index, and downloads them as a separate self-reported JSON file; it does not change
      // `base`.
      string script = "const base=" + root.ToJsonString().Replace("<", "\\u003c").Replace(">", "\\u003e").Replace("&", "\\u0026").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029") + ";document.getElementById('download-fat').addEventListener('click',()=>{const r={schema:'melronor.fat.self-reported/1',sourceHash:base.sourceHash,sourceSha:base.sourceSha,buildCommit:base.buildCommit,evidenceClass:'USER_SELF_REPORTED',independentValidation:'NOT_RUN',recordedAt:new Date().toISOString(),assessor:document.getElementById('assessor').value,signoffReference:document.getElementById('signoff').value,items:base.fatChecklist.map((t,i)=>({...t,status:document.querySelector('[data-field=result][data-index=\"'+i+'\"]').value,notes:document.querySelector('[data-field=notes][data-index=\"'+i+'\"]').value}))};const u=URL.createObjectURL(new Blob([JSON.stringify(r,null,2)],{type:'application/json'}));const a=document.createElement('a');a.href=u;a.download='fat-user-evidence.json';a.click();setTimeout(()=>URL.revokeObjectURL(u),1000);document.getElementById('fat-status').textContent='Separate self-reported evidence downloaded. Original verification unchanged.';});";
      var md="# Model-specific FMEA and FAT\n\n" + ReportHelpers.sourceMarkdown(options) + "SIL NOT_ASSESSED. All S/O/D scores are template estimates, not measured failure rates. Residual risk NOT_ASSESSED.\n\n" + ReportHelpers.mdTable(headers, values) + "\n\n## FAT acceptance criteria\n\n" + string.Join("\n", ListModule.Map<Hazard, string>(HazardMarkdownRow.RowFormatterInstance, unique)) + "\n";
      // Normalizes CRLF to LF before encoding, so the artifact bytes are the same on every
      // platform's line endings. The JSON artifact is written from the same `root` that is
      // embedded in the page.
      return new EngineeringExport(root,ListModule.OfArray(new[] { new EngineeringArtifact("artifact.safety.html","text/html;charset=utf-8",EngineeringCommon.utf8.GetBytes(EngineeringCommon.htmlDocument("Model-specific safety review and FAT",body,script).Replace("\r\n","\n"))),new EngineeringArtifact("artifact.fmea_fat.md","text/markdown;charset=utf-8",EngineeringCommon.utf8.GetBytes(md.Replace("\r\n","\n"))),EngineeringCommon.jsonArtifact("artifact.safety.json",root) }));
    }
    /// <summary>
    /// Exposes the result states defined in `CycleTimeReport.FmeaComparison` as the allowed FAT
    /// verdicts.
    /// </summary>
    public static FSharpList<string> fatVerdicts=>CycleTimeReport.FmeaComparison.TestResultStates;
    /// <summary>
    /// Any language code other than "en", "de" or "ja", including null or empty, gets the Korean
    /// text.
    /// </summary>
    public static string fatWarningFor(string lang)=>lang=="en"?"Field commissioning record worksheet — NOT an automated safety certificate (SIL NOT_ASSESSED)":lang=="de"?"Inbetriebnahmeprotokoll zur Vor-Ort-Aufzeichnung — KEIN automatisches Sicherheitszertifikat (SIL NOT_ASSESSED)":lang=="ja"?"現場記入用の試運転記録様式であり、自動安全認証書ではありません (SIL NOT_ASSESSED)":"사용자 기입 시운전 기록용 양식이며 자동 안전 인증서가 아님 (SIL NOT_ASSESSED)";
    public static FSharpList<string> fatKinds=>CycleTimeReport.FmeaComparison.ConstructKinds;
    /// <summary>
    /// Tie-break stage of the ordering: a positive `n` from the earlier stage is returned as is.
    /// Otherwise it compares initial RPN, then device and construct by ordinal string order, then
    /// evidence count. `unitVar` is not used.
    /// </summary>
    internal static int CompareFatItemsFrom(FatItem @this, FatItem obj, int n, Unit unitVar) {
      if (n > 0) return n;
      int c = @this.InitialRpnValue.CompareTo(obj.InitialRpnValue);
      if (c != 0) return c;
      c = string.CompareOrdinal(@this.DeviceValue, obj.DeviceValue);
      if (c != 0) return c;
      c = string.CompareOrdinal(@this.ConstructValue, obj.ConstructValue);
      if (c != 0) return c;
      return @this.EvidenceCount.CompareTo(obj.EvidenceCount);
    }
    /// <summary>
    /// Orders by mitigation text (ordinal), severity, occurrence and detection, then the
    /// tie-breakers. For example, with detection 5 on both items, `c` is 0 and initial RPN decides;
    /// with 6 against 5, the 1 is returned through `CompareFatItemsFrom`.
    /// </summary>
    internal static int CompareFatItems(FatItem @this, FatItem obj, Unit unitVar) {
      int c = string.CompareOrdinal(@this.Mitigation2, obj.Mitigation2);
      if (c != 0) return c;
      c = @this.Severity2.CompareTo(obj.Severity2);
      if (c != 0) return c;
      c = @this.Occurrence2.CompareTo(obj.Occurrence2);
      if (c != 0) return c;
      c = @this.Detection2.CompareTo(obj.Detection2);
      // Only a negative result returns here; zero or positive goes on, so `CompareFatItemsFrom`
      // receives `n >= 0` from this caller.
      if (c < 0) return c;
      return CompareFatItemsFrom(@this, obj, c, null);
    }
  }
}
