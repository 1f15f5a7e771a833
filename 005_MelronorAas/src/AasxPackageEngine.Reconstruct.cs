using System;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    /// <summary>
    /// Rebuilds the DS2 source of an environment from its SequenceControlData: the canonical DSL
    /// source a SequenceControlData submodel carries, else the project model the sequence-control
    /// writer (Ds2AasSubmodel1) encoded. The text is parsed and printed again in canonical syntax
    /// (GenerateDs2Source), under the override project name when one is given.
    /// </summary>
    internal static FSharpResult<string, Tuple<string, string>> reconstructDs2FromEnvironmentCore(FSharpOption<string> overrideProjectNameOpt, JsonObject jEnv, Unit unitVar)
    {
        FSharpOption<string> sourceOpt = null;
        foreach (JsonNode node in jEnv["submodels"].AsArray())
        {
            if (node is JsonObject sm && string.Equals(GetStringValueOrEmpty(sm["idShort"]), "SequenceControlData", StringComparison.Ordinal))
            {
                sourceOpt = tryExtractPropFromSmJson(sm, "CanonicalDslSource");
                if (sourceOpt != null && !string.IsNullOrWhiteSpace(sourceOpt.Value)) break;
                sourceOpt = null;
            }
        }
        if (sourceOpt == null)
        {
            try
            {
                sourceOpt = FSharpOption<string>.Some(Ds2AasSubmodel1.renderProjectToDs2(Ds2AasSubmodel1.decodeEnvironment(Ds2AasSubmodel1.parseJVal(jEnv.ToJsonString(jsonCompactOpts)))));
            }
            catch (Exception)
            {
                return FSharpResult<string, Tuple<string, string>>.NewError(Tuple.Create("AAS-E422_NO_SEQUENCE_SUBMODEL", "Environment에 DS2를 재구성할 SequenceControlData 서브모델이 없습니다."));
            }
        }
        FSharpResult<SdfDocument, Tuple<string, string>> parsed = ParseAnalyzeOrError(normalizeLf(sourceOpt.Value), null);
        if (parsed.IsError)
        {
            return FSharpResult<string, Tuple<string, string>>.NewError(parsed.ErrorValue);
        }
        SdfDocument sdf = parsed.ResultValue;
        if (overrideProjectNameOpt != null && !string.IsNullOrWhiteSpace(overrideProjectNameOpt.Value))
        {
            ProjectDecl p = sdf.Project;
            sdf = new SdfDocument(sdf.Schema, sdf.SchemaVersion, sdf.LanguageVersion,
                new ProjectDecl(p.Uid, overrideProjectNameOpt.Value.Trim(), p.ActiveSystems, p.Products, p.Systems), sdf.Minted4IdRegistry);
        }
        return FSharpResult<string, Tuple<string, string>>.NewOk(GenerateDs2Source(sdf));
    }
}
