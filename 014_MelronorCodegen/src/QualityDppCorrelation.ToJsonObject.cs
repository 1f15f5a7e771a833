/*
 * Builds the JSON report for a DPP quality-correlation result as a mutable JsonObject.
 * toJsonObject writes fixed schema and baseline strings first, then run-level metadata and counts.
 * It then writes three arrays: the culprit-work ranking, hold entries for the passports that a
 * predicate flags, and a summary of every passport. tryPropText is a helper that reads an
 * optional, trimmed string property from a JsonObject.
 */
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  /// <summary>
  /// Emits melronor-dpp-quality-correlation/1 JSON.
  /// </summary>
  public static partial class QualityDppCorrelation
  {
    /// <summary>
    /// Returns null, which is how F# None is represented, when the object is null, the key is
    /// absent, or the value is JSON null. Any non-string value throws ArgumentException with the
    /// key as the parameter name. String values are trimmed, so "  ab " gives Some "ab", while "
    /// " trims to empty and gives None.
    /// </summary>
    internal static FSharpOption<string> tryPropText(JsonObject o, string k)
    {
      if (o == null || !o.ContainsKey(k) || o[k] == null)
        return null;
      if (o[k].GetValueKind() != JsonValueKind.String)
        throw new ArgumentException(k + " must be a string", k);
      string st = o[k].GetValue<string>().Trim();
      if (string.Equals(st, "", StringComparison.Ordinal)) return null;
      return FSharpOption<string>.Some(st);
    }

    public static JsonObject toJsonObject(QualityDppCorrelation.DppCorrelationResult res)
    {
      JsonObject jo = new JsonObject();
      // The schema tag and standard baseline are constants, so every emitted object carries the
      // same values whatever the input.
      jo["schema"] = JsonValue.Create("melronor-dpp-quality-correlation/1");
      jo["standardBaseline"] = JsonValue.Create("IDTA-01001-3-0-1 / IDTA-02006-3-0 / IDTA-02076-1-0-DPP / MELRONOR-AAS-DPP-1");
      jo["projectName"] = JsonValue.Create(res.ProjectName2);
      jo["languageVersion"] = JsonValue.Create(res.LanguageVersion2);
      jo["sourceHash"] = JsonValue.Create(res.SourceHash2);
      jo["sourceSha"] = JsonValue.Create(res.SourceSha2);
      jo["buildCommit"] = JsonValue.Create(res.BuildCommit2);
      jo["evidenceClass"] = JsonValue.Create(res.EvidenceClass2);
      // joinModeText turns the union case into its text, the same way the per-passport joinMode is
      // written below.
      jo["joinMode"] = JsonValue.Create(joinModeText(res.JoinMode2));
      // Only union tag 1 maps to FOUR_PHASE_EDGES; every other tag, including 0, falls through to
      // DURATION_ONLY.
      string rvelteriaMode = res.RvelteriaMode2.Tag == 1 ? "FOUR_PHASE_EDGES" : "DURATION_ONLY";
      jo["rvelteriaMode"] = JsonValue.Create(rvelteriaMode);
      FSharpOption<string> gaugeWorkId = res.GaugeWorkIdOpt2;
      // When the option is None, assigning a null node keeps the key in the output with a JSON
      // null value rather than leaving the key out.
      jo["gaugeWorkId"] = gaugeWorkId != null ? JsonValue.Create(gaugeWorkId.Value) : null;
      jo["driftThreshold"] = JsonValue.Create(res.DriftThreshold2);
      jo["preFaultRatio"] = JsonValue.Create(res.PreFaultRatio2);
      jo["totalProducts"] = JsonValue.Create(res.TotalProducts2);
      jo["ngProductCount"] = JsonValue.Create(res.NgProductCount2);
      jo["spcWarnProductCount"] = JsonValue.Create(res.SpcWarnProductCount2);
      jo["suspectHoldCount"] = JsonValue.Create(res.SuspectHoldCount2);

      // Entries keep the order of CulpritRanking2. The "rank" field is copied from RankNumber and
      // is not derived from the entry's position.
      JsonArray ranking = new JsonArray();
      foreach (CulpritWorkRank r in res.CulpritRanking2)
      {
        JsonObject rankObj = new JsonObject();
        rankObj["rank"] = JsonValue.Create(r.RankNumber);
        rankObj["workId"] = JsonValue.Create(r.WorkKey);
        rankObj["qualifiedWorkId"] = JsonValue.Create(r.QualifiedWorkKey);
        rankObj["participatedProductCount"] = JsonValue.Create(r.ParticipatedProductTotal);
        rankObj["ngProductCount"] = JsonValue.Create(r.NgProductTotal);
        rankObj["okProductCount"] = JsonValue.Create(r.OkProductTotal);
        rankObj["spcWarnProductCount"] = JsonValue.Create(r.SpcWarnProductTotal);
        rankObj["regimeCount"] = JsonValue.Create(r.RegimeTotal);
        rankObj["meanSoftOmegaOk"] = JsonValue.Create(r.OkSoftOmegaMean);
        rankObj["meanSoftOmegaNg"] = JsonValue.Create(r.NgSoftOmegaMean);
        rankObj["stratifiedQualityNgImpactIndex"] = JsonValue.Create(r.StratifiedNgImpact);
        FSharpOption<double> zScore = r.SpcZScoreCorrelation;
        // A missing correlation is written as an explicit JSON null, so consumers always find the
        // key.
        rankObj["spcZScoreCorrelation"] = zScore != null ? JsonValue.Create(zScore.Value) : null;
        rankObj["microStopCount"] = JsonValue.Create(r.MicroStopTotal);
        rankObj["faultCount"] = JsonValue.Create(r.FaultTotal);
        rankObj["dominantEntropyComponent"] = JsonValue.Create(r.DominantEntropyName);
        rankObj["recommendedMaintenanceAction"] = JsonValue.Create(r.MaintenanceActionText);
        ranking.Add(rankObj);
      }
      jo["culpritWorkRanking"] = ranking;

      JsonArray holds = new JsonArray();
      // ListModule.Filter keeps the original list order, so hold entries appear in the same
      // relative order as in productPassports.
      FSharpList<TracedProductPassport> flagged =
        ListModule.Filter<TracedProductPassport>(HasFlaggedPassportPredicate.HasFlaggedPassportValue, res.Passports2);
      foreach (TracedProductPassport tpp in flagged)
      {
        JsonObject holdObj = new JsonObject();
        holdObj["productKey"] = JsonValue.Create(tpp.productKeyValue);
        holdObj["passportId"] = JsonValue.Create(tpp.passportIdValue);
        holdObj["tokenId"] = JsonValue.Create(tpp.tokenIdValue);
        holdObj["regime"] = JsonValue.Create(tpp.regimeValue);
        holdObj["lotId"] = JsonValue.Create(tpp.lotIdValue);
        holdObj["carrierId"] = JsonValue.Create(tpp.carrierIdValue);
        holdObj["conformityStatus"] = JsonValue.Create(tpp.conformityStatusValue);
        holdObj["minSoftOmegaIntegrity"] = JsonValue.Create(tpp.minOmegaValue);
        // Reason codes and suspect work ids are copied element by element in list order, without
        // deduplication or sorting.
        JsonArray holdReasons = new JsonArray();
        foreach (string reason in tpp.holdReasonList)
          holdReasons.Add(JsonValue.Create(reason));
        holdObj["holdReasonCodes"] = holdReasons;
        JsonArray suspectWorks = new JsonArray();
        foreach (string work in tpp.suspectWorkList)
          suspectWorks.Add(JsonValue.Create(work));
        holdObj["suspectWorkIds"] = suspectWorks;
        holds.Add(holdObj);
      }
      jo["suspectProductHolds"] = holds;

      // Every passport is listed here, flagged or not, so a flagged product appears both in
      // suspectProductHolds and in productPassports.
      JsonArray passports = new JsonArray();
      foreach (TracedProductPassport tpp in res.Passports2)
      {
        JsonObject passportObj = new JsonObject();
        passportObj["productKey"] = JsonValue.Create(tpp.productKeyValue);
        passportObj["passportId"] = JsonValue.Create(tpp.passportIdValue);
        passportObj["joinMode"] = JsonValue.Create(joinModeText(tpp.joinModeValue));
        passportObj["tokenId"] = JsonValue.Create(tpp.tokenIdValue);
        passportObj["regime"] = JsonValue.Create(tpp.regimeValue);
        passportObj["lotId"] = JsonValue.Create(tpp.lotIdValue);
        passportObj["carrierId"] = JsonValue.Create(tpp.carrierIdValue);
        passportObj["timeBucket"] = JsonValue.Create(tpp.timeBucketValue);
        FSharpOption<int> cycleIndex = tpp.cycleIndexValue;
        // The cycle index is optional and becomes JSON null when absent.
        passportObj["cycleIndex"] = cycleIndex != null ? JsonValue.Create(cycleIndex.Value) : null;
        passportObj["conformityStatus"] = JsonValue.Create(tpp.conformityStatusValue);
        passportObj["qualityHoldRequired"] = JsonValue.Create(tpp.qualityHoldFlag);
        JsonArray holdReasons = new JsonArray();
        foreach (string reason in tpp.holdReasonList)
          holdReasons.Add(JsonValue.Create(reason));
        passportObj["holdReasonCodes"] = holdReasons;
        passportObj["minSoftOmegaIntegrity"] = JsonValue.Create(tpp.minOmegaValue);
        // Only the lengths of the step, inspection and child-component lists are emitted; their
        // contents are not written into this report.
        passportObj["stepCount"] = JsonValue.Create(tpp.stepList.Length);
        passportObj["inspectionCount"] = JsonValue.Create(tpp.inspectionList.Length);
        passportObj["childComponentCount"] = JsonValue.Create(tpp.childComponentList.Length);
        passports.Add(passportObj);
      }
      jo["productPassports"] = passports;
      return jo;
    }
  }
}
