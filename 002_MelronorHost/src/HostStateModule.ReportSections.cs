/*
 * Writes sections of a JSON admission report: the origin cold-boot verification, fix guidance for
 * an origin flow that never reached AUTO_READY, hints about incomplete API rounds, a diagnostic
 * summary, and trimming of long arrays. Each method adds to a JsonObject or hint list that it is
 * handed. F# lists are walked through HeadOrDefault and TailOrNull until the empty node, whose
 * TailOrNull is null. AddDiagnosticSummary reads the "adversarialSuite", "shadowDiagnostics" and
 * "fixGuidance" keys already in outObj, so those sections, including any from AddFixGuidance, must
 * be written before it runs.
 */
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor;
using Melronor.Core;
using Melronor.Runtime;

namespace Melronor.Host {
  public static partial class HostStateModule {
    /// <summary>
    /// Copies each OriginColdBootVerification field into a new "originVerification" object on
    /// outObj. The caller must pass Some, because the option is read through Value without a check
    /// for None.
    /// </summary>
    internal static void AddOriginVerification(JsonObject outObj, FSharpOption<global::Melronor.Runtime.OriginColdBootVerification> matchValue, Unit unitVar) {
      global::Melronor.Runtime.OriginColdBootVerification matchValue_1 = matchValue.Value;
      JsonObject arg = new JsonObject();
      arg["hasOriginFlow"] = (JsonNode)JsonValue.Create(matchValue_1.HasOriginFlow);
      arg["executed"] = (JsonNode)JsonValue.Create(matchValue_1.Executed);
      arg["reachedAutoReady"] = (JsonNode)JsonValue.Create(matchValue_1.ReachedAutoReady);
      arg["closedVerifyMode"] = (JsonNode)JsonValue.Create(matchValue_1.ClosedVerifyMode);
      arg["finalSysState"] = (JsonNode)JsonValue.Create(matchValue_1.FinalSysState);
      arg["originFlowDone"] = (JsonNode)JsonValue.Create(matchValue_1.OriginFlowDone);
      arg["atOrigin"] = (JsonNode)JsonValue.Create(matchValue_1.AtOrigin);
      arg["anyFault"] = (JsonNode)JsonValue.Create(matchValue_1.AnyFault);
      arg["scansElapsed"] = (JsonNode)JsonValue.Create(matchValue_1.ScansElapsed);
      // Copies the waiting works in list order, so ["A"; "B"] becomes ["A","B"]. An empty list
      // gives an empty array, and the key is still written.
      JsonArray jsonArray = new JsonArray();
      FSharpList<string> fsharpList = matchValue_1.WaitingOriginWorks;
      FSharpList<string> tailOrNull = fsharpList.TailOrNull;
      while (!(tailOrNull is null)) {
        string headOrDefault = fsharpList.HeadOrDefault;
        jsonArray.Add((JsonNode)JsonValue.Create(headOrDefault));
        fsharpList = tailOrNull;
        tailOrNull = fsharpList.TailOrNull;
      }
      arg["waitingOriginWorks"] = (JsonNode)jsonArray;
      arg["blockedByUnmeasuredInput"] = (JsonNode)JsonValue.Create(matchValue_1.BlockedByUnmeasuredInput);
      JsonObject jsonObject = arg;
      // A missing FaultDetail is written as an explicit JSON null, so "faultDetail" is present in
      // every section this method builds.
      string faultDetail;
      if (matchValue_1.FaultDetail is FSharpOption<string> opt) {
        faultDetail = opt.Value;
      }
      else {
        faultDetail = null;
      }
      jsonObject["faultDetail"] = (JsonNode)(faultDetail is object ? JsonValue.Create(faultDetail) : null);
      outObj["originVerification"] = (JsonNode)arg;
    }

