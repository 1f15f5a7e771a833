/*
 * Adds product passport shells and submodels to an environment JSON object that may already hold
 * some, and reports counts through shared reference cells. The constructor captures every builder
 * input once, and each Invoke passes them on to BuildShellsAndSubmodels together with two ids
 * picked from the document. The order of steps fixes what each counter means: the equipment shell
 * count is taken before anything is appended, and the total submodel count after the metadata
 * overlay has run.
 */
namespace Melronor.Aas
{
    using System;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Codegen;
    using Melronor.Ir;
    using static Melronor.Codegen.QualityDppCorrelation;
    using static Melronor.Aas.AasType2Model;

    public static partial class DppTraceabilityEngine
    {
        /// <summary>
        /// Adds the product passport shells and submodels to an existing environment document,
        /// then applies the supply-chain metadata overlay and records the resulting counts.
        /// </summary>
        [Serializable]
        internal sealed class SupplyChainEnvironmentPopulator : FSharpFunc<JsonObject, Unit>
        {
            public ControlProjectIr ProjectIr;
            public string srcHash;
            public DppGovernanceOptions Governance;
            public DppCorrelationResult corr;
            public FSharpList<TracedProductPassport> selectedPassports;
            public string projectSegment;
            public string facilityAssetUri;
            public FSharpMap<string, Tuple<string, string>> hsIdByToken;
            public FSharpOption<CulpritWorkRank> topCulpritOpt;
            public FSharpMap<string, TracedProductPassport> passportByShellId;
            /// <summary>
            /// Reference cells shared with whoever created this function; Invoke only writes them,
            /// so the creator reads the counts after the call.
            /// </summary>
            public FSharpRef<int> equipShellCount;
            public FSharpRef<int> totalSmCount;
            public FSharpRef<int> prodShCount;

            internal SupplyChainEnvironmentPopulator(
                ControlProjectIr ir,
                string srcHash,
                DppGovernanceOptions gov,
                DppCorrelationResult corr,
                FSharpList<TracedProductPassport> selectedPassports,
                string projectSegment,
                string facilityAssetUri,
                FSharpMap<string, Tuple<string, string>> hsIdByToken,
                FSharpOption<CulpritWorkRank> topCulpritOpt,
                FSharpMap<string, TracedProductPassport> passportByShellId,
                FSharpRef<int> equipShellCount,
                FSharpRef<int> totalSmCount,
                FSharpRef<int> prodShCount)
            {
                this.ProjectIr = ir;
                this.srcHash = srcHash;
                this.Governance = gov;
                this.corr = corr;
                this.selectedPassports = selectedPassports;
                this.projectSegment = projectSegment;
                this.facilityAssetUri = facilityAssetUri;
                this.hsIdByToken = hsIdByToken;
                this.topCulpritOpt = topCulpritOpt;
                this.passportByShellId = passportByShellId;
                this.equipShellCount = equipShellCount;
                this.totalSmCount = totalSmCount;
                this.prodShCount = prodShCount;
            }

            public override Unit Invoke(JsonObject jEnv)
            {
                JsonArray shells = GetOrCreateArray(jEnv, "assetAdministrationShells");
                JsonArray submodels = GetOrCreateArray(jEnv, "submodels");

                // Read before any product shell is appended, so only shells already in the
                // document are counted: three existing shells give 3, even after two passport
                // shells are added below.
                equipShellCount.contents = shells.Count;

                // TryPick returns the first Some the chooser yields, in array order, and None when
                // the array is empty or no element matches.
                FSharpOption<string> existingShellId = SeqModule.TryPick(ShellIdLookup.Instance, shells);
                FSharpOption<string> sequenceControlId = SeqModule.TryPick(SequenceControlIdLookup.Instance, submodels);

                Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>> built = BuildShellsAndSubmodels(
                    ProjectIr,
                    srcHash,
                    Governance,
                    corr,
                    selectedPassports,
                    projectSegment,
                    facilityAssetUri,
                    hsIdByToken,
                    topCulpritOpt,
                    existingShellId,
                    sequenceControlId);

                FSharpList<AasShellDoc> shellDocs = built.Item1;
                FSharpList<AasSubmodelDoc> submodelDocs = built.Item2;

                // Counts only the shells built here, not the whole array, which also holds the
                // equipment shells.
                prodShCount.contents = shellDocs.Length;

                // Submodels go in before shells, and each is appended after any that were already
                // present.
                foreach (AasSubmodelDoc submodelDoc in submodelDocs)
                {
                    submodels.Add((JsonNode)AasType2Model.submodelToIdtaJson(submodelDoc));
                }

                foreach (AasShellDoc shellDoc in shellDocs)
                {
                    shells.Add((JsonNode)AasType2Model.shellToIdtaJson(shellDoc));
                }

                // Runs last among the edits and receives the whole environment, so it sees both
                // the pre-existing entries and the newly appended ones.
                applySupplyChainMetadataOverlay(ProjectIr.ProjectName, Governance, passportByShellId, jEnv);

                // Measured after the overlay, so it counts pre-existing submodels, the built ones
                // and any the overlay adds: 4 existing plus 3 built gives 7 if the overlay adds
                // none.
                totalSmCount.contents = submodels.Count;
                // The F# unit value is null at runtime, so this satisfies the Unit return type.
                return null;
            }

            /// <summary>
            /// The existing array is reused only when the key holds a JsonArray; a missing key, a
            /// null value or a non-array value is replaced by a new empty array stored under that
            /// key.
            /// </summary>
            private static JsonArray GetOrCreateArray(JsonObject jEnv, string key)
            {
                if (jEnv.ContainsKey(key) && jEnv[key] is JsonArray existing)
                {
                    return existing;
                }

                JsonArray created = new JsonArray();
                jEnv[key] = created;
                return created;
            }
        }
    }
}
