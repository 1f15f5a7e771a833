using System;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Codegen.QualityDppCorrelation;

namespace Melronor.Aas;

public static partial class DppTraceabilityEngine
{
    /// <summary>
    /// Body of buildDppAasxPackageWithProvenance for a non-empty LF source: parses and lowers the
    /// source, reads the governance options and the correlation thresholds (driftThreshold default
    /// 0.15, preFaultRatio default 0.85), correlates the remaining options stamped with the
    /// export's source hash, source commit and build commit, selects the passports (all, or those
    /// whose token id or product key equals productTokenId), and writes one product shell with its
    /// submodels per selected passport. With includeEquipmentShell the product shells join the
    /// compiled equipment package of the source; otherwise they form a pure product package.
    /// </summary>
    internal static FSharpResult<BuiltDppAasxResult, Tuple<string, string>> eaj(FSharpOption<string> documentStemOpt, int scanPeriodMs, JsonObject dppOptions, FSharpOption<string> exactSourceHashOpt, string sourceCommitSha, string buildCommit, string src, Unit unitVar)
    {
        FSharpResult<SdfDocument, Tuple<string, string>> parsed = AasxPackageEngine.ParseAnalyzeOrError(src, null);
        if (parsed.IsError)
            return FSharpResult<BuiltDppAasxResult, Tuple<string, string>>.NewError(parsed.ErrorValue);
        SdfDocument sdf = parsed.ResultValue;
        ControlProjectIr ir;
        try
        {
            ir = IrLowering.lowerSdfToIr(sdf, Math.Max(1, scanPeriodMs));
        }
        catch (Exception ex)
        {
            return FSharpResult<BuiltDppAasxResult, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_IR_LOWERING_FAILED", ex.Message));
        }

        JsonObject optsClone = dppOptions == null ? new JsonObject() : dppOptions.DeepClone().AsObject();
        DppGovernanceOptions gov = parseGovernanceOptions(optsClone);
        double driftThreshold = popThreshold(optsClone, "driftThreshold", 0.0, 0.15);
        double preFaultRatio = popThreshold(optsClone, "preFaultRatio", 0.01, 0.85);
        string srcHash = exactSourceHashOpt != null && !string.IsNullOrWhiteSpace(exactSourceHashOpt.Value)
            ? exactSourceHashOpt.Value
            : Melronor.ArtifactScan.XilsReceiptContract.sha256Utf8Prefixed(src);
        stampOption(optsClone, "sourceHash", srcHash);
        stampOption(optsClone, "sourceSha", sourceCommitSha);
        stampOption(optsClone, "buildCommit", buildCommit);
        DppCorrelationResult corr = parseAndEvaluateFromIrOptions(ir, optsClone, driftThreshold, preFaultRatio);

        FSharpList<TracedProductPassport> selectedPassports = corr.Passports;
        if (gov.ProductTokenFilterOptValue != null)
        {
            string wanted = gov.ProductTokenFilterOptValue.Value;
            selectedPassports = ListModule.Filter(new PassportMatchPredicate(wanted), corr.Passports);
            if (selectedPassports.IsEmpty)
                throw new ArgumentException($"productTokenId '{wanted}' matches no evaluated product passport.", "productTokenId");
        }

        string projectSegment = sanitizeIdShortPart(ir.ProjectName);
        requireUniqueIdentities("product key", ListModule.Map(PassportKeySelector.Instance, selectedPassports));
        requireUniqueIdentities("shell", ListModule.Map(new PassportUrnMapper(projectSegment), selectedPassports));
        requireUniqueIdentities("asset", ListModule.Map(new PassportIdentifierFunc(gov, projectSegment), selectedPassports));
        requireUniqueIdentities("AAS", ListModule.Collect(new PassportPolicyListBuilder(gov, projectSegment), selectedPassports));

        // Child components may name any evaluated product, so the aliases cover every passport.
        FSharpMap<string, Tuple<string, string>> hsIdByToken = ListModule.Fold(AliasMapAdder.Instance,
            MapModule.Empty<string, Tuple<string, string>>(),
            ListModule.Collect(new PassportTupleBuilder(gov, projectSegment), corr.Passports));
        FSharpMap<string, TracedProductPassport> passportByShellId = ListModule.Fold(new PassportMapAdder(projectSegment),
            MapModule.Empty<string, TracedProductPassport>(), selectedPassports);
        string facilityAssetUri = gov.IdentificationLinkBaseUrlValue + "/" + projectSegment;
        FSharpOption<CulpritWorkRank> topCulpritOpt = ListModule.TryHead(corr.CulpritRanking);

        FSharpResult<Tuple<byte[], string>, Tuple<string, string>> packaged;
        int equipmentShellCount, productShellCount, submodelCount;
        if (gov.IncludeEquipmentShellValue)
        {
            FSharpOption<string> documentNameOpt = documentStemOpt != null && !string.IsNullOrWhiteSpace(documentStemOpt.Value)
                ? FSharpOption<string>.Some(documentStemOpt.Value + ".aasx")
                : null;
            FSharpResult<AasxBuildResult, Tuple<string, string>> equipment = AasxPackageEngine.buildCompiledPackageCoreWithSdf(src, documentNameOpt, null, null, null, scanPeriodMs, null, null, false, false, false, FSharpOption<SdfDocument>.Some(sdf));
            if (equipment.IsError)
                return FSharpResult<BuiltDppAasxResult, Tuple<string, string>>.NewError(equipment.ErrorValue);
            var equipShellCount = new FSharpRef<int>(0);
            var totalSmCount = new FSharpRef<int>(0);
            var prodShCount = new FSharpRef<int>(0);
            packaged = AasxPackageEngine.overlayEnvironmentOnAasx(equipment.ResultValue.AasxBytes,
                new SupplyChainEnvironmentPopulator(ir, srcHash, gov, corr, selectedPassports, projectSegment, facilityAssetUri, hsIdByToken, topCulpritOpt, passportByShellId, equipShellCount, totalSmCount, prodShCount));
            equipmentShellCount = equipShellCount.contents;
            productShellCount = prodShCount.contents;
            submodelCount = totalSmCount.contents;
        }
        else
        {
            Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>> built = BuildShellsAndSubmodels(ir, srcHash, gov, corr, selectedPassports, projectSegment, facilityAssetUri, hsIdByToken, topCulpritOpt, null, null);
            Tuple<byte[], string> pure = AasxPackageEngine.buildPureEnvironmentAasxBytes(built.Item1, built.Item2);
            packaged = AasxPackageEngine.overlayEnvironmentOnAasx(pure.Item1, new PassportOverlayApplier(gov, passportByShellId, ir.ProjectName));
            equipmentShellCount = 0;
            productShellCount = built.Item1.Length;
            submodelCount = built.Item2.Length;
        }
        if (packaged.IsError)
            return FSharpResult<BuiltDppAasxResult, Tuple<string, string>>.NewError(packaged.ErrorValue);
        return FSharpResult<BuiltDppAasxResult, Tuple<string, string>>.NewOk(new BuiltDppAasxResult(
            packaged.ResultValue.Item1, packaged.ResultValue.Item2, corr, equipmentShellCount, productShellCount, submodelCount));
    }

    /// <summary>A correlation threshold option: a finite number at or above its lower bound, or the default.</summary>
    internal static double popThreshold(JsonObject opts, string key, double minInclusive, double defaultVal)
    {
        JsonNode node = opts[key];
        opts.Remove(key);
        return node == null ? defaultVal : readFiniteFloatFromNode(key, node, minInclusive, true);
    }

    /// <summary>Sets an export provenance stamp the options do not already carry.</summary>
    internal static void stampOption(JsonObject opts, string key, string value)
    {
        if (!string.IsNullOrWhiteSpace(value) && opts[key] == null)
            opts[key] = JsonValue.Create(value);
    }
}