    /// <summary>
    /// Appends one ORIGIN_FLOW_NOT_READY_FOR_AUTO entry to outObj's "fixGuidance" array. If the
    /// array already exists the entry is added to it, so repeated calls add up; otherwise a new
    /// array is created.
    /// </summary>
    internal static void AddFixGuidance(JsonObject outObj, ApiAdmissionReport admission, Unit unitVar) {
      JsonArray value;
      JsonArray jsonArray;
      // A "fixGuidance" value that exists but is not an array is replaced by a new array.
      if (outObj["fixGuidance"] is JsonArray jsonArray2) {
        jsonArray = jsonArray2;
        value = jsonArray;
      }
      else {
        jsonArray = new JsonArray();
        outObj["fixGuidance"] = (JsonNode)jsonArray;
        value = jsonArray;
      }
      JsonArray jsonArray3 = value;
      JsonObject jsonObject = new JsonObject();
      jsonObject["code"] = (JsonNode)JsonValue.Create("ORIGIN_FLOW_NOT_READY_FOR_AUTO");
      bool reachedAutoReady;
      FSharpList<string> head;
      // With no verification the method treats the flow as not auto-ready with nothing waiting,
      // which selects the generic not-reached message below.
      if (admission.OriginVerification is FSharpOption<OriginColdBootVerification> opt) {
        OriginColdBootVerification value_1 = opt.Value;
        reachedAutoReady = value_1.ReachedAutoReady;
        head = value_1.WaitingOriginWorks;
      }
      else {
        reachedAutoReady = false;
        head = ListModule.Empty<string>();
      }
      jsonObject["waitingOriginWorks"] = (JsonNode)new JsonArray();
      FSharpList<string> fsharpList = head;
      FSharpList<string> tailOrNull = fsharpList.TailOrNull;
      // Each waiting work is added to the entry's own "waitingOriginWorks" array, looked up again
      // through the object on every pass.
      while (!(tailOrNull is null)) {
        string headOrDefault = fsharpList.HeadOrDefault;
        ((JsonArray)((JsonObject)((JsonNode)jsonObject)!)["waitingOriginWorks"]).Add((JsonNode)JsonValue.Create(headOrDefault));
        fsharpList = tailOrNull;
        tailOrNull = fsharpList.TailOrNull;
      }
      string fixGuidance;
      // The message is chosen in order. If AUTO_READY was reached, the cold boot reached it but
      // the closed IR run did not finish the origin flow. Otherwise an empty waiting list gives
      // the generic message. Otherwise the waiting works are listed, so ["W1"; "W2"] ends with
      // "W1, W2".
      if (reachedAutoReady) {
        fixGuidance = "출하 ST 콜드부팅은 30(AUTO_READY)에 도달했으나, 닫힌 IR 본 실행에서 origin flow 가 완료되지 않았습니다. 물리 레벨 'input' 없이 초기 'finished' 장치를 부르는 원점 Call 에 'reuse completed' 를 명시하거나 원점 센서를 배선하세요.";
      }
      else if (head.TailOrNull is null) {
        fixGuidance = "초기 기동 10(ORIGIN_REQ) → 20(ORIGIN_RUN)에서 origin flow 가 모든 말단 완료(HMI_ORIGIN_FLOW_DONE) 및 원점 정위치(HMI_AT_ORIGIN)를 만족하지 못해 30(AUTO_READY)에 도달하지 못했습니다.";
      }
      else {
        fixGuidance = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("초기 기동 10(ORIGIN_REQ) → 20(ORIGIN_RUN)에서 origin flow 가 30(AUTO_READY)에 도달하지 못했습니다. 미완료 원점 Work: %s")).Invoke(StringModule.Concat(", ", (System.Collections.Generic.IEnumerable<string>)head));
      }
      jsonObject["fixGuidance"] = (JsonNode)JsonValue.Create(fixGuidance);
      jsonArray3.Add((JsonNode)jsonObject);
    }

    /// <summary>
    /// Adds exactly one hint to roundHints. The first branch runs when gaps is empty, or when
    /// neither normal nor product rounds completed. Otherwise the gaps are quoted first.
    /// VERIFIED_PASS gets its own wording in both branches, warning that the status alone does not
    /// prove the requirement. The "{source}" text stays literal because printf fills only %d and
    /// %s.
    /// </summary>
    internal static void AppendRoundHints(RoundEvidenceSummary roundInfo, string finalEvidenceStatus, global::System.Collections.Generic.List<string> roundHints, FSharpList<string> gaps, Unit unitVar) {
      if (gaps.TailOrNull is null || (roundInfo.roundsCompletedValue == 0 && roundInfo.productRoundsCompletedValue == 0)) {
        if (string.Equals(finalEvidenceStatus, "VERIFIED_PASS")) {
          FSharpFunc<int, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("api 회차가 완료되지 않았다(roundsCompleted %d, roundSummary.roundEvidence false). 회차가 완료되지 않았으니 VERIFIED_PASS 만으로 요구 충족을 주장하지 말라: evidenceStatus 는 실행한 스캔에서 참조 실행기·검증 ST·변이 하네스가 일치했다는 뜻일 뿐이다. scans 를 늘리거나 외부 명령 api 를 externalStimulus 로 구동해 다시 보내거나, melronor.ai.probe {source} 로 회차 판정(INCONCLUSIVE_NO_ROUND)을 받는다.%s"));
          // Non-empty gaps are appended after a space, joined by spaces. With 0 rounds and gaps
          // ["a"; "b"] the hint ends with " a b".
          roundHints.Add(FSharpFunc<int, string>.InvokeFast<string>(format, roundInfo.roundsCompletedValue, gaps.TailOrNull is null ? string.Empty : " " + StringModule.Concat(" ", gaps)));
        }
        else {
          FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, string, string>>("api 회차가 완료되지 않았다(roundsCompleted %d, roundSummary.roundEvidence false). evidenceStatus 가 %s 인 까닭은 회차 미완료다. scans 를 늘리거나 외부 명령 api 를 externalStimulus 로 구동해 다시 보내거나, melronor.ai.probe {source} 로 회차 판정(INCONCLUSIVE_NO_ROUND)을 받는다.%s"));
          roundHints.Add(FSharpFunc<int, string>.InvokeFast<string, string>(format, roundInfo.roundsCompletedValue, finalEvidenceStatus, gaps.TailOrNull is null ? string.Empty : " " + StringModule.Concat(" ", gaps)));
        }
      }
      else if (string.Equals(finalEvidenceStatus, "VERIFIED_PASS")) {
        roundHints.Add("api 회차 증거가 완전하지 않다(roundSummary.roundEvidence false): " + StringModule.Concat(" ", (System.Collections.Generic.IEnumerable<string>)gaps) + " 계획한 회차가 모두 끝나지 않았으니 VERIFIED_PASS 만으로 요구 충족을 주장하지 말라: evidenceStatus 는 실행한 스캔에서 참조 실행기·검증 ST·변이 하네스가 일치했다는 뜻일 뿐이다. melronor.ai.probe {source} 로 회차 판정과 원인을 받는다.");
      }
      else {
        FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("api 회차 증거가 완전하지 않다(roundSummary.roundEvidence false): %s 계획한 회차가 모두 끝나지 않아 evidenceStatus 는 %s 이다. scans 를 늘리거나 externalStimulus 로 명령 api 를 구동하거나, melronor.ai.probe {source} 로 회차 판정과 원인을 받는다."));
        roundHints.Add(FSharpFunc<string, string>.InvokeFast<string>(format, StringModule.Concat(" ", gaps), finalEvidenceStatus));
      }
    }

    /// <summary>
    /// Returns true when any element equals value under ordinal string equality, and false for an
    /// empty list. It steps down the list in a loop instead of recursing.
    /// </summary>
    internal static bool ListContains2<U>(string value, U e, FSharpList<string> xs1) {
      bool result;
      while (true) {
        if (!(xs1.TailOrNull is null)) {
          FSharpList<string> fsharpList = xs1;
          FSharpList<string> tailOrNull = fsharpList.TailOrNull;
          string headOrDefault = fsharpList.HeadOrDefault;
          if (string.Equals(value, headOrDefault)) {
            result = true;
            break;
          }
          xs1 = tailOrNull;
          continue;
        }
        result = false;
        break;
      }
      return result;
    }

    /// <summary>
    /// Builds "diagnosticSummary" from the verification report, the round summary and sections
    /// already in outObj. It records the verdict and evidence status, the counts, the first
    /// divergence when there is one, and copies of status fields from other sections.
    /// </summary>
    internal static void AddDiagnosticSummary(FSharpList<Melronor.Core.Diagnostic> diags, JsonObject outObj, VerificationReport ver, RoundEvidenceSummary roundInfo, int inFlightAtEndCount, string finalEvidenceStatus, string canonicalVerifyVerdict, Unit unitVar) {
      JsonObject jsonObject = new JsonObject();
      jsonObject["verdict"] = (JsonNode)JsonValue.Create(canonicalVerifyVerdict);
      jsonObject["evidenceStatus"] = (JsonNode)JsonValue.Create(finalEvidenceStatus);
      jsonObject["staticDiagnosticCount"] = (JsonNode)JsonValue.Create(diags.Length);
      jsonObject["hasFirstDivergence"] = (JsonNode)JsonValue.Create(ver.FirstDivergence is not null);
      // Where the IR and ST traces first part: the scan, the work and each side's phase and output.
      if (ver.FirstDivergence is not null) {
        DivergenceRecord d = ver.FirstDivergence.Value;
        jsonObject["firstDivergence"] = new JsonObject { ["scan"] = d.Scan, ["timeMs"] = d.TimeMs, ["workId"] = d.Field, ["irValue"] = d.IrValue, ["stValue"] = d.StValue, ["irOutput"] = d.IrOutput, ["stOutput"] = d.StOutput };
      }
      jsonObject["unreachedWorkCount"] = (JsonNode)JsonValue.Create(roundInfo.unreachedWorksValue.Length);
      jsonObject["inFlightAtEndCount"] = (JsonNode)JsonValue.Create(inFlightAtEndCount);
      jsonObject["roundsCompleted"] = (JsonNode)JsonValue.Create(roundInfo.roundsCompletedValue);
      JsonObject jsonObject2 = jsonObject;
      JsonNode value;
      // suiteStatus is deep-cloned because a JsonNode can belong to only one parent, and attaching
      // the original would fail. A missing suite or status becomes "OMITTED".
      if ((((JsonNode)outObj)["adversarialSuite"] is JsonObject jsonObject2_1) && !object.Equals(jsonObject2_1["suiteStatus"], (JsonNode)null)) {
        JsonObject val_6 = jsonObject2_1;
        value = val_6["suiteStatus"].DeepClone();
      }
      else {
        value = JsonValue.Create("OMITTED");
      }
      jsonObject2["adversarialSuiteStatus"] = value;
      JsonObject jsonObject3 = jsonObject;
      JsonNode value2;
      // A missing shadow section or missing bGate4Pass is written as JSON null, not omitted.
      if ((((JsonNode)outObj)["shadowDiagnostics"] is JsonObject jsonObject3_1) && !object.Equals(jsonObject3_1["bGate4Pass"], (JsonNode)null)) {
        JsonObject val_14 = jsonObject3_1;
        value2 = val_14["bGate4Pass"].DeepClone();
      }
      else {
        value2 = null;
      }
      jsonObject3["shadowBGate4Pass"] = value2;
      // This reflects only whether "fixGuidance" exists at this point, so guidance added later is
      // not counted.
      jsonObject["hasFixGuidance"] = (JsonNode)JsonValue.Create(outObj.ContainsKey("fixGuidance"));
      outObj["diagnosticSummary"] = (JsonNode)jsonObject;
    }

    /// <summary>
    /// Trims the "rounds" and "receipts" arrays when they hold more than 40 items. It keeps the
    /// first 20 and the last 20, and writes the original length under the paired "…Total" key and
    /// the dropped count under "…Omitted". For example, 100 rounds keeps indices 0–19 and 80–99,
    /// with roundsTotal 100 and roundsOmitted 60. Arrays of 40 or fewer, or missing arrays, get no
    /// extra keys.
    /// </summary>
    internal static void TruncateLongArrays(JsonObject admission, Unit unitVar) {
      FSharpList<global::System.Tuple<string, string>> fsharpList = FSharpList<global::System.Tuple<string, string>>.Cons(new Tuple<string, string>("rounds", "roundsTotal"), FSharpList<global::System.Tuple<string, string>>.Cons(new Tuple<string, string>("receipts", "receiptsTotal"), FSharpList<global::System.Tuple<string, string>>.Empty));
      FSharpList<global::System.Tuple<string, string>> tailOrNull = fsharpList.TailOrNull;
      while (!(tailOrNull is null)) {
        Tuple<string, string> tuple = fsharpList.HeadOrDefault;
        string item = tuple.Item2;
        string item2 = tuple.Item1;
        JsonNode jsonNode = admission[item2];
        if (jsonNode is JsonArray { Count: >40 } jsonArray) {
          JsonArray val = jsonArray;
          int count = val.Count;
          JsonArray jsonArray2 = new JsonArray();
          for (int i = 0; i < 20; i = i + 1) {
            // Clones are needed because each node still belongs to the old array.
            jsonArray2.Add(val[i].DeepClone());
          }
          int v = count - 20;
          // The tail starts at count − 20. Because count is over 40, it never overlaps the first
          // 20 items already copied.
          for (int i = v; i <= count - 1; i = i + 1) {
            jsonArray2.Add(val[i].DeepClone());
          }
          admission[item2] = (JsonNode)jsonArray2;
          admission[item] = (JsonNode)JsonValue.Create(count);
          admission[item2 + "Omitted"] = (JsonNode)JsonValue.Create(count - 40);
        }

        fsharpList = tailOrNull;
        tailOrNull = fsharpList.TailOrNull;
      }
    }
  }
}
